/*
 * Runs the diamond shop window. In Chinese locales, Awake moves the listed unit transforms to the
 * left. Half a real-time second after Start, the background mask fades to the shared mask color,
 * and 0.3 seconds later MakeWindowCanClose arms the close button. In the menu scene, a random box
 * plays a shake animation every 3 seconds until the window is destroyed. In battle, arming the
 * close button also sets the pause time scale, and CloseWindow restores a time scale of 1 through
 * the callback it gives DisplayUtil.CloseWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;
using I2.Loc;
using DalneLio.Magnetism;


namespace DalneLio.Magnetism
{
    public class DiamondShopView : MonoBehaviour
    {

        public Transform[] unitTrS;
        public float unityFixedOffset = 9;

        private Image bgMaskImage;
        private Button closeButton;
        private bool canCloseWindow = false;
        [SerializeField]
        private SkeletonAnimation[] _boxSas;
        void Awake()
        {

            bgMaskImage = GetComponent<Image>(); ;
            closeButton = GetComponent<Button>();
            // The button stays disabled until MakeWindowCanClose runs, and is enabled then only if
            // LoadingWait reports READY.
            closeButton.interactable = false;

            if (LocalizationManager.CurrentLanguageCode == "zh-CN" || LocalizationManager.CurrentLanguageCode == "zh-TW")
            {
                Debug.Log("fixed");
                FixedChineseUnitPos();
            }
        }

        IEnumerator Start()
        {
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);

            bgMaskImage.DOColor(DisplayUtil.MaskBgColor, 0.3f);
            Invoke("MakeWindowCanClose", 0.3f);

            if (GameSceneManager.Instance.CurrentScene == GameScene.Menu)
            {
                InvokeRepeating("IvPlayShakeAnim", 0, 3.0f);
            }
        }

        /// <summary>
        /// angry box animation
        /// </summary>
        void OnDestroy()
        {
            CancelInvoke("IvPlayShakeAnim");
        }

        void MakeWindowCanClose()
        {
            // The listener is attached only here, so clicks before the delay do nothing.
            closeButton.onClick.AddListener(CloseWindow);

            if (LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.READY)
                closeButton.interactable = true;

            if (GameSceneManager.Instance.CurrentScene == GameScene.Battle)
            {
                // The time scale is set before ResetTimescale so that the loading spinner reads
                // the paused value and adjusts its own speed.
                Time.timeScale = Tags.PauseTimeScale;
                DalneLio.Magnetism.LoadingWait.Instance.ResetTimescale();
            }
        }

        public void CloseWindow()
        {
            closeButton.interactable = false;
            bgMaskImage.color = new Color(0, 0, 0, 0);
            DisplayUtil.CloseWindow(transform.parent.gameObject, () => { Time.timeScale = 1f; });
        }

        void FixedChineseUnitPos()
        {
            for (int i = 0; i < unitTrS.Length; i++)
            {
                if (unitTrS[i] == null)
                {
                    continue;
                }
                // With the default offset of 9, a unit at local x 20 moves to x 11.
                unitTrS[i].transform.localPosition += Vector3.left * unityFixedOffset;
            }
        }

        void IvPlayShakeAnim() { 
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
            // 1. The "shake" animation plays once on track 0.
            int ind =UnityEngine.Random.Range(0,_boxSas.Length);
            _boxSas[ind].state.SetAnimation(0, "shake", false);
        }

    }
}
