/*
 * Runs the energy refill window, which unlocks after a half-second real-time wait and a background
 * fade. The cost button either warns about a lack of money and leads to the diamond shop, or asks
 * for confirmation. On confirmation it fills health, deducts the cost, saves, and plays a Spine
 * animation, and the window closes when that animation completes. Start also applies per-language
 * layout tweaks and disables the cost button when health is already at maximum.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using DalneLio.Magnetism.Shop;
using System;
using UnityEngine.SocialPlatforms;
using I2.Loc;
using System.Collections.Generic;

namespace DalneLio.Magnetism
{
	public class EnergyFillWindowView : MonoBehaviour {

        private const string adsCDKey = "FillEnergy/AdsCD";

		public Image BGImage;

		public Button AdsNumButton;

		public Button CostButton;
		
        public SkeletonAnimation skeletonAni;

        public Text FillAllText;


        private Localize local;

		private bool locked = true;
		
		
		private void Awake()
		{
			local = AdsNumButton.GetComponentInChildren<I2.Loc.Localize>();
		}
		
		private void Start()
		{
            StartCoroutine(CoChangeBG());

            CheckAndSetAdsButtonState();

            ResizeKoreaFillAllFontSize();

			LocalizationManager.AdjustTextPosition(this.transform.FindChild("TitleText"),new Vector3(0f,71,0f), 
			                                       new Vector3(0f,71,0f),new Vector3(0f,59,0f),new Vector3(0f,71,0f),new Vector3(0f,71,0f));

            // Only exact equality with HealthMax disables the button.
            if (PlayerModel.Instance.CurrentHealth == GameConfigModel.Instance.HealthMax)
            {
                CostButton.interactable = false;
            }
		}

        private void CheckAndSetAdsButtonState()
        {
        }

        private void ResizeKoreaFillAllFontSize()
        {
            // For the Korean language code the fill-all label is set to size 29; every other
            // language keeps the prefab size.
            if (LocalizationManager.CurrentLanguageCode.Equals("ko"))
            {
                FillAllText.fontSize = 29;
            }
        }

		
		private IEnumerator CoChangeBG()
		{
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);

			BGImage.DOColor(DisplayUtil.MaskBgColor, 0.30f).OnComplete(() =>
			{
				locked = false;
			});
		}

        public void OnClickFree()
        {
           
            Debug.LogError("--OnClickFree-->");
            BuyDiamondController.Instance.CallCmccFunc("006");
        }
		
		public void OnClickCost()
		{
			if (!locked)
			{
				// The lock is taken before any dialog appears. Each dialog path clears it again:
				// cancel directly, the shop path after this window closes, and the purchase path
				// through the auto-kill window's callback.
				locked = true;
				
				if (PlayerModel.Instance.MoneyNum < ShopModel.Instance.HealthRecoverCost)
				{
					// 显示提示信息 后 开启商店窗口
					DisplayUtil.ShowOKCancelWindow("Notify_LackMoney_Charge", ()=>{


						// Both windows are found by their instantiated clone names. Their BG
						// images are then made transparent before this window closes.
						GameObject okCancel=GameObject.Find("OKCancelWindow(Clone)");
						GameObject Energy=GameObject.Find("FillEnergyWindow(Clone)");

						Energy.transform.FindChild("BG").GetComponent<Image>().color=new Color(0,0,0,0);
						okCancel.transform.FindChild("BG").GetComponent<Image>().color=new Color(0,0,0,0);


						// The diamond shop opens only in the close callback, after this window has
						// gone, and then the lock is released.
						DisplayUtil.CloseWindow ( Energy, ()=>{DisplayUtil.ShowDiamondShopWindow();locked = false;} );
												
						},()=>{locked = false;});
				}
				else
				{
					// The cost is passed as the last argument so the confirmation text can show
					// it.
					DisplayUtil.ShowOKCancelWindow("Notify_FillEnergy_Confirm", ()=>{
						
						// Health and money are both changed before SavePlayerModel, so the saved
						// record holds the full purchase.
						PlayerModel.Instance.CurrentHealth = GameConfigModel.Instance.HealthMax;
						PlayerModel.Instance.MoneyNum -= ShopModel.Instance.HealthRecoverCost;
						PlayerModel.Instance.SavePlayerModel();
				    	BGImage.color=Color.clear;
						PlayFillOKAnimAndSoundAndCloseWindow();

                        DisplayUtil.ShowAutoKillWindow("Notify_FillEnergy_Cost", () => { locked = false; }, "FillEnergy/Title");
						
						},()=>{locked = false;}, null, ShopModel.Instance.HealthRecoverCost);
				}
			}
		}
		
		public void OnClickClose()
		{
			if (!locked)
			{
				BGImage.color=Color.clear;
				DisplayUtil.CloseWindow(gameObject);
			}
		}
		
		
		
		private void PlayFillOKAnimAndSoundAndCloseWindow()
		{
			AudioManager.Instance.PlayBuyEnergyOKSound();
			
			if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
			{
				// In the Battle scene the animation is moved to a fixed local position before
				// playing.
				skeletonAni.transform.localPosition = new Vector3(-7f, 5f, 0);				
			}
			
            skeletonAni.state.SetAnimation(0,"ani", false);
            // The handler is attached after SetAnimation and removes itself in state_Complete, so
            // the window closes once.
            skeletonAni.state.Complete += state_Complete;
		}

        void state_Complete (Spine.AnimationState state, int trackIndex, int loopCount)
        {
            skeletonAni.state.Complete -= state_Complete;


			DisplayUtil.CloseWindow(gameObject);
        }
		
		
	}
}
