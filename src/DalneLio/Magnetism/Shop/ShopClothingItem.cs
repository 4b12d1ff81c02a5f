/*
 * Shop entry that uses inspector-assigned nodes and runs the base Awake and Start setup from
 * Unity's matching callbacks.
 */
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    public class ShopClothingItem : ShopBaseItem
    {

        // Use this for initialization
        public void Awake ()
        {
            //初始化节点
            base.BaseAwake ();
        }

        public void Start ()
        {
            base.BaseStart ();

        }
    }    
}
