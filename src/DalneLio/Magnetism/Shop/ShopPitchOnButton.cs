/*
 * Two-state button that swaps its Image between YesSprite and NoSprite. SetPitchOn sets the state
 * directly and OnClick flips it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    public class ShopPitchOnButton : MonoBehaviour
    {
        //按钮点选资源
        public Sprite YesSprite;
        //按钮非点选资源
        public Sprite NoSprite;
        //按钮图片
        private Image ButtonImage;
        //物品当前状态
        public bool isPitchOn = true;

        // Use this for initialization
        public virtual void Start ()
        {
            // ButtonImage is only assigned here, so SetPitchOn depends on Start having run first.
            ButtonImage = GetComponent<Image> ();
        }

        //设置按钮显示状态
        public void SetPitchOn(bool isPitchOn){
            if (isPitchOn) {
                ButtonImage.sprite = YesSprite;
            } else {
                ButtonImage.sprite = NoSprite;
            }
            this.isPitchOn=isPitchOn;
        }

        //按钮的点击事件
        public virtual void  OnClick ()
        {
            SetPitchOn (!isPitchOn);
        }
    }    
}
