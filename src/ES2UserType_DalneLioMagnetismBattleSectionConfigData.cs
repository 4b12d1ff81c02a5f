/*
 * ES2 type handler for SectionConfigData. Write emits seven fields in a fixed order, and Read
 * consumes them in that same order into a new instance. Any added or reordered field must change
 * both methods together, or existing data misreads.
 */
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;

public class ES2UserType_DalneLioMagnetismBattleSectionConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismBattleSectionConfigData() : base(typeof(SectionConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		SectionConfigData data = (SectionConfigData)obj;
		writer.Write(data.ID);
		writer.Write(data.MapID);
		writer.Write(data.UnlockCount);
		writer.Write(data.OriginPower);
		writer.Write(data.DarkDelay);
		writer.Write<SectionMode>(data.Mode);
		// ModeParams is written as an int array and read back with ReadArray.
		writer.Write<int>(data.ModeParams);
	}

	public override object Read(ES2Reader reader)
	{
		SectionConfigData data = new SectionConfigData();
		data.ID = reader.Read<int>();
		data.MapID = reader.Read<int>();
		data.UnlockCount = reader.Read<int>();
		data.OriginPower = reader.Read<int>();
		data.DarkDelay = reader.Read<int>();
		data.Mode = reader.Read<SectionMode>();
		data.ModeParams = reader.ReadArray<int>();
		return data;
	}
}
