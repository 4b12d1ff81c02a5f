/*
 * ES2 type handler for DailyMissionConfigData. The enum type and the MultiLanguageString content
 * go through their own registered ES2 types, and MissionParams is an int array. Read's order must
 * match Write's exactly.
 */
using DalneLio;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Menu;

public class ES2UserType_DalneLioMagnetismMenuDailyMissionConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismMenuDailyMissionConfigData() : base(typeof(DailyMissionConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		DailyMissionConfigData data = (DailyMissionConfigData)obj;
		writer.Write(data.ID);
		writer.Write<DailyMissionType>(data.MissionType);
		writer.Write<MultiLanguageString>(data.Content);
		writer.Write(data.RandomWeight);
		writer.Write<int>(data.MissionParams);
	}

	public override object Read(ES2Reader reader)
	{
		DailyMissionConfigData data = new DailyMissionConfigData();
		data.ID = reader.Read<int>();
		data.MissionType = reader.Read<DailyMissionType>();
		data.Content = reader.Read<MultiLanguageString>();
		data.RandomWeight = reader.Read<int>();
		data.MissionParams = reader.ReadArray<int>();
		return data;
	}
}
