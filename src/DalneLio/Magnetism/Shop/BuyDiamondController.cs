using System;
using UnityEngine;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// Takes purchases to carrier billing and hands out what a paid one bought. Its buttons in the
    /// diamond and skill-point shops pass a product code: "00n" is the charge item with ID n.
    /// </summary>
    public class BuyDiamondController : MonoBehaviour
    {
        /// <summary>
        /// The skill-point shop's product, the last of Tags.productPrices: GameTotalManager.AddOneGun hands it out.
        /// </summary>
        private const string SkillPointCode = "007";

        private static BuyDiamondController instance;

        public static BuyDiamondController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("BuyDiamondController");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<BuyDiamondController>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The product is a charge item's product code, ID or ItemName.
        /// </summary>
        public void CompletePurchase(string product)
        {
            int id;
            bool isId = int.TryParse(product, out id);
            ChargeConfigData[] items = ShopModel.Instance.ChargeItems ?? new ChargeConfigData[0];
            int index = Array.FindIndex(items, item => item.ItemName == product || (isId && item.ID == id));
            if (index < 0)
            {
                Debug.LogError("Unknown purchase: " + product);
                return;
            }
            PlayerModel.Instance.MoneyNum += items[index].PayBack;
            if (items[index].FillHealth)
            {
                PlayerModel.Instance.CurrentHealth = GameConfigModel.Instance.HealthMax;
            }
            PlayerModel.Instance.SavePlayerModel();
        }

        public void CallCmccFunc(string code)
        {
            CarrierBilling.Pay(code, (product, paid) =>
            {
                if (paid && product == SkillPointCode)
                {
                    GameTotalManager.Instance.AddOneGun(product);
                    HeroSkillCtr.Instance.sectionUI.SetInvincibleButtonState();
                }
                else if (paid)
                {
                    CompletePurchase(product);
                }
                else
                {
                    Debug.Log("Carrier billing: " + product + " was not paid");
                    DisplayUtil.ShowOKWindow("Shop/Error_ConnectFailed");
                }
            });
        }
    }
}
