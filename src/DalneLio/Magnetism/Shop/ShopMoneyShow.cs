/*
 * Price display whose write-only properties push values straight into the UI. MoneyValue sets the
 * text, and ItemLootSource sets the icon through displayList, which must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    public class ShopMoneyShow : MonoBehaviour
    {
        //用于显示的图片

        public Image MoneyImage;
        //用于显示的文字
        public Text MoneyText;
        public ShopDisplayItemList displayList;
        //显示文字
        public int MoneyValue {
            set {
                MoneyText.text = value.ToString ();
            }
        }
        //显示图片
        public ItemLootSource ItemLootSource {
            set {
                MoneyImage.sprite = displayList.GetMoneySprite (value);
            }
        }
    }    
}
