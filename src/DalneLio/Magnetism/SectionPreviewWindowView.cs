/*
 * Shows a section preview window. InitView loads a preview sprite from Resources and scales the
 * window to full size over 0.2 seconds. Close is ignored for the first 0.7 real seconds after
 * Start; after that it plays the panel sound and closes the window.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// The section preview window view.
    /// </summary>
    public class SectionPreviewWindowView : MonoBehaviour
    {
        private const float PreviewWindowFullScale = 1f;
        private const float PreviewWindowScaleDuration = 0.2f;
        // 资源路径配置
        private const string PreviewSpritePathFormatStr = "PreviewShots/Section_{0}";

        /// <summary>
        /// The BG image.
        /// </summary>
        public Image BGImage;

        // 图片 && 节点
        [SerializeField] private Image _previewImg;
        [SerializeField] private RectTransform _windowRt;

        private Tweener _windowTweener;

        private bool _locked = true;

        public void InitView(int sectionId)
        {
            // The id is zero-padded to three digits. Section 7 loads "PreviewShots/Section_007",
            // and section 1234 loads "PreviewShots/Section_1234".
            var sprite = Resources.Load<Sprite>(string.Format(PreviewSpritePathFormatStr, sectionId.ToString("000")));
            _previewImg.sprite = sprite;

            // Scales from whatever scale the window currently has up to 1.
            _windowTweener = _windowRt.DOScale(PreviewWindowFullScale, PreviewWindowScaleDuration);
        }

        public void OnClickClose()
        {
            if (!_locked)
            {
                AudioManager.Instance.PlayPanelSound(true);
                BGImage.color = Color.clear;
                DisplayUtil.CloseWindow(gameObject);
            }
        }

        void Start()
        {
            StartCoroutine(CoChangeBG());
        }

        void OnDestroy()
        {
            if (_windowTweener != null)
            {
                // Kill(false) stops the scale tween where it is, without jumping to its end, if
                // the window is destroyed mid-animation.
                _windowTweener.Kill(false);
            }
        }

        private IEnumerator CoChangeBG()
        {
            // Unlike the other windows, there is no background color tween here; the lock lifts on
            // time alone.
            yield return CoroutineUtil.WaitForRealSeconds(0.7f);

            _locked = false;
        }
    }
}
