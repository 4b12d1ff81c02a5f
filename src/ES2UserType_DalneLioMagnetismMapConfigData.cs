/*
 * ES2 type handler for MapConfigData: id, name, star cost and money cost, in matching write and
 * read order.
 */
using DalneLio.Magnetism;

public class ES2UserType_DalneLioMagnetismMapConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismMapConfigData() : base(typeof(MapConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		MapConfigData data = (MapConfigData)obj;
		writer.Write(data.ID);
		writer.Write(data.MapName);
		writer.Write(data.UnlockStar);
		writer.Write(data.UnlockMoney);
	}

	public override object Read(ES2Reader reader)
	{
		MapConfigData data = new MapConfigData();
		data.ID = reader.Read<int>();
		data.MapName = reader.Read<string>();
		data.UnlockStar = reader.Read<int>();
		data.UnlockMoney = reader.Read<int>();
		return data;
	}
}
