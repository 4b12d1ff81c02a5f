/*
 * Fills one row of the daily mission window from its template and today's progress, and wires the
 * row's single submit button to the action its state calls for. Template parameter 0 is the
 * diamond reward and parameter 1 is the target count. Claiming a reward, finishing an ad or a
 * successful share updates the mission model and dispatches RefreshMissionSignal. The owning
 * window responds by running the row set-up again.
 */
using DalneLio.Magnetism.Battle;
using DalneLio.Magnetism.Menu;
using DG.Tweening;
using I2.Loc;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
	public class MissionItemView : MonoBehaviour
	{
		public Text content;
		
	    public Text diamond;
		
	    public Button submit;
		
	    public Image submitImg;
		
	    public Text submitText;
		
	    public Text progressText;
		
	    public Sprite getedButtonImg;

		public Button closeBgButton;

		public SkeletonAnimation skeletonAni;

		public Font cn_font;
		public Font en_font;

		private int cn_size = 26;
		private int en_size = 32;

		private Localize languageControl;

		private DailyMissionConfigData missionData;
		private int nowProgress;
		private int missionDiamond;

		public void InitMissionItemContent(int id)
		{
			missionData = DailyMissionModel.Instance.MissionTemplates [id];

			string code = LocalizationManager.CurrentLanguageCode;

			// Chinese gets its own font and size; every other language code gets the English ones.
			if (code.Equals ("zh-CN")) {
				content.font = cn_font;
				content.resizeTextMaxSize = cn_size;
				content.fontSize = cn_size;
			} else {
				content.font = en_font;
				content.resizeTextMaxSize = en_size;
				content.fontSize = en_size;
			}

			content.text = missionData.Content.CurrentString;

			missionDiamond = missionData.MissionParams [0];
			
			diamond.text = missionDiamond.ToString ();

			languageControl = submitText.GetComponent<Localize> ();			

			InitMissionProgressAndButton ();
		}

		void InitMissionProgressAndButton()
		{
			var missionTarget = DailyMissionModel.Instance.MissionTemplates [missionData.ID].MissionParams [1];

			// A mission missing from today's dictionary leaves the row as it was.
			if(DailyMissionModel.Instance.MissionShowedToday.TryGetValue(missionData.ID, out nowProgress)){
				// Progress from 0 up to one below the target means unfinished. Mission 0 offers an
				// ad, mission 5 offers a share, and the others show their progress and lock the
				// button.
				if (nowProgress >= 0 && nowProgress < missionTarget) {
					if(missionData.ID == 0){
					
						languageControl.SetTerm ("Mission/WatchAds");
						
						progressText.gameObject.SetActive (false);
						
						DisplayButtonStatusSubmit (OnClickWatchAds);
					}else if(missionData.ID == 5){

						languageControl.SetTerm ("Mission/Share");
						
						progressText.gameObject.SetActive (false);
						
						DisplayButtonStatusSubmit (OnClickShare);
					}else{

						progressText.text = nowProgress + "    " + missionTarget;
						
						submit.interactable = false;
					}
				} else {
					progressText.gameObject.SetActive (false);
					
					// A value of -1 marks a claimed reward, and any value at or above the target
					// can be claimed.
					if (nowProgress == -1) {
						DisplayButtonStatusDone ();
					} else {
						languageControl.SetTerm ("Mission/Mission_Submit");

						DisplayButtonStatusSubmit (OnClickGetReward);
					}
				}
			}

		}

		void DisplayButtonStatusDone ()
		{
			submitText.gameObject.SetActive (false);

			submitImg.sprite = getedButtonImg;

			submitImg.color = Vector4.one;

			submit.interactable = false;
		}

		void DisplayButtonStatusSubmit (Action sender)
		{
			submitText.gameObject.SetActive (true);

			submitImg.color = Vector4.one;

			submit.interactable = true;

			// Listeners are cleared first because the row is set up again on each refresh, and
			// otherwise the handlers would stack.
			submit.onClick.RemoveAllListeners ();

			submit.onClick.AddListener (() => {
				sender ();
			});
		}

		void OnClickGetReward ()
		{
			PlayerModel.Instance.MoneyNum += missionDiamond;
			PlayerModel.Instance.SavePlayerModel ();

			PlayGetRewardDiamondAnimAndSound ();
			
			DailyMissionModel.Instance.GetMissionReward(missionData.ID);
			
			SignalManager.RefreshMissionSignal.Dispatch ();
		}

		void OnClickWatchAds ()
		{
			if (!AdsTotalMgr.Instance.IsThereAnyAdsReady ()) {
				return;
			}

			// The close background stays disabled while the ad plays and is re-enabled one fixed
			// update after the last callback passed to ShowAds runs.
			closeBgButton.interactable = false;

			AdsTotalMgr.Instance.ShowAds(delegate {

				DailyMissionModel.Instance.ProceedWatchAds (0);

				SignalManager.RefreshMissionSignal.Dispatch();

			}, null, null, delegate() {
				StartCoroutine(CoEnableClose());
			});
		}

		void OnClickShare ()
		{
			ShareSDKManager.Instance.OnClickShareMission(delegate(bool suc) {
				// Progress and statistics are recorded only when the share reports success.
				if (suc) {
					DailyMissionModel.Instance.ProceedShareGame(5);

					SignalManager.RefreshMissionSignal.Dispatch();

					ShareSDKManager.Instance.CallTalkingDataStatistics();
				}
			});
		}

		IEnumerator CoEnableClose(){
			yield return new WaitForFixedUpdate();

			closeBgButton.interactable = true;
		}

		void PlayGetRewardDiamondAnimAndSound ()
		{
			AudioManager.Instance.PlayBuyDiamondOKSound ();
			
			skeletonAni.state.SetAnimation (0, "ani", false);
			
			// The handler removes itself on the first completion, so it runs once per play.
			skeletonAni.state.Complete += state_Complete;
		}

		void state_Complete (Spine.AnimationState state, int trackIndex, int loopCount)
		{
			skeletonAni.state.Complete -= state_Complete;
		}
	}
}
