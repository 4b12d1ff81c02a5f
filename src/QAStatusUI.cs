/*
 * Shows a debug label with the quick action that launched or resumed the app, the dynamic shortcut
 * count and the device's support level. Awake and OnApplicationPause fill the cached fields, and
 * OnGUI reads them plus the live support state on every redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class QAStatusUI : MonoBehaviour
{
	private QuickAction shortcut;
	private List<DynamicShortcut> shortcuts;

	void Awake()
	{
		// The shortcut is read into the field before ClearShortcut runs, so the display keeps it
		// after clearing.
		this.shortcut = QuickActionsPlugin.GetShortcut();
		QuickActionsPlugin.ClearShortcut();
		this.shortcuts = QuickActionsPlugin.GetDynamicShortcuts();
	}

	void OnApplicationPause(bool pause)
	{
		// Fields refresh only on resume (pause is false), repeating the Awake steps.
		if (!pause)
		{
			this.shortcut = QuickActionsPlugin.GetShortcut();
			QuickActionsPlugin.ClearShortcut();
			this.shortcuts = QuickActionsPlugin.GetDynamicShortcuts();
		}
	}

	void OnGUI()
	{
		// The scale never drops below 1. At a dpi of 326 it is 2, giving size 32 text and 20-pixel
		// margins, and a dpi of 0 gives 1.
		float scaleFactor = Mathf.Max(1f, Screen.dpi / 163f);

		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.color = Color.white;

		StringBuilder builder = new StringBuilder("<b>Shortcut Used: </b>");
		builder.AppendLine();
		if (this.shortcut != null)
		{
			builder.Append(this.shortcut.ToString());
		}
		else
		{
			builder.Append("  No shortcut");
		}
		builder.AppendLine();

		builder.Append("<b>Dynamic Shortcut Count: </b>");
		builder.AppendLine();
		builder.Append("  " + this.shortcuts.Count);
		builder.AppendLine();

		builder.Append("<b>QuickAction Support: </b>");
		builder.AppendLine();
		QuickActionSupportState supportState = QuickActionsPlugin.GetSupportState();
		switch (supportState)
		{
			case QuickActionSupportState.FullSupport:
				builder.Append("  Full Support");
				break;
			case QuickActionSupportState.SoftwareSupport:
				builder.Append("  Software Support (iOS 9+)");
				break;
			default:
				builder.Append("  No Support");
				break;
		}

		GUI.Label(
			new Rect(10f * scaleFactor, 10 * scaleFactor, Screen.width - (20f * scaleFactor), Screen.height - (20 * scaleFactor)),
			"<size=" + (16f * scaleFactor) + ">" + builder.ToString() + "</size>"
		);
	}
}
