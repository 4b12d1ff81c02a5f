/*
 * Toggle that also sets the displayed hero shape: pitched on means Cube and off means Circle. With
 * isPitchOn starting true, this matches the model's initial Cube.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public class ShopRoleButton : ShopPitchOnButton
    {

        // Use this for initialization
        public override void Start ()
        {
            base.Start ();
        }
        public override void OnClick ()
        {
            base.OnClick ();
            //这里是切换小怪兽的样子
            if (isPitchOn) {
                ShopModel.Instance.OnChangeShowHeroType (ShopModel.ShowHeroType.Cube);
            } else {
                ShopModel.Instance.OnChangeShowHeroType (ShopModel.ShowHeroType.Circle);
            }
        }
    }
}
