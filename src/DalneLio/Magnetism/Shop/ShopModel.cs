/*
 * Holds the shop's state as a lazily created singleton: item configs keyed by id, the render layer
 * per id, per-category remembered selections, the shown item and its state, and the displayed hero
 * shape. UI code calls OnSelectedItem, OnChangeItemListType and OnChangeShowHeroType, each of
 * which updates state and then raises a Signal for listeners. OnBuyOrEquipItem acts on the shown
 * item: an owned item is equipped into PlayerModel, and an unowned one is either bought with money
 * after a confirm dialog or unlocked by stars. Per-item state comes from GetItemShopState, which
 * reads the config and PlayerModel.
 */
using System;
using System.Collections.Generic;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism.Shop
{
    public class ShopModel
    {
        public enum ItemShopState
        {
            Sell,
            Own,
            Wear
        }

        public enum ShowHeroType
        {
            Cube,
            Circle
        }

        private static ShopModel instance;

        public static ShopModel Instance
        {
            get
            {
                // Created on first access. The constructor reads StorageDataUtil configs and
                // PlayerModel, so both must be usable by then.
                if (instance == null)
                {
                    instance = new ShopModel ();
                }
                return instance;
            }
        }

        private ShopModel ()
        {  
            ChargeItems = StorageDataUtil.LoadConfigs<ChargeConfigData> ();
            var itemConfigs = StorageDataUtil.LoadConfigs<DecorationConfigData> ();
            // Configs must fill itemDictionary before InitShopItemData runs, because it checks the
            // saved selections against it. A duplicate config ID makes Add throw.
            foreach (var itemData in itemConfigs) {
                itemDictionary.Add (itemData.ID, itemData);
            }
            InitItemLayout ();
            InitShopItemData ();
        }

        //用于读取物品层级,仅用于渲染层级的修正
        private Dictionary<int, int> itemLayoutDictionary = new Dictionary<int, int> ();

        /// <summary>
        /// Render layer per item id, filled by InitItemLayout. The getter returns the live
        /// dictionary itself.
        /// </summary>
        public Dictionary<int, int> ItemLayoutDictionary {
            get {
                return itemLayoutDictionary;
            }
        }

        /// <summary>
        /// Every id passed to GetItemShopState, OnSelectedItem and the buy and equip paths must be
        /// a key here, since the Dictionary indexer throws KeyNotFoundException otherwise.
        /// </summary>
        private Dictionary<int, DecorationConfigData> itemDictionary = new Dictionary<int, DecorationConfigData> ();

        public Dictionary<int, DecorationConfigData> ItemDictionary {
            get {
                return itemDictionary;
            }
        }

        public int HealthRecoverCost{ get; set; }

        public ChargeConfigData[] ChargeItems{ get; set; }

        private void InitItemLayout ()
        {
            // Ids 205 and 208 use layer 3, while the other listed ornaments use -1. Ids such as
            // 109 and 110 have no entry.
            itemLayoutDictionary = new Dictionary<int, int> ();
            //衣服
            //耳朵
            itemLayoutDictionary.Add (100, 2);
            itemLayoutDictionary.Add (101, 2);
            itemLayoutDictionary.Add (102, 2);
            itemLayoutDictionary.Add (103, 2);
            itemLayoutDictionary.Add (104, 2);
            itemLayoutDictionary.Add (105, 2);
            itemLayoutDictionary.Add (106, 2);
            itemLayoutDictionary.Add (107, 2);
            itemLayoutDictionary.Add (108, 2);
            //头饰
            itemLayoutDictionary.Add (200, -1);
            itemLayoutDictionary.Add (201, -1);
            itemLayoutDictionary.Add (202, -1);
            itemLayoutDictionary.Add (203, -1);
            itemLayoutDictionary.Add (204, -1);
            itemLayoutDictionary.Add (205, 3);
            itemLayoutDictionary.Add (206, -1);
            itemLayoutDictionary.Add (207, -1);
            itemLayoutDictionary.Add (208, 3);
            //特效 显示位置 都为2
            itemLayoutDictionary.Add (300, 2);
            itemLayoutDictionary.Add (301, 2);
            itemLayoutDictionary.Add (302, 2);
            itemLayoutDictionary.Add (303, 2);
            itemLayoutDictionary.Add (304, 2);
            itemLayoutDictionary.Add (305, 2);
            itemLayoutDictionary.Add (306, 2);
            itemLayoutDictionary.Add (307, 2);
            itemLayoutDictionary.Add (308, 2);
        }

        //已经废除，请使用 ItemLayoutDictionary
        [Obsolete (" 可以通过 ItemLayoutDictionary[index] 改函数获取物品的渲染层级")]
        public int GetItemLayout (int itemId)
        {
            return itemLayoutDictionary.GetAfterCheck (itemId);
        }

        public static void InitShopModel (int healthRecoverCost)
        {
            // Reading Instance forces construction before HealthRecoverCost is stored.
            instance = Instance;
            instance. HealthRecoverCost = healthRecoverCost;
        }

        /// <summary>
        /// Starts at Sell. It becomes Own if the item is free, its star requirement is met, or it
        /// is in the player's decoration list. Wear overrides both when it is the equipped skin,
        /// clothing or finger effect. For example, a StarUnlock item with ObtainLimit 10 is Own at
        /// 12 stars and Sell at 9, unless it is equipped.
        /// </summary>
        public ItemShopState GetItemShopState (int itemId)
        {
            var tmpState = ItemShopState.Sell;
            //有免费赠送的，不需要花钱，或者 你获得的星级判断已经大于需求获得
            if (itemDictionary [itemId].LootSource == ItemLootSource.Free || (itemDictionary [itemId].LootSource == ItemLootSource.StarUnlock && PlayerModel.Instance.StarNum >= itemDictionary [itemId].ObtainLimit) || PlayerModel.Instance.DecorationList.Contains (itemId)) {
                tmpState = ItemShopState.Own;
            }
            if (PlayerModel.Instance.CurrentSkinId == itemId || PlayerModel.Instance.CurrentClothingId == itemId || PlayerModel.Instance.CurrentFingerFXId == itemId) {
                tmpState = ItemShopState.Wear;
            }
            return tmpState;
        }

        #region 事件

        /// <summary>
        /// Remembers the id for its own category so OnChangeItemListType can restore it. It then
        /// makes the id the shown item, recomputes its state and raises SelectedItem.
        /// </summary>
        public void OnSelectedItem (int itemId)
        {
            switch (itemDictionary [itemId].DecorationType) {
            case DecorationItemType.Skin:
                selectedSkinId = itemId;
                break;
            case DecorationItemType.Clothing:
                selectedClothingId = itemId;
                break;
            case DecorationItemType.FingerFX:
                selectedFingerFXId = itemId;
                break;
            }
            selectedItemId = itemId;
            selectedItemState = GetItemShopState (itemId);
            SelectedItem.Dispatch (itemId);
        }

        public void OnChangeShowHeroType (ShowHeroType _showHeroType)
        {
            showHeroType = _showHeroType;
            ChangeShowHeroType.Dispatch (_showHeroType);
        }


        /// <summary>
        /// Switching category restores that category's last selected id as the shown item and
        /// recomputes its state before notifying, so listeners read a consistent selection.
        /// </summary>
        public void OnChangeItemListType (DecorationItemType _itemListType)
        {
            goodsListType = _itemListType;
            switch (goodsListType) {
            case DecorationItemType.Skin:
                selectedItemId = selectedSkinId;
                break;
            case DecorationItemType.Clothing:
                selectedItemId = selectedClothingId;
                break;
            case DecorationItemType.FingerFX:
                selectedItemId = selectedFingerFXId;
                break;
            }
            selectedItemState = GetItemShopState (selectedItemId);
            ChangeItemListType.Dispatch (_itemListType);
        }

        //这个函数会分别调用 Buy 或 Equip
        public void OnBuyOrEquipItem ()
        {
            // Acts on the cached state: Own becomes Wear and equips, Sell starts a purchase, and
            // Wear does nothing. BuyOrEquipItem is raised in every case, which makes each shop
            // entry repaint.
            switch (selectedItemState) {
            case ItemShopState.Own:
                //装备
                selectedItemState = ShopModel.ItemShopState.Wear;
                equipItemId = selectedItemId;
                // equipItemId was set to selectedItemId just above, so OnEquipItem's category
                // lookup on selectedItemId matches the id it stores.
                OnEquipItem ();
                break;
            case ItemShopState.Sell:
                //如果是购买
                buyItemId = selectedItemId;
                // A money purchase only opens a dialog here. Ownership changes later in
                // OnOKBuyItem, if the player confirms.
                OnBuyItem ();
                break;
            }

            BuyOrEquipItem.Dispatch ();
        }

        //调用这个函数的条件是 已经拥有这个物品了
        private void OnEquipItem ()
        {
            switch (itemDictionary [selectedItemId].DecorationType) {
            case DecorationItemType.Skin:
                PlayerModel.Instance.CurrentSkinId = equipItemId;
                break;
            case DecorationItemType.Clothing:
                PlayerModel.Instance.CurrentClothingId = equipItemId;
                break;
            case DecorationItemType.FingerFX:
                PlayerModel.Instance.CurrentFingerFXId = equipItemId;
                break;
            }
        }

        private void OnBuyItem ()
        {
            switch (itemDictionary [buyItemId].LootSource) {
            //通过付费获得stone
            case ItemLootSource.Buy:
                    //不付费无法购买
                if (PlayerModel.Instance.MoneyNum >= itemDictionary [buyItemId].ObtainLimit) {
                    // With enough money, a confirm dialog shows the price and item name and calls
                    // OnOKBuyItem on OK. Otherwise the dialog leads to the diamond shop.
                    DisplayUtil.ShowOKCancelWindow ("Notify_Consumption_Item", OnOKBuyItem, null, null, itemDictionary [buyItemId].ObtainLimit, itemDictionary [buyItemId].DecorationName.CurrentString);
                } else {
                    DisplayUtil.ShowOKCancelWindow ("Notify_Consumption_Money", () => {
                        DisplayUtil.ShowDiamondShopWindow (null);
                    });
                }
                break;
            //通过获得的荒野星数计算
            case ItemLootSource.StarUnlock:
                    //不达到星级无法获得
                if (PlayerModel.Instance.StarNum >= itemDictionary [buyItemId].ObtainLimit) {
                    selectedItemState = ItemShopState.Own;
                    PlayerModel.Instance.DecorationList.Add (buyItemId);
                } else {
                    DisplayUtil.ShowOKWindow ("Shop/Star_Not_Enough");
                }
                break;
            default:
                break;
            }
        }

        //ok回调
        private void OnOKBuyItem ()
        {
            //花钱购买
            selectedItemState = ShopModel.ItemShopState.Own;
            // Runs only after confirmation. For example, with 500 money and an ObtainLimit of 120,
            // money becomes 380 and the id is added to the decoration list.
            PlayerModel.Instance.MoneyNum -= itemDictionary [buyItemId].ObtainLimit;
            PlayerModel.Instance.DecorationList.Add (buyItemId);
            BuyOrEquipItem.Dispatch ();
            // Re-enters with the state now Own, so the purchase is equipped at once and
            // BuyOrEquipItem fires a second time.
            OnBuyOrEquipItem ();
        }

        #endregion

        #region 注册监听函数
        //OnSelectedItem 回调
        private Signal<int> SelectedItem = new Signal<int>();

        /// <summary>
        /// Each signal in this region has an Enrol and Remove pair that takes the same delegate
        /// type.
        /// </summary>
        public void EnrolSelectedItemListener (Action<int> _listener)
        {
            SelectedItem.AddListener (_listener);
        }

        public void RemoveSelectedItemListener (Action<int> _listener)
        {
            SelectedItem.RemoveListener (_listener);
        }

        //OnChangeShowHeroType 回调
        private Signal<ShowHeroType> ChangeShowHeroType = new Signal<ShowHeroType>();

        public void EnrolChangeShowHeroTypeListener (Action<ShowHeroType> _listener)
        {
            ChangeShowHeroType.AddListener (_listener);
        }

        public void RemoveChangeShowHeroTypeListener (Action<ShowHeroType> _listener)
        {
            ChangeShowHeroType.RemoveListener (_listener);
        }

        //OnChangeItemListType 回调
        private Signal<DecorationItemType> ChangeItemListType = new Signal<DecorationItemType>();

        public void EnrolChangeItemListTypeListener (Action<DecorationItemType> _listener)
        {
            ChangeItemListType.AddListener (_listener);
        }

        public void RemoveChangeItemListTypeListener (Action<DecorationItemType> _listener)
        {
            ChangeItemListType.RemoveListener (_listener);
        }

        //OnBuyItem 回调
        private void OnBuyOkItem ()
        {
            selectedItemState = ItemShopState.Own;
        }

        private Signal BuyOrEquipItem = new Signal();

        public void EnrolBuyOrEquipItemListener (Action _listener)
        {
            BuyOrEquipItem.AddListener (_listener);
        }

        public void RemoveBuyOrEquipItemListener (Action _listener)
        {
            BuyOrEquipItem.RemoveListener (_listener);
        }

        #endregion

        #region 商店数据

        //购物车
        private int equipItemId;

        /// <summary>
        /// Set when a purchase starts and read again by OnOKBuyItem after the dialog is confirmed.
        /// </summary>
        private int buyItemId;

        //选中的衣服
        private int selectedSkinId;

        public int CurrentSelectedSkinItemId {
            get {
                return selectedSkinId;
            }
        }

        //选中的饰品
        private int selectedClothingId;

        public int CurrentSelectedClothingItemId {
            get {
                return selectedClothingId;
            }
        }

        //选中的特效
        private int selectedFingerFXId;

        public int CurrentSelectedFingerFXItemId {
            get {
                return selectedFingerFXId;
            }
        }

        //在展示的物品
        private int selectedItemId;

        /// <summary>
        /// The item shown and acted on by OnBuyOrEquipItem. After a category switch it is that
        /// category's remembered id.
        /// </summary>
        public int CurrentSelectedItemId {
            get {
                return selectedItemId;
            }
        }

        //一些数据
        //选中的物品的状态
        private ItemShopState selectedItemState;

        /// <summary>
        /// Cached state of the shown item. It is recomputed on select and category change, and set
        /// directly by the buy and equip paths.
        /// </summary>
        public ItemShopState CurrentSelectedItemState {
            get {
                return selectedItemState;
            }
        }


        //展示小人物的样式
        private ShowHeroType showHeroType;

        public ShowHeroType CurrentShowHeroType {
            get {
                return showHeroType;
            }
        }

        //当前选中的物品类型 衣服 饰品 特效
        private DecorationItemType goodsListType;

        public DecorationItemType CurrentGoodsListType {
            get {
                return goodsListType;
            }
        }

        #endregion

        private void InitShopItemData ()
        {
            //选择的item 状态
            selectedItemState = ItemShopState.Wear;
            //选择的衣服
            selectedSkinId = PlayerModel.Instance.CurrentSkinId;
            if (!itemDictionary.ContainsKey (selectedSkinId)) {
                // Saved selections missing from the configs fall back to 100, 200 and 300. The
                // shown, equip and buy ids then all start as the skin.
                selectedSkinId = 100;
            }
            //选择的饰品
            selectedClothingId = PlayerModel.Instance.CurrentClothingId;
            if (!itemDictionary.ContainsKey (selectedClothingId)) {
                selectedClothingId = 200;
            }
            //选择的特效
            selectedFingerFXId = PlayerModel.Instance.CurrentFingerFXId;
            if (!itemDictionary.ContainsKey (selectedFingerFXId)) {
                selectedFingerFXId = 300;
            }
            //展示的item
            selectedItemId = selectedSkinId;
            //装备的item 可能是 引导物
            equipItemId = selectedSkinId;
            //购买的item
            buyItemId = selectedSkinId;
            //变身类型
            showHeroType = ShowHeroType.Cube;
            //当前选中的物品类型
            goodsListType = DecorationItemType.Skin;

        }
    }    
}
