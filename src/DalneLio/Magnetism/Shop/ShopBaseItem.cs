/*
 * Drives one shop entry's UI from ShopModel state. BaseAwake, called by subclasses from Awake,
 * caches the price view and subscribes SetItemState to the model's buy-or-equip signal, so every
 * purchase or equip repaints this entry. It then paints the current state and selects the entry if
 * it is the shown selection or is already worn. BaseStart sets the localized owned and equipped
 * labels. OnClick pushes the selection into ShopModel and moves the highlight frame onto this
 * entry, and OnDestroy removes the subscription.
 */
using I2.Loc;
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public class ShopBaseItem : MonoBehaviour
    {
        //标识符
        public int ItemId;
        //在待售时用于显示的节点
        public GameObject SellObj;
        //已拥有节点
        public GameObject OwnObj;
        //已装备节点
        public GameObject WearObj;
        //选中框节点
        public GameObject PitchOnObj;
        //字体
        public Font _chineseFont;
        public Font _chineseTraditionalFont;
        public Font _arialFont;

        /// <summary>
        /// Price view found on SellObj. SellObj must already be set when BaseAwake runs, which is
        /// why ShopFingerItem finds its child nodes before calling it.
        /// </summary>
        private ShopMoneyShow shopMoneyShow;

        // Use this for initialization
        public virtual void BaseAwake ()
        {
            shopMoneyShow = SellObj.GetComponent<ShopMoneyShow> ();
            // Subscribed before the first paint. OnDestroy removes the same method group.
            ShopModel.Instance.EnrolBuyOrEquipItemListener (SetItemState);
            SetItemState ();
            //如果跟当前选择的装备相同 或者 花钱购买了，或者这个正在佩戴
            if (ItemId == ShopModel.Instance.CurrentSelectedItemId || PlayerModel.Instance.CurrentSkinId == ItemId ||
                PlayerModel.Instance.CurrentClothingId == ItemId ||
                PlayerModel.Instance.CurrentFingerFXId == ItemId || ShopModel.Instance.GetItemShopState (ItemId) == ShopModel.ItemShopState.Wear) {
                // Several entries can match here, for example one equipped item per category, and
                // each calls OnClick in turn. ShopModel's shown item therefore ends up as
                // whichever matching entry awoke last.
                OnClick ();
            }
        }

        public virtual void  BaseStart ()
        {
            string ownText;
            string wearText;
            // Arial is the fallback font. Only the two Chinese codes switch font, so the Korean
            // and Japanese labels use the Arial asset.
            Font font = _arialFont;
            switch (LocalizationManager.CurrentLanguageCode) {
            case ("zh-CN"):
                ownText = "已获得";
                wearText = "已选择";
                font = _chineseFont;
                break;
            case ("ko"):
                ownText = "보유 중";
                wearText = wearText = "장비 정착됨";
                break;
            case ("ja"):
                ownText = "取得済み";
                wearText = "装備済み";
                break;
            case ("zh-TW"):
                ownText = "已獲得";
                wearText = "已選擇";
                font = _chineseTraditionalFont;
                break;
            case ("en"):    
            // Any unlisted language code falls through to the English labels.
            default:
                ownText = "Owned";
                wearText = "Equipped";
                break;
            }
            var own = OwnObj.GetComponent<UnityEngine.UI.Text> ();
            own.text =ownText;
            own.font = font;
            var wear = WearObj.GetComponent<UnityEngine.UI.Text> ();
            wear.text =wearText;
            wear.font= font;
        }

        //设置Item节点的显示状态
        public void OnClick ()
        {
            ShopModel.Instance.OnSelectedItem (ItemId);
            // Reparenting, then resetting scale and anchored position, puts the frame at this
            // entry's origin wherever it was before.
            PitchOnObj.transform.SetParent (transform);
            PitchOnObj.transform.localScale = Vector3.one;
            PitchOnObj.transform.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
        }

        //更改物品显示状态
        private void SetItemState ()
        {
            var tempItemState = ShopModel.Instance.GetItemShopState (ItemId);
            // Sell shows the price view, with the item's loot-source icon and its ObtainLimit as
            // the number. Own and Wear show only their label node.
            switch (tempItemState) {
            case ShopModel.ItemShopState.Sell:
                SellObj.SetActive (true);
                OwnObj.SetActive (false);
                WearObj.SetActive (false);
                shopMoneyShow.ItemLootSource = ShopModel.Instance.ItemDictionary [ItemId].LootSource;
                shopMoneyShow.MoneyValue = ShopModel.Instance.ItemDictionary [ItemId].ObtainLimit;
                break;
            case ShopModel.ItemShopState.Own:
                SellObj.SetActive (false);
                OwnObj.SetActive (true);
                WearObj.SetActive (false);
                break;
            case ShopModel.ItemShopState.Wear:
                SellObj.SetActive (false);
                OwnObj.SetActive (false);
                WearObj.SetActive (true);
                break;
            }
        }

        public virtual  void  OnDestroy ()
        {
            ShopModel.Instance.RemoveBuyOrEquipItemListener (SetItemState);
        }
    }
}
