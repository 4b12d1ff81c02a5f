using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The decoration shop panel that MenuRightView puts in the menu.
    /// </summary>
    public class ShopUIView : MonoBehaviour
    {
        public void OnOutButtonCilck()
        {
            Destroy(gameObject);
        }
    }
}
