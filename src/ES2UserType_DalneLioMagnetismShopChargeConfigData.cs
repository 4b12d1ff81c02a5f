/*
 * ES2 type handler for ChargeConfigData: id, item name, cost, payback and a fill-health flag, read
 * back in write order.
 */
using DalneLio.Magnetism.Shop;

public class ES2UserType_DalneLioMagnetismShopChargeConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismShopChargeConfigData() : base(typeof(ChargeConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		ChargeConfigData data = (ChargeConfigData)obj;
		writer.Write(data.ID);
		writer.Write(data.ItemName);
		writer.Write(data.Cost);
		writer.Write(data.PayBack);
		writer.Write(data.FillHealth);
	}

	public override object Read(ES2Reader reader)
	{
		ChargeConfigData data = new ChargeConfigData();
		data.ID = reader.Read<int>();
		data.ItemName = reader.Read<string>();
		data.Cost = reader.Read<int>();
		data.PayBack = reader.Read<int>();
		data.FillHealth = reader.Read<bool>();
		return data;
	}
}
