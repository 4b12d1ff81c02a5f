/*
 * In special sections, dresses a hero sprite one frame after it wakes. It picks a skin sprite from
 * the player's current skin id, choosing the cube or circle set by hero type. It may load and
 * attach a decoration prefab chosen by the clothing id. It then stacks sorting orders so that
 * body, eyes, skin and decoration draw in a fixed order relative to one base value.
 */
using DalneLio.Magnetism.Shop;
using System.Collections;
using UnityEngine;

namespace DalneLio.Magnetism.Battle
{
    /// <summary>
    /// 磁力小子皮肤更改
    /// </summary>
    public class HeroVisualAdapter : MonoBehaviour
    {
        public Sprite[] CubeSkinSprites;
        public Sprite[] CircleSkinSprites;
        public SectionHeroType HeroType = default(SectionHeroType);
        public SpriteRenderer HeroSprite = null;
        public Renderer EyeRender = null;
        public SpriteRenderer SkinSprite = null;

        private Renderer decorationRender = null;

        private void Awake()
        {
            if (!BattleController.Instance.IsSpecialSection)
            {
                return;
            }
            // The base order is read here, before the coroutine raises HeroSprite to base+1; in
            // non-special sections no renderer's order or sprite is touched.
            StartCoroutine(InitHeroVisual(HeroSprite.sortingOrder));
        }

        public IEnumerator InitHeroVisual(int baseOrder)
        {
            yield return new WaitForEndOfFrame();
            // Only the last two digits select the sprite: skin id 203 gives index 3 into whichever
            // array the hero type picks.
            int skinIndex = PlayerModel.Instance.CurrentSkinId % 100;
            switch (HeroType)
            {
                case SectionHeroType.BlueCube:
                case SectionHeroType.RedCube:
                    SkinSprite.sprite = CubeSkinSprites[skinIndex];
                    break;
                case SectionHeroType.BlueCircle:
                case SectionHeroType.RedCircle:
                    SkinSprite.sprite = CircleSkinSprites[skinIndex];
                    break;
            }
            
            int decorationIndex = PlayerModel.Instance.CurrentClothingId % 100;
            // A remainder of 0 means no decoration: clothing id 300 loads nothing, while 305 loads
            // "Decoration/Decoration5".
            if (decorationIndex>0)
            {
                ResourceRequest request = Resources.LoadAsync<GameObject>(string.Format("Decoration/Decoration{0}", decorationIndex));
                // Yielding the request suspends the coroutine until the asynchronous load has
                // finished, so request.asset is ready below.
                yield return request;
                GameObject go = GameObject.Instantiate(request.asset as GameObject);
                decorationRender = go.GetComponent<Renderer>();
                go.transform.SetParent(transform, false);
                go.transform.localPosition = Vector3.zero;
                // The layout is looked up by the full clothing id, not the remainder. -1 draws the
                // decoration at the base order, behind the body at base+1. 3 draws it at base+4,
                // above the skin at base+3. Any other value keeps the prefab's own order.
                switch (ShopModel.Instance.ItemLayoutDictionary[PlayerModel.Instance.CurrentClothingId])
                {
                    case -1:
                        decorationRender.sortingOrder = baseOrder;
                        break;
                    case 3:
                        decorationRender.sortingOrder = baseOrder + 4;
                        break;
                }
            }
            
            // Final stacking: body above the base, eyes above the body, skin above the eyes.
            HeroSprite.sortingOrder = baseOrder + 1;
            EyeRender.sortingOrder = baseOrder + 2;
            SkinSprite.sortingOrder = baseOrder + 3;
        }
    }
}
