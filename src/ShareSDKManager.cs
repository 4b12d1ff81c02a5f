/*
 * Shares a localized message through the platform held in Tags.Platform, and keeps the share
 * button icon matching that platform. SwitchLanguage runs first on each share: it takes the
 * current language's title and content array from LanguageHandler and picks the content line by
 * the serialized Condition. The icon is refreshed one frame after Start and after each I2
 * localization event, and the event handler is removed in OnDestroy.
 */
using System;
using System.Collections;
using System.IO;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;
using TaltanoUnityKit;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


    public class ShareSDKManager : MonoBehaviour
    {

        public enum SHARE_PLATFORM
        {
            NATIVE,
            FACEBOOK,

            KAKAO
        }

        public enum SHARE_CONDITION
        {
            NORMAL_BATTLE_WIN,
            NORMAL_BATTLE_LOSE,
            ENDLESS_BATTLE_WIN,
            WORLD_MAP
        }
        public SHARE_CONDITION Condition;

        public const string ScreenshotName = "screenshot.png";
        public static ShareSDKManager Instance;
        public Image shareButtonImg;
        public Sprite shareFBImgSprite;

        string _content;

        string[] cur_contentS;
        string cur_shareTitle;
        Sprite _shareNativeImgSprite;
        void Awake()
        {
            Instance = this;
            if (shareButtonImg != null)
            {
                // The sprite assigned in the scene is kept as the native icon, so it can be
                // restored after a switch to the Facebook icon.
                _shareNativeImgSprite = shareButtonImg.sprite;
            }
        }

        void Start()
        {
            ResetShareImgSprite();
            I2.Loc.LocalizationManager.OnLocalizeEvent += ResetShareImgSprite;
        }

        void OnDestroy()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent -= ResetShareImgSprite;
        }

        void ResetShareImgSprite()
        {
            StartCoroutine(CoResetIcon());
        }

        IEnumerator CoResetIcon()
        {
            yield return null;
            // Only NATIVE and FACEBOOK change the icon; for KAKAO the current sprite stays as it
            // is.
            switch (Tags.Platform)
            {
                case ShareSDKManager.SHARE_PLATFORM.NATIVE:
                    if (shareButtonImg != null && _shareNativeImgSprite != null)
                    {
                        shareButtonImg.sprite = _shareNativeImgSprite;
                    }
                    break;
                case ShareSDKManager.SHARE_PLATFORM.FACEBOOK:
                    if (shareButtonImg != null && shareFBImgSprite != null)
                    {
                        shareButtonImg.sprite = shareFBImgSprite;
                    }
                    break;
            }
        }

        public void OnClickOpenShareMenu()
        {

        }

        void OnShareFinish(bool isSuccess)
        {
            CallTalkingDataStatistics();
        }

        public void OnClickShareMission(Action<bool> action)
        {
            SwitchLanguage();
            string message = _content;
            string title = cur_shareTitle;
			string title1 = "Mr.Q_description";
            string url = Tags.appURL;
            string path = string.Empty;

            switch(Tags.Platform)
            {
                case SHARE_PLATFORM.NATIVE:
                    // For native sharing, the bundled texture at Resources path Global/mrqimg is
                    // encoded to PNG and written to persistentDataPath/screenshot.png, and that
                    // file path is handed to NativeShare.
                    path = Application.persistentDataPath + "/" + ScreenshotName;
                    Texture2D t2d = Resources.Load<Texture2D>("Global/mrqimg");
                    byte[] bytes = t2d.EncodeToPNG();

                    try
                    {
                        File.WriteAllBytes(path, bytes);
                    }
                    catch (Exception e)
                    {
                        File.WriteAllBytes("file://" + path, bytes);
                    }
                    NativeShare.Share(title, message, path, url, action);
                    break;
                case SHARE_PLATFORM.FACEBOOK:
                    // The Facebook path shares with an empty file path and forwards the result to
                    // action only when it is true, so a share that reports false never calls back.
                    NativeShare.Share(title, message, path, url, (sender) =>
                        {
                            if (sender) action(sender);
                        });
                    break;
                case SHARE_PLATFORM.KAKAO:
                    // KAKAO goes through KakaoSDKMgr as a link share with the same title and
                    // message, without the url.
                    KakaoSDKMgr.Instance.KakaoShare(KakaoSDKMgr.SHARE_TYPE.LINK, title, message, action);
                    break;
            }
        }

        void SwitchLanguage()
        {
            // Both calls list the candidates in the same order, cn, en, ja, ko, tw, which
            // GetCurrentLanguageOfText picks from.
            cur_contentS = I2.Loc.LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_contentS, LanguageHandler.en_contentS, LanguageHandler.ja_contentS, 
                LanguageHandler.ko_contentS, LanguageHandler.tw_contentS);
            cur_shareTitle = I2.Loc.LocalizationManager.GetCurrentLanguageOfText(LanguageHandler.cn_ShareTitle, LanguageHandler.en_ShareTitle, LanguageHandler.ja_ShareTitle,
                LanguageHandler.ko_ShareTitle, LanguageHandler.tw_ShareTitle);

            switch (Condition)
            {
                case SHARE_CONDITION.NORMAL_BATTLE_WIN:
                    _content = cur_contentS[0];
                    break;
                case SHARE_CONDITION.NORMAL_BATTLE_LOSE:
                    _content = cur_contentS[1];
                    break;
                case SHARE_CONDITION.ENDLESS_BATTLE_WIN:
                    _content = cur_contentS[2]  + EndlessBattleController.Instance.Score + cur_contentS[3];
                    break;
                case SHARE_CONDITION.WORLD_MAP:
                    _content = cur_contentS[4];
                    break;
            }
        }

        public void CallTalkingDataStatistics()
        {
        }
    }
