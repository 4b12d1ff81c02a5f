/*
 * ES2 type handler for the player's saved state. It covers counters, progress indices, four
 * int-to-int record dictionaries, a decoration id list, equipped cosmetic ids and two purchase
 * flags. Read restores them into a new PlayerModel in the same sequence Write used, so reordering
 * either side corrupts older saves.
 */
using DalneLio.Magnetism;

public class ES2UserType_DalneLioMagnetismPlayerModel : ES2Type
{
	public ES2UserType_DalneLioMagnetismPlayerModel() : base(typeof(PlayerModel))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		PlayerModel data = (PlayerModel)obj;
		writer.Write(data.MoneyNum);
		writer.Write(data.StarNum);
		writer.Write(data.CurrentHealth);
		writer.Write(data.InvincibleNum);
		writer.Write(data.NewSectionMap);
		writer.Write(data.NewDaySection);
		writer.Write(data.NewNightSection);
		// The four record dictionaries are written and read as int-keyed int maps, in the order
		// day time, day star, night time, night star.
		writer.Write<int, int>(data.DayTimeRecordDic);
		writer.Write<int, int>(data.DayStarRecordDic);
		writer.Write<int, int>(data.NightTimeRecordDic);
		writer.Write<int, int>(data.NightStarRecordDic);
		writer.Write<int>(data.DecorationList);
		writer.Write(data.CurrentSkinId);
		writer.Write(data.CurrentClothingId);
		writer.Write(data.CurrentFingerFXId);
		writer.Write(data.RemovedAds);
		writer.Write(data.UnlimitedEnergy);
	}

	public override object Read(ES2Reader reader)
	{
		PlayerModel data = new PlayerModel();
		data.MoneyNum = reader.Read<int>();
		data.StarNum = reader.Read<int>();
		data.CurrentHealth = reader.Read<int>();
		data.InvincibleNum = reader.Read<int>();
		data.NewSectionMap = reader.Read<int>();
		data.NewDaySection = reader.Read<int>();
		data.NewNightSection = reader.Read<int>();
		data.DayTimeRecordDic = reader.ReadDictionary<int, int>();
		data.DayStarRecordDic = reader.ReadDictionary<int, int>();
		data.NightTimeRecordDic = reader.ReadDictionary<int, int>();
		data.NightStarRecordDic = reader.ReadDictionary<int, int>();
		data.DecorationList = reader.ReadList<int>();
		data.CurrentSkinId = reader.Read<int>();
		data.CurrentClothingId = reader.Read<int>();
		data.CurrentFingerFXId = reader.Read<int>();
		// Both flags are last in the stream and read as bool.
		data.RemovedAds = reader.Read<bool>();
		data.UnlimitedEnergy = reader.Read<bool>();
		return data;
	}
}
