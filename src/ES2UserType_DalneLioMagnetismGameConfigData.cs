/*
 * ES2 type handler for GameConfigData. Eight fields are written in a fixed sequence, and Read
 * rebuilds a new instance by reading them back in that sequence.
 */
using DalneLio.Magnetism;

public class ES2UserType_DalneLioMagnetismGameConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismGameConfigData() : base(typeof(GameConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		GameConfigData data = (GameConfigData)obj;
		writer.Write(data.RecoverDelay);
		writer.Write(data.HealthMax);
		writer.Write(data.OriginMoney);
		writer.Write(data.RecoverCost);
		writer.Write(data.AdsPaybackHealth);
		writer.Write(data.AdsPaybackLimit);
		writer.Write(data.MissionResetDelay);
		writer.Write(data.SectionUnlockCost);
	}

	public override object Read(ES2Reader reader)
	{
		GameConfigData data = new GameConfigData();
		// Every field is read as int, so Write's inferred overloads must also resolve to int for
		// the stream to line up.
		data.RecoverDelay = reader.Read<int>();
		data.HealthMax = reader.Read<int>();
		data.OriginMoney = reader.Read<int>();
		data.RecoverCost = reader.Read<int>();
		data.AdsPaybackHealth = reader.Read<int>();
		data.AdsPaybackLimit = reader.Read<int>();
		data.MissionResetDelay = reader.Read<int>();
		data.SectionUnlockCost = reader.Read<int>();
		return data;
	}
}
