/*
 * Drives the loading screen: it shows the app version, runs a simulated progress bar and waits for
 * SignalManager.DataLoadedSignal before leaving. Two flags must both be true before TryShowLogin
 * moves on: one is set when the bar animation ends, the other by the signal, so whichever finishes
 * last triggers the scene change. If the first-story key exists in ES2 save data, the next scene
 * is Menu, or EndlessBattle when the pending quick action is ENDLESS. Otherwise the player's money
 * is set to the configured starting amount, an install time is saved and the Story scene loads.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using ES2Library;
using System;
using DalneLio.Magnetism;


namespace DalneLio.Magnetism
{
    public class LoadingManager : MonoBehaviour
    {

        public RectTransform BarImage;
        public Text PercentText;
        public Text VersionText;
        public Image loginPanelImg;
        public RectTransform visitorRt;
        public RectTransform facebookRt;
        public float loginButtonTargetSize;

        Tweener loginPanelTweener;
        Tweener visitorTweener;
        Tweener facebookTweener;

        bool animationFinished;
        bool dataLoaded;

        float originLength;
        float originHeight;
        float percent;
        float originPercent;

        [SerializeField]
        GameObject _iconCn;
        [SerializeField]
        GameObject _iconEn;
        [SerializeField]
        GameObject _lawGo;


        public void OnClickLoginVisitor()
        {
            if (animationFinished && dataLoaded)
            {
                EnableLoginBtns(false);
                ToNextScene();
            }
        }

        public void OnClickLoginFacebook()
        {
            LoginFacebook();
        }
        void LoginFacebook()
        {

        }


        void EnableLoginBtns(bool enable)
        {
            visitorRt.GetComponent<Button>().interactable = enable;
            facebookRt.GetComponent<Button>().interactable = enable;
        }

        void Awake()
        {
			VersionText.text = string.Format ("V{0}", Application.version);

            // The bar's full width is stored so that progress can be drawn as a fraction of it;
            // the bar itself then starts at zero width with its height kept.
            originLength = BarImage.sizeDelta.x;
            originHeight = BarImage.sizeDelta.y;

            BarImage.sizeDelta = new Vector2(0, originHeight);

            SignalManager.DataLoadedSignal.AddListener(OnDataLoaded);
        }

        IEnumerator Start()
        {
            HandleLanguage();
            yield return new WaitForEndOfFrame();

            // A three-second tween moves percent from 0 to 1 in the background, and the loop below
            // samples it at random real-time gaps of 0.2 to 0.5 seconds, so the bar advances in
            // uneven steps.
            DOTween.To(() => 0f, (percent) =>
                {
                    this.percent = percent;
                }, 1, 3);
            while(this.percent < 1)
            {
                yield return CoroutineUtil.WaitForRealSeconds(UnityEngine.Random.Range(0.2f, 0.5f));
                BarImage.DOSizeDelta(new Vector2(originLength * this.percent, originHeight), 0.18f);

                // The label counts from the last value shown up to the sampled percent over 0.18
                // seconds, matching the bar tween; with originPercent 0.4 and percent 0.55 it runs
                // from 40% to 55%.
                DOTween.To(() => originPercent, (percent) =>
                    {
                        PercentText.text = string.Format("{0}%", Convert.ToInt32(percent * 100));
                    }, this.percent, 0.18f).OnComplete(() =>
                        {
                            // originPercent changes only when the label tween completes, so the
                            // next label tween starts from the value that was just displayed.
                            originPercent = this.percent;
                        });
            }

            yield return CoroutineUtil.WaitForRealSeconds(0.2f);
            animationFinished = true;
            TryShowLogin();

        }


        void HandleLanguage()
        {
            if (LanguageHandler.IsCurrentChinese())
            {
                _lawGo.SetActive(true);
                _iconCn.SetActive(true);
                _iconEn.SetActive(false);
            }
            else
            {
                _lawGo.SetActive(false);
                _iconCn.SetActive(false);
                _iconEn.SetActive(true);
            }
        }

        void OnDataLoaded()
        {
            dataLoaded = true;

            TryShowLogin();
        }

        void TryShowLogin()
        {
            if (animationFinished && dataLoaded)
            {
                // This calls the visitor login path directly; that path checks both flags again,
                // disables the login buttons and changes scene without any button press.
                OnClickLoginVisitor();
                Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
            }
        }

        void ToNextScene()
        {

            if (ES2.Exists(StoryKey.FIRST_STORY_KEY.ToString()))
            {
                if (QuickActionManager.Instance.QuickAction != QickActionEnum.ENDLESS)
                {
                    GameSceneManager.Instance.ChangeScene(GameScene.Menu);
                }
                else
                {
                    GameSceneManager.Instance.ChangeScene(GameScene.EndlessBattle);
                    // The quick action is marked consumed only on the endless path, after the
                    // scene change has been requested.
                    QuickActionManager.Instance.MarkAsConsumed(true);
                }
            }
            else
            {
                GameTotalManager.Instance.StoryID = 0;
                PlayerModel.Instance.MoneyNum = GameConfigModel.Instance.OriginMoney;
                PlayerModel.Instance.SavePlayerModel();

                ES2.Save(System.DateTime.Now.ToString(), "INSTALL_TIME_KEY");

                GameSceneManager.Instance.ChangeScene(GameScene.Story);
            }
        }

        void OnDestroy()
        {
            SignalManager.DataLoadedSignal.RemoveListener(OnDataLoaded);
            if (loginPanelTweener != null)
            {
                loginPanelTweener.Kill(false);
            }
            if (visitorTweener != null)
            {
                visitorTweener.Kill(false);
            }
            if (facebookTweener != null)
            {
                facebookTweener.Kill(false);
            }
        }
    }
}
