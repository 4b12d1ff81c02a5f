/*
 * Resolves shop artwork from serialized asset arrays. Hero sprites and eye skeletons are chosen by
 * hero type, currency icons by loot source, and per-item sprites, skeletons and finger-effect
 * prefabs by item id. Item ids pass through a fixed id-to-index table built in the constructor,
 * where each category restarts at index 0. Ids missing from the table and unlisted enum values
 * return null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public class ShopDisplayItemList : MonoBehaviour
    {
        /// <summary>
        /// Maps item id to array index. For example, 105 maps to 4, 203 to 2 and 306 to 6. Ids 100
        /// and 200 are not present, so lookups for them return null.
        /// </summary>
        Dictionary<int, int> ItemIdDictionary;

        public Sprite[] HeroSpriteList;

        public Sprite[] MoneySpriteList;
        public Sprite[] CubeItemSpriteList;
        public Sprite[] CircleItemSpriteList;

        /// <summary>
        /// Both this and HeroSpriteList are read at indices 0 to 3 in the order BlueCircle,
        /// BlueCube, RedCircle, RedCube.
        /// </summary>
        public SkeletonDataAsset[] HeroEyeSpriteList;
        public SkeletonDataAsset[] ClothingItemSpriteList;
        public GameObject[] FingerEffectList;

        public ShopDisplayItemList ()
        {
            InitItemData ();
        }

        public SkeletonDataAsset GetHeroEyeSprite (Battle.SectionHeroType heroType)
        {
            switch (heroType) {
            case Battle.SectionHeroType.BlueCircle:
                return HeroEyeSpriteList [0];
            case Battle.SectionHeroType.BlueCube:
                return HeroEyeSpriteList [1];
            case Battle.SectionHeroType.RedCircle:
                return HeroEyeSpriteList [2];
            case Battle.SectionHeroType.RedCube:
                return HeroEyeSpriteList [3];
            default:
                return null;
            }
        }

        /// <summary>
        /// Index 0 is the Buy icon and index 1 the StarUnlock icon. Any other source, such as Free,
        /// yields null.
        /// </summary>
        public Sprite GetMoneySprite (ItemLootSource LootSourceType)
        {
            switch (LootSourceType) {
            case ItemLootSource.Buy:
                return MoneySpriteList [0];
            case ItemLootSource.StarUnlock:
                return MoneySpriteList [1];

            default:
                return null;
            }
        }

        public Sprite GetHeroSprite (Battle.SectionHeroType heroType)
        {
            switch (heroType) {
            case Battle.SectionHeroType.RedCircle:
                return HeroSpriteList [2];
            case Battle.SectionHeroType.RedCube:
                return HeroSpriteList [3];
            case Battle.SectionHeroType.BlueCircle:
                return HeroSpriteList [0];
            case Battle.SectionHeroType.BlueCube:
                return HeroSpriteList [1];
            default:
                return null;
            }
        }

        /// <summary>
        /// Looks up the index, then picks the circle or cube array by the displayed hero shape. For
        /// example, id 105 with Circle returns CircleItemSpriteList[4].
        /// </summary>
        public Sprite GetSkinSprite (int itemId, ShopModel.ShowHeroType heroType)
        {
            if (!ItemIdDictionary.ContainsKey (itemId)) {
                return null;
            }
            switch (heroType) {
            case ShopModel.ShowHeroType.Circle:
                return CircleItemSpriteList [ItemIdDictionary [itemId]];
            case ShopModel.ShowHeroType.Cube:
                return CubeItemSpriteList [ItemIdDictionary [itemId]];
            default:
                return null;
            }
        }

        /// <summary>
        /// The table does not check category, so any listed id is accepted. For example, 303 would
        /// return ClothingItemSpriteList[3].
        /// </summary>
        public SkeletonDataAsset GetClothingSprite (int itemId)
        {
            if (ItemIdDictionary.ContainsKey (itemId)) {
                return ClothingItemSpriteList [ItemIdDictionary [itemId]];
            }
            return null;
        }

        /// <summary>
        /// Same lookup as above, into FingerEffectList. For example, 300 returns
        /// FingerEffectList[0].
        /// </summary>
        public GameObject GetFingerPref (int itemId)
        {
            if (ItemIdDictionary.ContainsKey (itemId)) {
                return FingerEffectList [ItemIdDictionary [itemId]];
            }
            return null;
        }

        //item类型  key item id  value 列表索引
        private void InitItemData ()
        {
            // Dictionary.Add throws on a duplicate key, so each id may appear only once in the
            // lists below.
            ItemIdDictionary = new Dictionary<int, int> ();
            //衣服 类型为 100;
            ItemIdDictionary.Add (101, 0);
            ItemIdDictionary.Add (102, 1);
            ItemIdDictionary.Add (103, 2);
            ItemIdDictionary.Add (104, 3);
            ItemIdDictionary.Add (105, 4);
            ItemIdDictionary.Add (106, 5);
            ItemIdDictionary.Add (107, 6);
            ItemIdDictionary.Add (108, 7);
            ItemIdDictionary.Add (109, 8);
            ItemIdDictionary.Add (110, 9);
            //饰品 类型为 200;
            ItemIdDictionary.Add (201, 0);
            ItemIdDictionary.Add (202, 1);
            ItemIdDictionary.Add (203, 2);
            ItemIdDictionary.Add (204, 3);
            ItemIdDictionary.Add (205, 4);
            ItemIdDictionary.Add (206, 5);
            ItemIdDictionary.Add (207, 6);
            ItemIdDictionary.Add (208, 7);
            //特效 类型为 300;
            ItemIdDictionary.Add (300, 0);
            ItemIdDictionary.Add (301, 1);
            ItemIdDictionary.Add (302, 2);
            ItemIdDictionary.Add (303, 3);
            ItemIdDictionary.Add (304, 4);
            ItemIdDictionary.Add (305, 5);
            ItemIdDictionary.Add (306, 6);
            ItemIdDictionary.Add (307, 7);
            ItemIdDictionary.Add (308, 8);
        }


    }    
}
