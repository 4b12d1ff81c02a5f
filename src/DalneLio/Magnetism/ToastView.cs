/*
 * Shows a text message on screen in two styles: a toast that fades in, holds and fades out, then
 * hides itself, and a pulse that loops until hidden. Each style builds its DOTween animation on
 * first use, keeps it alive and restarts it on later calls. Awake stores the view in Instance, so
 * callers reach the most recently awakened one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    public class ToastView : MonoBehaviour
    {
        public static ToastView Instance = null;
        public Text MessageTxt;

        private Sequence seq;
        private Tweener twe;
        public float ToastTime = 3.0f;

        void Awake()
        {
            Instance = this;
        }

        public void ShowToast(string msg)
        {
            MessageTxt.gameObject.SetActive(true);
            MessageTxt.text = msg;
            if (seq != null)
            {
                seq.Restart(true);
                return;
            }
            // Alpha starts at zero so the first fade-in runs from invisible. ToastTime is read
            // only while the sequence is built, so changing it after the first toast does not
            // affect the reused sequence.
            ClearTextAlpha();
            seq = DOTween.Sequence();
            //显示
            seq.Append(MessageTxt.DOFade(1.0f, 0.2f));
            //停留
            seq.AppendInterval(ToastTime);
            //隐藏
            seq.Append(MessageTxt.DOFade(0, 0.2f));
            seq.OnComplete(() =>
            {
                MessageTxt.gameObject.SetActive(false);
            });
            seq.SetLoops(1);
            seq.SetAutoKill(false);
        }

        public void ShowMsg(string msg)
        {
            MessageTxt.gameObject.SetActive(true);
            MessageTxt.text = msg;
            if (twe != null)
            {
                twe.Restart(true);
                return;
            }
            ClearTextAlpha();
            twe = MessageTxt.DOFade(1.0f, 1.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }

        public void HideMsg()
        {
            MessageTxt.gameObject.SetActive(false);
        }

        private void ClearTextAlpha()
        {
            Color c = MessageTxt.color;
            MessageTxt.color = new Color(c.r, c.g, c.b, 0.0f);
        }

        void OnDestroy()
        {
            if (seq != null)
            {
                seq.Kill(false);
            }
            if (twe != null)
            {
                twe.Kill(false);
            }
        }
    }
}
