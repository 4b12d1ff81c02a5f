/*
 * Fades a guide line's sprite and a Text on it or its children, then destroys them, in one of two
 * modes chosen by OutType. Awake caches both components. Start waits a frame, then either
 * yoyo-fades both toward full alpha LoopTimes times or starts a coroutine that waits DelayTime and
 * fades both out. Each tween's completion destroys its target's GameObject. The stored tweeners
 * are killed when the component is disabled or destroyed.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class GuideLineView : MonoBehaviour
    {
        public enum OUTTYPE
        {
            SHAN_SHUO = 0,
            YAN_SHI = 1,
        }

        public OUTTYPE OutType;
        private Text uiText;
        private SpriteRenderer lineRender;

        public float FadeTime = 1.0f;
        public float DelayTime = 3.0f;
        public int LoopTimes = 3;
        private Tweener lineTweener;
        private Tweener textTweener;

        void Awake()
        {
            uiText = transform.GetComponentInChildren<Text>();
            lineRender = gameObject.GetComponent<SpriteRenderer>();
        }

        IEnumerator Start()
        {
            // Deferring one frame lets OutType, FadeTime or LoopTimes set in the creation frame
            // still take effect.
            yield return null;

            switch (OutType)
            {
                case OUTTYPE.SHAN_SHUO:

                    if (uiText != null)
                    {

                        // With Yoyo loops, an odd LoopTimes such as 3 ends at alpha 1 and an even
                        // count ends at the start alpha; OnComplete runs only after every loop.
                        textTweener = uiText.DOFade(1, FadeTime).SetLoops(LoopTimes, LoopType.Yoyo).OnComplete(() =>
                        {
                            if (uiText != null)
                            {
                                GameObject.Destroy(uiText.gameObject);
                            }
                        });
                    }
                    if (lineRender != null)
                    {

                        lineTweener = lineRender.DOFade(1, FadeTime).SetLoops(LoopTimes, LoopType.Yoyo).OnComplete(() =>
                        {
                            if (lineRender != null)
                            {
                                // The renderer sits on this GameObject, so this destroys the view
                                // itself and runs OnDestroy.
                                GameObject.Destroy(lineRender.gameObject);
                            }
                        });
                    }

                    break;

                case OUTTYPE.YAN_SHI:

                    StartCoroutine(CoDestroy());

                    break;
            }
        }

        IEnumerator CoDestroy(float delay = -1)
        {
            // A -1 sentinel keeps the inspector value; CoDestroy(0.5f) overwrites DelayTime with
            // 0.5.
            DelayTime = (delay == -1) ? DelayTime : delay;

            yield return new WaitForSeconds(DelayTime);

            if (uiText != null)
            {
                textTweener = uiText.DOFade(0, FadeTime).OnComplete(() =>
                {
                    if (uiText != null)
                    {
                        GameObject.Destroy(uiText.gameObject);
                    }
                });
            }
            if (lineRender != null)
            {
                lineTweener = lineRender.DOFade(0, FadeTime).OnComplete(() =>
                {
                    if (lineRender != null)
                    {
                        GameObject.Destroy(lineRender.gameObject);
                    }
                });
            }

        }

        /// <summary>
        /// Kill skips OnComplete by default, so a pending fade cannot destroy a disabled view.
        /// </summary>
        public void OnDisable()
        {
            if (textTweener != null)
            {
                textTweener.Kill();
            }
            if (lineTweener != null)
            {
                lineTweener.Kill();
            }
        }

        void OnDestroy()
        {
            if (textTweener != null)
            {
                textTweener.Kill();
            }
            if (lineTweener != null)
            {
                lineTweener.Kill();
            }
            if (uiText != null)
            {
                GameObject.Destroy(uiText.gameObject);
            }
        }
    }
}
