/*
 * Switches the shop between its three item categories. Setting TypeId repaints the panel set, tab
 * buttons, preview scale, background and name colour for the new category. PitchOnType takes the
 * category as an int, sets TypeId and then tells ShopModel, so the item list and remembered
 * selection follow the visuals.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    public class ShopItemType : MonoBehaviour
    {
        //衣服的GameObject
        public GameObject GarmentObj;
        //饰品的GameObject
        public GameObject OrnamentObj;
        //特效的GameObject
        public GameObject EffectObj;
        //衣服按钮
        public ShopPitchOnButton GarmentButton;
        //饰品按钮
        public ShopPitchOnButton OrnamentButton;
        //特效按钮
        public ShopPitchOnButton EffectButton;
        //衣服和饰品的父级 用于控制
        public Transform ClothAndTail;
        public GameObject FingerEffect;
        public Image showBG;
        public Sprite normalBG;
        public Sprite fingerBG;
        public Text nameText;

        private DecorationItemType typeId;
        //物品类型
        public DecorationItemType TypeId {
            get {
                return typeId;
            }
            set {
                typeId = value;
                OnAppItem ();
            }
        }

        //处理物品类型切换
        private void OnAppItem ()
        {
            // Each case activates one panel and pitches on one tab. A value outside the three
            // cases leaves everything as it was.
            switch (TypeId) {
            case DecorationItemType.Skin:
                GarmentObj.SetActive (true);
                OrnamentObj.SetActive (false);
                EffectObj.SetActive (false);

                GarmentButton.SetPitchOn (true);
                OrnamentButton.SetPitchOn (false);
                EffectButton.SetPitchOn (false);

                ClothAndTail.localScale = Vector3.one;

                showBG.sprite = normalBG;
                nameText.color = new Color (0, 0, 0, 1);
                FingerEffect.SetActive (false);
                break;
            case DecorationItemType.Clothing:
                GarmentObj.SetActive (false);
                OrnamentObj.SetActive (true);
                EffectObj.SetActive (false);

                GarmentButton.SetPitchOn (false);
                OrnamentButton.SetPitchOn (true);
                EffectButton.SetPitchOn (false);

                ClothAndTail.localScale = Vector3.one;

                showBG.sprite = normalBG;
                nameText.color = new Color (0, 0, 0, 1);
                FingerEffect.SetActive (false);
                break;
            case DecorationItemType.FingerFX:
                GarmentObj.SetActive (false);
                OrnamentObj.SetActive (false);
                EffectObj.SetActive (true);

                GarmentButton.SetPitchOn (false);
                OrnamentButton.SetPitchOn (false);
                EffectButton.SetPitchOn (true);

                // FingerFX hides the clothing and tail preview by scaling it to zero rather than
                // deactivating it, and uses fingerBG with white name text. The other two
                // categories use normalBG with black text.
                ClothAndTail.localScale = Vector3.zero;

                showBG.sprite = fingerBG;
                nameText.color = new Color (1, 1, 1, 1);
                FingerEffect.SetActive (true);
                break;
            }
        }

        //处理切换
        public void PitchOnType (int ItemType)
        {
            // The int must equal a DecorationItemType value. The cast does not check it, and the
            // model is notified even for an unmatched value.
            TypeId = (DecorationItemType)ItemType;
            //传递数据 更改物品列表
            ShopModel.Instance.OnChangeItemListType ((DecorationItemType)ItemType);
        }
    }
}
