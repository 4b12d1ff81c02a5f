/*
 * Chooses a rewarded-video source and plays it with caller-supplied outcome callbacks. Awake
 * publishes the component as the static Instance. OnEnable and OnDisable add and remove an
 * AdColony availability listener that keeps a readiness flag current, and Start asks AdColony to
 * fetch ads. IsThereAnyAdsReady prefers Unity Ads when they are ready and DebugManager allows
 * them, otherwise AdColony. It stores the chosen player in a delegate that ShowAds then invokes.
 * When neither source is ready, ShowAds does nothing and none of the callbacks run.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

namespace DalneLio.Magnetism
{
	public class AdsTotalMgr : MonoBehaviour
	{
		public static AdsTotalMgr Instance = null;

		/// <summary>
		/// Assigned only inside IsThereAnyAdsReady. ShowAds calls it first, so the delegate always
		/// matches the readiness checked in the same call. When nothing is ready it keeps its
		/// previous value.
		/// </summary>
		private Action<Action, Action, Action, Action> playAds;
		/// <summary>
		/// Stays false until the first availability callback arrives through OnAvailabilityChange.
		/// </summary>
		private bool isAdColonyReady = false;

		/// <summary>
		/// Sections lost since the game started; BattleController offers a video ad at every SectionPlayVideoAdsGapNum-th.
		/// </summary>
		public int SectionLoseNum;

		private void Awake()
		{
			Instance = this;
		}

		public void OnEnable()
		{
			ADCAdManager.AddOnAdAvailabilityChangeMethod (OnAvailabilityChange);
		}

		void Start ()
		{
			ADCAdManager.InitGetAds ();
		}

		public void OnDisable()
		{
			ADCAdManager.RemoveOnAdAvailabilityChangeMethod (OnAvailabilityChange);
		}

		/// <summary>
		/// 判断是否有可用视频 （优先级 unity > adColony）
		/// </summary>
		public bool IsThereAnyAdsReady()
		{
			var isThereAdsReady = false;

			if(Advertisement.IsReady() && DebugManager.Instance.ShowUnityAds) 
			{
				playAds = ShowUnityAds;
				isThereAdsReady = true;
			}
			else if(isAdColonyReady) 
			{
				playAds = ShowAdColonyAds;
				isThereAdsReady = true;
			}

			return isThereAdsReady;
		}

		/// <summary>
		/// 播放视频
		/// </summary>
		public void ShowAds (Action finish = null, Action fail = null, Action skip = null, Action common = null) 
		{
			if (IsThereAnyAdsReady()) 
			{
				playAds(finish, fail, skip, common);
			}
		}

		/// <summary>
		/// 使用unity视频播放奖励广告
		/// </summary>
		private void ShowUnityAds (Action finish = null, Action fail = null, Action skip = null, Action common = null)
		{
			if(Advertisement.IsReady()) 
			{
				ShowOptions options = new ShowOptions ();

				// Finished runs finish, Skipped runs skip, and Failed or any other result runs
				// fail. The common callback then runs after whichever branch was taken, each call
				// made only when its delegate is non-null.
				options.resultCallback = result => {
					switch (result) 
					{
					case ShowResult.Finished: 
						if (finish != null) 
						{
							finish();
						}
						break;
					case ShowResult.Skipped: 
						if (skip != null) 
						{
							skip();
						}
						break;
					case ShowResult.Failed: 
						if (fail != null) 
						{
							fail();
						}
						break;
					default: 
						if (fail != null) 
						{
							fail();
						}
						break;
					}

					if (common != null) 
					{
						common();
					}
				};

				Advertisement.Show (null, options);
			}
		}

		/// <summary>
		/// 使用adcolony播放奖励广告
		/// </summary>
		private void ShowAdColonyAds (Action finish = null, Action fail = null, Action skip = null, Action common = null) 
		{
			// The skip callback is not passed on, so on the AdColony path only finish, fail and
			// common can run.
			ADCAdManager.ShowV4VCAd (finish, fail, common);
		}

		public void OnAvailabilityChange ( bool availability, string zone)
		{
			// The zone argument is ignored, so a report for any zone overwrites the single
			// readiness flag.
			isAdColonyReady = availability;
		}
	}
}
