/*
 * Provides a full-screen fade mask for scene changes. FadeOut screenshots the frame, shows the
 * screenshot, and tweens a canvas group's alpha from 0 to 1. FadeIn tweens the alpha back to 0 and
 * hides the group. State records the phase, and each new fade first completes any fade still
 * running. Both tweeners are built once with auto-kill off and are restarted on later calls.
 * Instance points at the live mask from Awake until OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism.Battle;

namespace DalneLio.Magnetism
{
	public class BlackMaskView : MonoBehaviour
	{
		/// <summary>
		/// Read from GameSceneManager.Instance when this class is first initialized, so that
		/// instance must already exist by then.
		/// </summary>
		private static readonly float fadeOutTime = GameSceneManager.Instance.FadeOutTime;

		private static readonly float fadeInTime = GameSceneManager.Instance.FadeInTime;

		public CanvasGroup ImageGroup;

		public RawImage CaptureImage;


		public static BlackMaskView Instance;

		public FadeState State = FadeState.Normal;

        private Tweener fadeOutTweener;

        private Tweener fadeInTweener;
		
		public enum FadeState
		{
			Normal,
			FadeOut,
			Black,
			FadeIn
		}
		
		private void Awake()
		{
			Instance = this;
		}
		
		public void FadeOut()
		{
			StopOtherTweener();
			State = FadeState.FadeOut;
			
			DisplayUtil.GetScreenShot(texture =>
			{
				CaptureImage.texture = texture;
				
				CaptureImage.gameObject.SetActive(true);
                ImageGroup.alpha = 0;
                ImageGroup.gameObject.SetActive(true);
				
				// Dispatched once the screenshot is showing under a fully transparent group, and
				// before the alpha tween begins.
				SignalManager.CaptureFinishSignal.Dispatch();

                if (fadeOutTweener == null)
                {
                    fadeOutTweener = DOTween.To(() => 0, alpha => ImageGroup.alpha = alpha, 1, fadeOutTime).OnComplete(
                            () =>
                            {
                                // Once the group is opaque the screenshot is no longer needed, so
                                // it is hidden and the state becomes Black.
                                CaptureImage.gameObject.SetActive(false);
                                State = FadeState.Black;
                            }).SetAutoKill(false);
                }
                else
                {
                    fadeOutTweener.Restart(true);
                }
			});

		}
		
		public void FadeIn()
		{
			StopOtherTweener();
			State = FadeState.FadeIn;
			
            if (fadeInTweener == null)
            {
                fadeInTweener = DOTween.To(() => 1, alpha => ImageGroup.alpha = alpha, 0, fadeInTime).OnComplete(
                        () =>
                        {
                            ImageGroup.gameObject.SetActive(false);
                            State = FadeState.Normal;

                            // Returning to the menu re-sends the current map through
                            // EnterMapSignal, the signal MapUITextSize listens to.
                            if (GameSceneManager.Instance.CurrentScene == GameScene.Menu)
                            {
                                SignalManager.EnterMapSignal.Dispatch(BattleManager.Instance.CurrentMap);
                            }
                        }).SetAutoKill(false);
            }
            else
            {
                fadeInTweener.Restart(true);
            }

		}

        /// <summary>
        /// Uses Complete rather than Kill, so the running tween's OnComplete still fires and sets
        /// Black or Normal. The caller then writes the new state.
        /// </summary>
        private void StopOtherTweener()
        {
            switch (State)
            {
                case BlackMaskView.FadeState.FadeOut:
                    if (fadeOutTweener != null)
                    {
                        fadeOutTweener.Complete();
                    }
                    break;
                case BlackMaskView.FadeState.FadeIn:
                    fadeInTweener.Complete();
                    break;
                default:
                    break;
            }
        }

		private void OnDestroy()
		{
			Instance = null;
		}
	}
}
