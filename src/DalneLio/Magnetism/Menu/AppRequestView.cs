/*
 * A modal window that, half a real-time second after Start, fades its background to the shared
 * mask color. Only after the fade does the close button work; closing clears the background and
 * hands the object to DisplayUtil.CloseWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalneLio.Magnetism.Menu
{
    public class AppRequestView : MonoBehaviour {
        [SerializeField]
        private Text _requestNumText;
        [SerializeField]
        private Button _requestButton;
        [SerializeField]
        private Image BGImage;
        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// Starts true and is cleared only when the fade completes. OnClickClose sets it again, so
        /// repeated clicks close the window once.
        /// </summary>
        private bool locked = true;

        private void Start()
        {
            StartCoroutine(CoChangeBG());
            InitView();
            _closeButton.onClick.AddListener(OnClickClose);
            _requestButton.onClick.AddListener(OnClickAppRequest);
        }

        private void Destroy()
        {
            _closeButton.onClick.RemoveAllListeners();
            _requestButton.onClick.RemoveAllListeners();
        }

        private System.Collections.IEnumerator CoChangeBG()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);
            BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() => { locked = false; });
        }

        private void InitView()
        {
        }

        private void OnClickAppRequest()
        {
        }

        private void OnClickClose()
        {
            if (!this.locked)
            {
                this.locked = true;
                BGImage.color = Color.clear;
                DisplayUtil.CloseWindow(gameObject);
            }
        }
    }
}
