/*
 * ES2 type handler for MultiLanguageString, storing five language strings as plain strings in a
 * fixed order that Read must follow.
 */
using DalneLio;

public class ES2UserType_DalneLioMultiLanguageString : ES2Type
{
	public ES2UserType_DalneLioMultiLanguageString() : base(typeof(MultiLanguageString))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		MultiLanguageString data = (MultiLanguageString)obj;
		writer.Write(data.English);
		writer.Write(data.SimplifiedChinese);
		writer.Write(data.Korean);
		writer.Write(data.Japanese);
		writer.Write(data.TraditionalChinese);
	}

	public override object Read(ES2Reader reader)
	{
		MultiLanguageString data = new MultiLanguageString();
		data.English = reader.Read<string>();
		data.SimplifiedChinese = reader.Read<string>();
		data.Korean = reader.Read<string>();
		data.Japanese = reader.Read<string>();
		data.TraditionalChinese = reader.Read<string>();
		return data;
	}
}
