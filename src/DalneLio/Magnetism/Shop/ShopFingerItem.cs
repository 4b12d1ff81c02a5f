/*
 * Shop entry that finds its price, owned and equipped nodes by child path and wires its Button to
 * OnClick. It does this before running the base Awake, which needs SellObj already set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism.Shop
{
    public class ShopFingerItem : ShopBaseItem
    {
        private Button btn;

        // Use this for initialization
        public void Awake ()
        {
            //初始化节点
            SellObj = transform.FindChild ("Conten/Money").gameObject;
            OwnObj = transform.FindChild ("Conten/OwnText").gameObject;
            WearObj = transform.FindChild ("Conten/WearText").gameObject;
            btn = gameObject.GetComponent<Button> ();
            btn.onClick.AddListener (OnClick);
            base.BaseAwake ();
        }

        public void Start ()
        {
            base.BaseStart ();
        }
    }    
}
