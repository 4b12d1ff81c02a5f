/*
 * Shows and hides a loading overlay, reached through the static Instance. ShowLoading moves the
 * black mask onto the spinner's sorting layer, marks the state LOADING and turns on the touch
 * mask. It also disables the buttons under an optional root and shows a random localized tip in a
 * font chosen for the language. CompleteLoading undoes each of these steps, but only while
 * LOADING. Awake records the mask's original layer and sizes the spinner from the screen width.
 * ResetTimescale matches the spinner's own speed to the global time scale, and other windows call
 * it after changing Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace DalneLio.Magnetism
{
    public class LoadingWait : MonoBehaviour
    {
        #region State
        /// <summary>
        /// READY is set in Awake and by CompleteLoading; LOADING lasts from ShowLoading until
        /// CompleteLoading. Other windows read this state to decide whether to enable their
        /// buttons.
        /// </summary>
        internal enum LOADING_STATE
        {
            LOADING,
            READY,
        }
        #endregion
        public SkeletonAnimation loadingWaitAnin;
        public Canvas blackMask;
        public GameObject loadingWait;
        public Image loadingWaitBG;
        public Text tipsText;


        public Font Arail;
        public Font Fangzhengshuti;
        public Font FangzhengshutiFan;
        public Font KoreaFont;
        string tipsStr;

        internal LOADING_STATE loadingState;

        /// <summary>
        /// Holds whichever LoadingWait ran Awake last; nothing here clears it.
        /// </summary>
        public static LoadingWait Instance = null;
        /// <summary>
        /// The black mask's sorting layer at Awake, restored by CompleteLoading after ShowLoading
        /// has moved the mask.
        /// </summary>
        private int blackMaskOriginLayer;


        private SkeletonAnimation sa;
        private Renderer render;

        private void Awake()
        {
            Instance = this;

            this.loadingState = LOADING_STATE.READY;
            this.blackMaskOriginLayer = blackMask.sortingLayerID;  
            render = loadingWait.GetComponent<Renderer>();
            loadingWaitBG.color = DisplayUtil.MaskBgColor;
            SizeTransform();
        }

        /// <summary>
        /// The current language's tips, rebuilt by SetLanguage on every ShowLoading.
        /// </summary>
        string[] tipS;

        private void SetLanguage()
        {

            // Each argument is one language's tips joined by '|'. The chosen text is split below
            // into the array that a random tip is drawn from.
            tipsStr = LocalizationManager.GetCurrentLanguageOfText
                ("完成右上角的每日任务可得钻石|完成右上角的每日任务可得钻石|完成右上角的每日任务可得钻石",
                 "Finish the daily missions to get diamonds on the right-top corner|Watching ads can supply energy free|Click the robot button Under setting menu to oper or close the 3D touch",
                 "完成右上あたりの毎日任務を獲得できるダイヤモンドですよね|観覧広告で無料のエネルギーを補給しなければならない|セットメニューのロボットのアイコンをクリックすると、または閉鎖に誘導する3D touch",
                 "완성 주십시오 의 일일 임무 를 받 을 수 있다. 다이아몬드 이여|관람 광고 를 공짜 로 에너지 를 보충 한 다|Click the robot button Under setting menu to open or close the 3D touch",
                 "完成右上角的每日任務可得鑽石|看廣告可充能量|点击设置菜单的机器人图标开启或关闭压力感应"
                 );
            tipS = tipsStr.Split('|');
            // Each Chinese variant and Korean get their own font. English, Japanese and any
            // unlisted code fall back to Arail.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "zh-CN":
                    tipsText.font = this.Fangzhengshuti;
                    break;
                case "ko":
                     tipsText.font = this.KoreaFont;
                    break;
                case "zh-TW":
                    tipsText.font = this.FangzhengshutiFan;
                    break;
                case "en":
                case "ja":
                default:
                    tipsText.font = this.Arail;
                    break;
            }
    
        }


        public void ShowLoading(Transform trRoot = null)
        {

            ResetTimescale();

            // The mask shares the spinner's sorting layer only while loading; CompleteLoading puts
            // back the layer saved in Awake.
            blackMask.sortingLayerID = render.sortingLayerID;
            this.loadingState = LOADING_STATE.LOADING;
            TouchMask.Instance.SwitchTouchMask(true, true);

            // A null root leaves the buttons alone. CompleteLoading, given the same root, turns
            // every button under it back on.
            if (trRoot != null)
            {
                var btns = trRoot.GetComponentsInChildren<Button>();
                for (int i = 0; i < btns.Length; i++)
                {
                    btns[i].interactable = false;
                }
            }
            this.SetLanguage ();
            // Integer Random.Range excludes the max, so with three tips the index is 0, 1 or 2.
            this.tipsText.text = tipS [UnityEngine.Random.Range(0,tipS.Length)];

            loadingWait.SetActive(true);

            loadingWaitBG.gameObject.SetActive(true);
        }

        public void  ResetTimescale() {
            // When the game runs at the pause time scale, the spinner's own speed is raised
            // 100000-fold; otherwise it plays at normal speed.
            if (Time.timeScale == Tags.PauseTimeScale)
            {
                this.loadingWaitAnin.timeScale = 100000f;
            }
            else {
                this.loadingWaitAnin.timeScale = 1f;
            }
        }

        public void CompleteLoading(Transform trRoot = null)
        {
            // Returns early unless loading, so a repeated call, or a call without ShowLoading,
            // leaves the touch mask, buttons and layer untouched.
            if (this.loadingState == LOADING_STATE.READY)
                return;

            TouchMask.Instance.SwitchTouchMask(false, false);

            if (trRoot != null)
            {
                var btns = trRoot.GetComponentsInChildren<Button>();
                for (int i = 0; i < btns.Length; i++)
                {
                    btns[i].interactable = true;
                }
            }

            loadingWait.SetActive(false);

            loadingWaitBG.gameObject.SetActive(false);
            this.loadingState = LOADING_STATE.READY;
    
            blackMask.sortingLayerID = blackMaskOriginLayer;
        }

        private void SizeTransform()
        {

            // The scale steps up by width band. For example, a screen 1334 pixels wide falls in
            // the up-to-1536 band and gets 150, and anything wider than 2500 gets 550.
            if (Screen.width <= 1136)
            {
                loadingWait.transform.localScale = Vector3.one * 110f;
            }
            else if (Screen.width <= 1536)
            {
                loadingWait.transform.localScale = Vector3.one * 150f;
            }
            else if (Screen.width <= 2048)
            {
                loadingWait.transform.localScale = Vector3.one * 220f;
            }
            else if (Screen.width <= 2500)
            {
                loadingWait.transform.localScale = Vector3.one * 350f;
            }
            else if (Screen.width > 2500)
            {
                loadingWait.transform.localScale = Vector3.one * 550f;
            }
            else
            {
                loadingWait.transform.localScale = Vector3.one * 850f;
            }
        }
    }
}
