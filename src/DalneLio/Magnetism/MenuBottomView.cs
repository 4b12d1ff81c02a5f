/*
 * Drives a bottom section strip that slides between its resting position and y = 0, and a marker
 * that glides sideways under the chosen section button. Each section button carries its index as
 * its object name. A valid, unlocked pick is broadcast through TouchMapIndexSignal and also moves
 * the marker. SlideMapSignal moves the marker when the map changes elsewhere.
 */
using UnityEngine;
using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class MenuBottomView : MonoBehaviour {
		public RectTransform SectionTransform;
		DG.Tweening.Tweener popTweener;
		DG.Tweening.Tweener backTweener;
		bool sectionOpen;
		public Transform MarkTransform;
		int markNumber;
		public Transform[] ChildTransforms;
		DG.Tweening.Tweener slipNumTweener;
		private Vector3 originVec = Vector3.zero;
		private Vector3 targetVec = Vector3.zero;
		
		private const float duration = 0.2f;

		void Start()
		{
			markNumber = 0;
			originVec = SectionTransform.localPosition;
			targetVec = new Vector3(originVec.x, 0, originVec.z);
			SignalManager.SlideMapSignal.AddListener (SlideNumMark);
		}

		public void SectionIndexButtonAction(GameObject button)
		{
			// int.Parse throws if the button's name is not an integer.
			int index = int.Parse (button.name);

			if (MapViewController.Instance == null) {
				return;
			}

			if (index >= 0 && MapViewController.CanDrag && !MapViewController.Instance.IsMapLocked (index)) {
				SignalManager.TouchMapIndexSignal.Dispatch (index);

				SlideNumMark (index);
			}
		}

		public void SectionPopButtonAction()
		{
			sectionOpen = !sectionOpen;

			if (sectionOpen)
			{
				if(popTweener == null){
					// The getter keeps the start point captured here, so each later Restart
					// replays from this first position.
					popTweener = MenuUIController.CreateDoTweenMove(SectionTransform.localPosition, SectionTransform, targetVec, MenuUIController.PopListDuration);

				}
				else{
					popTweener.Restart();
				}
			}
			else
			{
				if(backTweener == null){
					backTweener = MenuUIController.CreateDoTweenMove (SectionTransform.localPosition, SectionTransform, originVec, MenuUIController.PopListDuration);
				}
				else{
					// The strip can be closed mid-pop, so the start point is reset to where it is
					// now, so it doesn't jump.
					backTweener.ChangeStartValue(SectionTransform.localPosition);
					backTweener.Restart();
				}
			}
		}

		void SlideNumMark(int num)
		{
			markNumber = num;

			Transform target;
			
			// An index past the last child leaves the marker where it is.
			if (markNumber < this.ChildTransforms.Length) {
				target = ChildTransforms [markNumber];
				slipNumTweener = DG.Tweening.DOTween.To (() => {
					return MarkTransform.localPosition;
				} , (newVec) => {
					MarkTransform.localPosition = newVec;
				} , new Vector3 (target.localPosition.x, MarkTransform.localPosition.y, MarkTransform.localPosition.z), duration);
			}
		}

		void OnDestroy()
		{
			if(slipNumTweener != null && slipNumTweener.IsPlaying())
			{
				slipNumTweener.Kill();
			}
			SignalManager.SlideMapSignal.RemoveListener(SlideNumMark);
		}
	}
}
