/*
 * A serializable shortcut record that writes itself as a flat JSON object and reads that same
 * shape back with a hand-written character scanner. ToString returns the JSON, which the status
 * screen displays.
 */
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class DynamicShortcut
{
	public string type;
	public UIApplicationShortcutIconType icon = UIApplicationShortcutIconType.None;
	public string image;
	public string title;
	public string subtitle;

	public string ToJson()
	{
		// Icon is written as a bare integer, and every other field is quoted after ToJsonString.
		return string.Format(
			"{{\"type\":\"{0}\",\"icon\":{1},\"image\":\"{2}\",\"title\":\"{3}\",\"subtitle\":\"{4}\"}}",
			StringHelpers.ToJsonString(this.type),
			(int)this.icon,
			StringHelpers.ToJsonString(this.image),
			StringHelpers.ToJsonString(this.title),
			StringHelpers.ToJsonString(this.subtitle)
		);
	}

	public static void SetProperty(DynamicShortcut shortcut, string propertyName, string propertyValue)
	{
		// Unknown names are ignored. The icon value goes through int.Parse, which throws on
		// non-numeric text.
		switch (propertyName)
		{
			case "type": 
				shortcut.type = StringHelpers.FromJsonString(propertyValue);
				break;
			case "icon":
				shortcut.icon = (UIApplicationShortcutIconType)int.Parse(propertyValue);
				break;
			case "image":
				shortcut.image = StringHelpers.FromJsonString(propertyValue);
				break;
			case "title":
				shortcut.title = StringHelpers.FromJsonString(propertyValue);
				break;
			case "subtitle":
				shortcut.subtitle = StringHelpers.FromJsonString(propertyValue);
				break;
		}
	}

	public static DynamicShortcut FromJson(string json)
	{
		DynamicShortcut shortcut = new DynamicShortcut();
		// The scanner reads only quoted values, so the bare icon number gets wrapped:
		// "icon":3,"image" becomes "icon":"3","image". This depends on image directly following
		// icon, as ToJson writes it.
		json = json.Replace("\"icon\":", "\"icon\":\"");
		json = json.Replace(",\"image\":", "\",\"image\":");

		// State 0 waits for a name's opening quote, and 1 collects the name. State 2 waits for the
		// value's opening quote, and 3 collects the value, applies it and returns to 0.
		int state = 0;
		string propertyName = string.Empty;
		string propertyValue = string.Empty;
		bool escaped = false;
		StringBuilder builder = new StringBuilder();

		char[] chars = json.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			switch (state)
			{
				//outside of string
				case 0:
					if (chars[i] == '\"')
					{
						builder.Length = 0;
						//open quote
						state = 1;
					}
					break;
				//first inner string
				case 1:
					// A quote escaped by a backslash (not one after an escaped backslash) is kept
					// as text, so escaped quotes stay in the raw string passed to FromJsonString.
					if (chars[i] == '\"' && !escaped)
					{
						//close quote
						propertyName = builder.ToString();
						builder.Length = 0;
						state = 2;
					}
					else
					{
						escaped = chars[i] == '\\' && !escaped;
						builder.Append(chars[i]);
					}
					break;
				case 2:
					if (chars[i] == '\"')
					{
						builder.Length = 0;
						//open quote
						state = 3;
					}
					break;
				//second inner string
				case 3:
					if (chars[i] == '\"' && !escaped)
					{
						//close quote
						propertyValue = builder.ToString();
						builder.Length = 0;
						state = 0;
						SetProperty(shortcut, propertyName, propertyValue);
					}
					else
					{
						escaped = chars[i] == '\\' && !escaped;
						builder.Append(chars[i]);
					}
					break;
			}
		}
		return shortcut;
	}

	public override string ToString()
	{
		return this.ToJson();
	}
}
