/*
 * Binds the shop panel to ShopModel's events. Awake registers four listeners first and then sets
 * the starting hero type and item list through the model, and OnDestroy removes the same four.
 * Selecting an item refreshes the name, the buy button and the worn decorations. A buy or equip
 * saves the player and refreshes the name and button.
 */
using DalneLio.Magnetism.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The decoration shop panel that MenuRightView puts in the menu: shows the selected items on
    /// the hero, buys or equips the selected item, and saves the player when that changes anything.
    /// </summary>
    public class ShopUIView : MonoBehaviour
    {
        public ShopDisplayItemList DisplayList;
        public Image HeroImage;
        public SkeletonAnimation HeroEye;
        public Image SkinImage;
        public SkeletonAnimation ClothingAnimation;
        public Transform FingerEffectRoot;
        public Text NameText;
        public Button BuyButton;

        private GameObject fingerEffect;

        void Awake()
        {
            ShopModel model = ShopModel.Instance;
            // Each listener registered here has a matching removal in OnDestroy; without it, the
            // shared ShopModel would keep calling into a destroyed panel.
            model.EnrolSelectedItemListener(OnSelectedItem);
            model.EnrolChangeShowHeroTypeListener(OnChangeShowHeroType);
            model.EnrolChangeItemListTypeListener(OnChangeItemListType);
            model.EnrolBuyOrEquipItemListener(OnBuyOrEquipItem);
            // the panel opens on the garments with the cube hero
            model.OnChangeShowHeroType(ShopModel.ShowHeroType.Cube);
            model.OnChangeItemListType(DecorationItemType.Skin);
        }

        void OnDestroy()
        {
            ShopModel model = ShopModel.Instance;
            model.RemoveSelectedItemListener(OnSelectedItem);
            model.RemoveChangeShowHeroTypeListener(OnChangeShowHeroType);
            model.RemoveChangeItemListTypeListener(OnChangeItemListType);
            model.RemoveBuyOrEquipItemListener(OnBuyOrEquipItem);
        }

        public void OnBuyOrEquipButtonClick()
        {
            ShopModel.Instance.OnBuyOrEquipItem();
        }

        public void OnOutButtonCilck()
        {
            // Destroying the panel triggers OnDestroy, which unregisters its listeners.
            Destroy(gameObject);
        }

        private void OnSelectedItem(int itemId)
        {
            RefreshSelectedItem();
            ShowDecorations();
        }

        private void OnChangeItemListType(DecorationItemType itemListType)
        {
            RefreshSelectedItem();
        }

        private void OnChangeShowHeroType(ShopModel.ShowHeroType showHeroType)
        {
            // The cube type shows BlueCube, and any other type shows BlueCircle.
            SectionHeroType heroType = showHeroType == ShopModel.ShowHeroType.Cube ? SectionHeroType.BlueCube : SectionHeroType.BlueCircle;
            HeroImage.sprite = DisplayList.GetHeroSprite(heroType);
            HeroEye.skeletonDataAsset = DisplayList.GetHeroEyeSprite(heroType);
            // Reset follows the data asset swap so the animation is rebuilt from the new asset.
            HeroEye.Reset();
            ShowDecorations();
        }

        private void OnBuyOrEquipItem()
        {
            // The player is saved on every buy or equip event before the panel refreshes.
            PlayerModel.Instance.SavePlayerModel();
            RefreshSelectedItem();
        }

        private void RefreshSelectedItem()
        {
            ShopModel model = ShopModel.Instance;
            NameText.text = model.ItemDictionary[model.CurrentSelectedItemId].DecorationName.CurrentString;
            // The button is disabled only in the Wear state; every other state leaves it
            // pressable.
            BuyButton.interactable = model.CurrentSelectedItemState != ShopModel.ItemShopState.Wear;
        }

        // the hero wears the selected skin and clothing, the finger effect is shown beside it
        private void ShowDecorations()
        {
            ShopModel model = ShopModel.Instance;
            SkinImage.sprite = DisplayList.GetSkinSprite(model.CurrentSelectedSkinItemId, model.CurrentShowHeroType);
            ClothingAnimation.skeletonDataAsset = DisplayList.GetClothingSprite(model.CurrentSelectedClothingItemId);
            ClothingAnimation.Reset();
            // The previous effect is destroyed first so at most one effect is shown. A null prefab
            // leaves none.
            if (fingerEffect != null)
            {
                Destroy(fingerEffect);
            }
            GameObject fingerPrefab = DisplayList.GetFingerPref(model.CurrentSelectedFingerFXItemId);
            if (fingerPrefab != null)
            {
                fingerEffect = Instantiate(fingerPrefab);
                // Parenting with worldPositionStays false lays the effect out relative to
                // FingerEffectRoot.
                fingerEffect.transform.SetParent(FingerEffectRoot, false);
            }
        }
    }
}
