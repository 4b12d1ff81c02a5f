/*
 * Window offering a rewarded video. It fades its background mask in after half a second, and its
 * buttons either close it or show an ad. When the ad completes, the reward is granted and saved,
 * and the offer buttons give way to a reward panel that fades out. The window then fades and
 * closes. On closing it re-enables the battle lose window when one exists.
 */
using DalneLio.Magnetism.Battle;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class NoticeVideoAdsView : MonoBehaviour {
		private const float CgFadeOutTime = 2f;

		public Button thanksBtn;
		
		public Button watchBtn;

		public Image bgImg;

		public CanvasGroup gunCG;

		public CanvasGroup diamondCG;

		public GameObject explainGo;

		Color maskBgColor;
		Tweener bgTweener;
		Tweener cgTweener;

		IEnumerator Start(){
			maskBgColor = DisplayUtil.MaskBgColor;
			
			// The mask starts fully transparent and fades to the mask alpha later in Start.
			bgImg.color = new Color (maskBgColor.r, maskBgColor.g, maskBgColor.b, 0f);
			
			thanksBtn.onClick.AddListener(OnClickClose);
			
			watchBtn.onClick.AddListener (OnClickWatch);

			if (gunCG.gameObject.activeSelf) {
				gunCG.gameObject.SetActive(false);
			}

			if (diamondCG.gameObject.activeSelf) {
				diamondCG.gameObject.SetActive(false);
			}

			// With no ad ready, the watch button stays visible but can't be pressed.
			if (!AdsTotalMgr.Instance.IsThereAnyAdsReady ()) {
				watchBtn.interactable = false;
			}

			yield return new WaitForSeconds (0.5f);

			bgTweener = bgImg.DOFade (maskBgColor.a, 0.5f).SetAutoKill(true);
		}

		void OnDestroy(){
			thanksBtn.onClick.RemoveListener(OnClickClose);
			
			watchBtn.onClick.RemoveListener (OnClickWatch);

			if (bgTweener != null) {
				bgTweener.Kill ();
			}

			if (cgTweener != null) {
				cgTweener.Kill ();
			}
		}

		void OnClickClose(){
			CloseWindow ();
		}
		
		void OnClickWatch(){
			AdsTotalMgr.Instance.ShowAds(OnAdsComplete);
		}

		void CloseWindow(){
			bgTweener = bgImg.DOFade (0f, 0.5f).OnComplete (() => {
				DisplayUtil.CloseWindow(this.gameObject);

				if(BattleController.Instance.LoseWindowObj != null){
					BattleController.Instance.LoseWindowObj.GetComponent<BattleWindowView>().EnableWindow(true);
				}
			});
		}

		void OnAdsComplete(){
			// index is 1, so the else branch runs: one invincible use, the energy sound and the
			// gun panel.
			int index = 1;

			CanvasGroup cg;

			if (index == 0) {

				PlayerModel.Instance.MoneyNum += 10;
				
				AudioManager.Instance.PlayBuyDiamondOKSound();

				cg = diamondCG;

			} else {
				
				PlayerModel.Instance.InvincibleNum++;
				
				AudioManager.Instance.PlayBuyEnergyOKSound();

				cg = gunCG;
			}

			PlayerModel.Instance.SavePlayerModel ();
			
			if(GameSceneManager.Instance.CurrentScene == GameScene.Battle){
				HeroSkillCtr.Instance.sectionUI.SetInvincibleButtonState();
			}

			thanksBtn.gameObject.SetActive(false);
			
			watchBtn.gameObject.SetActive (false);

			explainGo.gameObject.SetActive (false);

			cg.gameObject.SetActive (true);

			cg.alpha = 1;
			
			cgTweener = cg.DOFade (0, CgFadeOutTime).SetAutoKill(true);

			// Closing starts after 1.5 s plus one frame, before the 2 s panel fade has finished.
			Invoke ("CloseWindow", 1.5f + Time.deltaTime);
		}
	}
}
