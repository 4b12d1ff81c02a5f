/*
 * Pairs a shop item id with its cube and circle sprites; the constructor only copies the three
 * values into public fields.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class ShopItemData
    {
        public int ItemId;
        public Sprite CubeSprite;
        public Sprite CircleSprite;

        public ShopItemData(int ItemId, Sprite CubeSprite, Sprite CircleSprite)
        {
            this.ItemId = ItemId;
            this.CubeSprite = CubeSprite;
            this.CircleSprite = CircleSprite;
        }
    }
}
