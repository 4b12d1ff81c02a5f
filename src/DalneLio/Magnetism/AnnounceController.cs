/*
 * Shows a time-limited announcement icon that pulses in a loop. It can open a content poster over
 * a fading background mask, or hand off to a shared OK window. On Start the object destroys itself
 * once today is past the built-in cutoff day; otherwise the looping pulse starts. The canClick
 * flag blocks a new poster call until the mask tween finishes. Every tween is killed on disable
 * and on destroy.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class AnnounceController : MonoBehaviour
    {
        public const string FinalDisplayTime = "2015-11-24";
        public Transform annoIcon;
        public Transform annoContent;
        public Transform maskImg;
        public BoxCollider2D iconCollider;
        private bool isContentIn = false;
        private bool isMaskIn = false;
        private bool canClick = true;
        private Tweener contentTweener;
        private Tweener maskTweener;
        private Sequence scaleSequ;

        private string announceTitleKey = "ttttile";
        private string announceContentKey = "ccccontent";

        /// <summary>
        /// Split once when the field is initialised; md[0], md[1] and md[2] hold the year, month
        /// and day strings parsed by InitAnnounce.
        /// </summary>
        private string[] md = FinalDisplayTime.Split('-');

        void Start()
        {
            InitAnnounce();
        }

        private void InitAnnounce()
        {
            int year = int.Parse(md[0]);
            int month = int.Parse(md[1]);
            int day = int.Parse(md[2]);
            // Compares year, then month, then day, so any later year removes the object whatever
            // the month.
            if (DateTime.Today.Year > year || (DateTime.Today.Year == year && DateTime.Today.Month > month) || (DateTime.Now.Year == year && DateTime.Today.Month == month && DateTime.Today.Day > day))
            {
                Destroy(gameObject);
                return;
            }

            annoIcon.localScale = Vector3.one;
            // Pulse pattern is two 1.1x bumps of 0.25s out and 0.25s back, then a 0.5s hold at
            // scale 1, giving a 1.5s cycle; SetLoops(-1) repeats it until killed.
            scaleSequ = DOTween.Sequence();
            scaleSequ.Append(annoIcon.transform.DOScale(1.1f, 0.25f));
            scaleSequ.Append(annoIcon.transform.DOScale(1f, 0.25f));
            scaleSequ.Append(annoIcon.transform.DOScale(1.1f, 0.25f));
            scaleSequ.Append(annoIcon.transform.DOScale(1f, 0.25f));
            scaleSequ.Append(annoIcon.transform.DOScale(1f, 0.5f));
            scaleSequ.SetLoops(-1);
        }

        /// <summary>
        /// With toScale 1 the icon collider is disabled and the mask is enlarged to 7x before
        /// fading in. With 0 the mask fades out and, on completion, collapses to zero scale and
        /// re-enables the collider.
        /// </summary>
        public void OpenAnnouncePoster(int toScale)
        {
            // canClick stays false until the 0.5s mask fade completes, so calls made during the
            // tween are ignored.
            if (!canClick) return;
            canClick = false;
            if (toScale == 1)
            {
                iconCollider.enabled = false;
            }
            contentTweener = annoContent.DOScale(toScale, 0.5f).SetAutoKill().OnComplete(() =>
            {
                // The flag toggles rather than being assigned, so it tracks open or closed only if
                // calls alternate direction.
                isContentIn = isContentIn ? false : true;
            });

            if (toScale == 1)
            {
                maskImg.localScale = Vector3.one * 7;
            }
            // Closing fades to fully transparent; opening fades to the alpha of the shared mask
            // colour.
            var maskAlpha = toScale == 0 ? 0 : DisplayUtil.MaskBgColor.a;
            maskTweener = maskImg.GetComponent<SpriteRenderer>().DOFade(maskAlpha, 0.5f).SetAutoKill().OnComplete(() =>
                {
                    isMaskIn = isMaskIn ? false : true;
                    canClick = true;
                    if (toScale == 0)
                    {
                        maskImg.localScale = Vector3.zero;
                        iconCollider.enabled = true;
                    }
                });
        }

        public void OpenAnnounceOkWindow()
        {
            GameTotalManager.Instance.AutoPlayAnnounce = false;
            iconCollider.enabled = false;
            // The icon collider stays off while the OK window is open, and the window's callback
            // turns it back on.
            DisplayUtil.ShowOKWindow(announceContentKey, () =>
            {
                iconCollider.enabled = true;
            }, announceTitleKey);
        }

        void OnDisable()
        {
            if (scaleSequ != null)
            {
                scaleSequ.Kill();
            }
            if (maskTweener != null)
            {
                maskTweener.Kill();
            }

            if (contentTweener != null)
            {
                contentTweener.Kill();
            }
        }

        void OnDestroy()
        {
            if (scaleSequ != null)
            {
                scaleSequ.Kill();
            }
            if (maskTweener != null)
            {
                maskTweener.Kill();
            }

            if (contentTweener != null)
            {
                contentTweener.Kill();
            }
        }
    }
}
