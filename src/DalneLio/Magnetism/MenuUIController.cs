/*
 * Owns the menu's mission badges, a random lightning animation on the star and diamond icons, and
 * the shared slide helper the menu views use for their pop-up lists. The badges are refreshed on
 * enable and whenever RefreshMissionSignal fires. Their pulse tweens are killed and cleared on
 * disable, so the next enable builds new ones.
 */
using UnityEngine;
using DalneLio.Magnetism.Menu;
using DG.Tweening;
using Spine.Unity;

namespace DalneLio.Magnetism
{
	public class MenuUIController : MonoBehaviour
	{
		public GameObject noticeImage;

		public GameObject exclamatoryImage;

		public SkeletonAnimation[] starDiamondLightning;

		private int minInterval = 3;

		private int maxInterval = 7;

		private int ranInterval;

		DG.Tweening.Tweener noticeTween;
		DG.Tweening.Tweener exclamatoryTween;

		public const float PopListDuration = 0.25f;

		/// <summary>
		/// The getter returns the captured originVec, so the tween restarts from that point unless
		/// the caller changes the start value. Auto-kill is off so the tweener outlives its first
		/// play and can be restarted.
		/// </summary>
		public static DG.Tweening.Tweener CreateDoTweenMove(Vector3 originVec, RectTransform trans, Vector3 toVec, float duration)
		{

			DG.Tweening.Tweener tweener = (DOTween.To (() => {
				return originVec;
			}, (newVec) => {
				trans.localPosition = newVec;
			}, toVec, duration))
					.SetAutoKill (false);

			return tweener;
		}

		void OnEnable ()
		{
			SignalManager.RefreshMissionSignal.AddListener (RefreshMissionNotice);
			RefreshMissionNotice ();
		}

		void Start ()
		{
			// Random.Range with ints excludes the upper bound, so the waits run from 3 to 6
			// seconds.
			ranInterval = Random.Range (minInterval, maxInterval);
			Invoke ("RandomPlaySpinAni", ranInterval);
		}

		void OnDisable ()
		{
			SignalManager.RefreshMissionSignal.RemoveListener (RefreshMissionNotice);

			if (noticeTween != null) {
				noticeTween.Kill ();
				noticeTween = null;
			}

			if (exclamatoryTween != null) {
				exclamatoryTween.Kill ();
				exclamatoryTween = null;
			}
		}

		public void RefreshMissionNotice ()
		{
			HandleExplosion ();
			HandleExclamatoryMark ();

		}

		void HandleExplosion ()
		{
			if (DailyMissionModel.Instance.HasMissionFinished ()) {
			
				noticeImage.SetActive (true);
			
				if (noticeTween == null) {
					// Loops a yoyo scale up to 1.2 and back without end; a later refresh restarts
					// the same tween rather than adding another.
					noticeTween = noticeImage.transform.DOScale (1.2f, 0.5f).SetEase (Ease.InOutSine).SetLoops (-1, LoopType.Yoyo);
				} else {
					noticeTween.Restart ();
				}
			} else {
				noticeImage.SetActive (false);
			}
		}

		void HandleExclamatoryMark ()
		{
			if (!DailyMissionModel.Instance.AreAllMissionRewarded ()) {
				exclamatoryImage.SetActive (true);
				
				if (exclamatoryTween == null) {
					exclamatoryTween = exclamatoryImage.transform.DOScale (1.4f, 0.5f).SetEase (Ease.InOutSine).SetLoops (-1, LoopType.Yoyo);
				} else {
					exclamatoryTween.Restart ();
				}
			} else {
				exclamatoryImage.SetActive (false);
			}
		}

		private void RandomPlaySpinAni ()
		{
			int aniIndex = Random.Range (0, starDiamondLightning.Length);
			ranInterval = Random.Range (minInterval, maxInterval);
			starDiamondLightning [aniIndex].state.SetAnimation (0, "ani", false);
			// Rescheduling itself keeps the random animation going for the object's lifetime.
			Invoke ("RandomPlaySpinAni", ranInterval);
		}
	}
}
