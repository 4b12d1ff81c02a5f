using System;
using UnityEngine;

namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// Hands out what a finished purchase bought. No store is reachable here, so carrier billing
    /// (CallCmccFunc) always answers unpaid.
    /// </summary>
    public class BuyDiamondController
    {
        private static BuyDiamondController instance;

        public static BuyDiamondController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BuyDiamondController();
                }
                return instance;
            }
        }

        /// <summary>
        /// The product is a charge item's ItemName or ID; anything else that reads as a number is
        /// that many diamonds (GameTotalManager.AddDiamond).
        /// </summary>
        public void CompletePurchase(string product)
        {
            ChargeConfigData[] items = ShopModel.Instance.ChargeItems ?? new ChargeConfigData[0];
            int index = Array.FindIndex(items, item => item.ItemName == product || item.ID.ToString() == product);
            int diamonds;
            if (index >= 0)
            {
                PlayerModel.Instance.MoneyNum += items[index].PayBack;
                if (items[index].FillHealth)
                {
                    PlayerModel.Instance.CurrentHealth = GameConfigModel.Instance.HealthMax;
                }
            }
            else if (int.TryParse(product, out diamonds))
            {
                PlayerModel.Instance.MoneyNum += diamonds;
            }
            else
            {
                Debug.LogError("Unknown purchase: " + product);
                return;
            }
            PlayerModel.Instance.SavePlayerModel();
        }

        public void CallCmccFunc(string code)
        {
            Debug.Log("Carrier billing is not available: " + code);
        }
    }
}
