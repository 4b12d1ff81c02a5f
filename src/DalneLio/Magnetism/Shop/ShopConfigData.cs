namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// A diamond pack: ItemName is the store product, PayBack the diamonds it gives.
    /// </summary>
    public struct ChargeConfigData : IStorable
    {
        public int ID { get; set; }
        public string ItemName { get; set; }
        public int Cost { get; set; }
        public int PayBack { get; set; }
        public bool FillHealth { get; set; }

        public string LoadPath
        {
            get { return "Configs/ChargeConfigData.bytes?savelocation=resources"; }
        }

        public string SavePath
        {
            get { return StorageDataUtil.ConfigResourceSavePrefix + "Configs/ChargeConfigData.bytes"; }
        }
    }

    /// <summary>
    /// A decoration; ObtainLimit is its price in diamonds (Buy) or the stars it needs (StarUnlock).
    /// </summary>
    public struct DecorationConfigData : IStorable
    {
        public int ID { get; set; }
        public MultiLanguageString DecorationName { get; set; }
        public DecorationItemType DecorationType { get; set; }
        public ItemLootSource LootSource { get; set; }
        public int ObtainLimit { get; set; }

        public string LoadPath
        {
            get { return "Configs/DecorationConfigData.bytes?savelocation=resources"; }
        }

        public string SavePath
        {
            get { return StorageDataUtil.ConfigResourceSavePrefix + "Configs/DecorationConfigData.bytes"; }
        }
    }
}
