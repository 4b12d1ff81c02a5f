/*
 * ES2 type handler for SectionMapConfigData: a version string followed by two float arrays,
 * written and read in identical order.
 */
using DalneLio.Magnetism.Battle;

public class ES2UserType_DalneLioMagnetismBattleSectionMapConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismBattleSectionMapConfigData() : base(typeof(SectionMapConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		SectionMapConfigData data = (SectionMapConfigData)obj;
		writer.Write(data.Version);
		writer.Write<float>(data.Elements);
		writer.Write<float>(data.Areas);
	}

	public override object Read(ES2Reader reader)
	{
		SectionMapConfigData data = new SectionMapConfigData();
		data.Version = reader.Read<string>();
		data.Elements = reader.ReadArray<float>();
		data.Areas = reader.ReadArray<float>();
		return data;
	}
}
