/*
 * Screenshots the frame and shows it on a raw image. It tweens the image's local Z to -350 with an
 * OutQuad ease, then hides it and resets it to the origin. The tween is built once and restarted
 * on later calls. The caller's callback runs right after the motion starts, inside the screenshot
 * callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
	public class CaptureMaskView : MonoBehaviour
	{
		private static readonly float motionTime = GameSceneManager.Instance.FadeInTime;

		public RawImage captureImage;


		public static CaptureMaskView Instance;

        private Tweener tweener;

		private void Awake()
		{
			Instance = this;
		}
		
		public void ShowCaptureMotion(System.Action createdCallback)
		{
			DisplayUtil.GetScreenShot(texture =>
			{
				captureImage.texture = texture;
				captureImage.gameObject.SetActive(true);

                if (tweener == null)
                {
                    tweener = captureImage.transform.DOLocalMoveZ(-350.0f, motionTime).SetEase(Ease.OutQuad)
                            .OnComplete(() =>
                                    {
                                        captureImage.gameObject.SetActive(false);
                                        captureImage.transform.localPosition = Vector3.zero;
                                    }).SetAutoKill(false);
                }
                else
                {
                    tweener.Restart(true);
                }

				if (createdCallback != null)
				{
					createdCallback();
				}
			});
		}

		private void OnDestroy()
		{
			Instance = null;
			if (tweener != null)
			{
				// Because auto-kill is off, the tween survives completion and has to be killed
				// explicitly here.
				tweener.Kill();
			}
		}
	}
}
