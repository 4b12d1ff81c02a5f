/*
 * ES2 type handler for DecorationConfigData. The name uses the MultiLanguageString handler, and
 * the two enums are written with their explicit types; Read restores the five fields in the same
 * order.
 */
using DalneLio;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Shop;

public class ES2UserType_DalneLioMagnetismShopDecorationConfigData : ES2Type
{
	public ES2UserType_DalneLioMagnetismShopDecorationConfigData() : base(typeof(DecorationConfigData))
	{
	}

	public override void Write(object obj, ES2Writer writer)
	{
		DecorationConfigData data = (DecorationConfigData)obj;
		writer.Write(data.ID);
		writer.Write<MultiLanguageString>(data.DecorationName);
		writer.Write<DecorationItemType>(data.DecorationType);
		writer.Write<ItemLootSource>(data.LootSource);
		writer.Write(data.ObtainLimit);
	}

	public override object Read(ES2Reader reader)
	{
		DecorationConfigData data = new DecorationConfigData();
		data.ID = reader.Read<int>();
		data.DecorationName = reader.Read<MultiLanguageString>();
		data.DecorationType = reader.Read<DecorationItemType>();
		data.LootSource = reader.Read<ItemLootSource>();
		data.ObtainLimit = reader.Read<int>();
		return data;
	}
}
