/*
 * Posts a game link or a screenshot to the user's story through a web view login followed by a
 * token exchange. KakaoShare fills the panel and records the share type and the result callback;
 * the panel is shown and hidden by switching its localScale between one and zero.
 * OnClickShareButton sends the chosen share, but if no login has happened yet, CanIShare opens the
 * authorize page instead. The web view callback catches the redirect carrying the code, and
 * StartLoginProcess exchanges it for a token, stores the Authorization header and calls
 * OnClickShareButton again. Every share ends in CompleteShare, and a 30 second timer closes the
 * panel if the loading indicator is still up.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DalneLio.Magnetism
{
    /// <summary>
    /// Unity adds a WebViewObject if one is missing, so the GetComponent call in Awake always finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(WebViewObject))]
    public class KakaoSDKMgr : MonoBehaviour
    {
        #region FIELD

        public const string apiKey = "YOUR_KAKAO_APP_KEY";
        /// <summary>
        /// Sent as redirect_uri in both the authorize URL and the token request; the web view
        /// callback recognises the redirect by this prefix followed by "/?code=".
        /// </summary>
        public static string callbackUrl { get { return Server("MAGNETISM_KAKAO_REDIRECT_URL", "http://127.0.0.1/oauth"); } }
        //用于该应用通讯的URL
        public static string authorize_url { get { return Server("MAGNETISM_KAKAO_AUTH_URL", "https://kauth.kakao.com") + "/oauth/authorize?"; } }
        /// <summary>
        /// Any web view message containing this text aborts the login and closes the panel.
        /// </summary>
        public const string authorizeErrorString = "error";
        public static string token_url { get { return Server("MAGNETISM_KAKAO_AUTH_URL", "https://kauth.kakao.com") + "/oauth/token?"; } }
        public static string logout_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/user/logout"; } }
        public static string unLink_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/user/unlink"; } }
        public static string userInfo_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/user/me?"; } }
        public static string isStoryUser_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/api/story/isstoryuser"; } }
        public static string shareNote_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/api/story/post/note"; } }
        public static string shareLink_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/api/story/post/link"; } }
        public static string uploadImg_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/api/story/upload/multi"; } }
        public static string sharePhoto_url { get { return Server("MAGNETISM_KAKAO_API_URL", "https://kapi.kakao.com") + "/v1/api/story/post/photo"; } }
        public const string ourShareContentImg_url = "https://dn-l1-story.kakaocdn.net/dn/blWhy3/hyiXZ15Xz3/qVxg3DtVFdMWlVtq7dNLUk/img_l.jpg?width=1024&height=500";
        /// <summary>
        /// Filled from Tags.appURL in Start; used as both url and requested_url of the shared link.
        /// </summary>
        public static string ourShareContentWeb_url;
        private const string OriginSpritePath = "Global/mrqimg";
        /// <summary>
        /// Seconds CoCheckRequestOutTime waits before giving up on a share.
        /// </summary>
        private const float shareOutTime = 30f;

        public static KakaoSDKMgr Instance;

        // The Kakao addresses can be pointed elsewhere (a local stand-in server) by the MAGNETISM_KAKAO_*_URL settings.
        private static string Server(string setting, string address)
        {
            return Environment.GetEnvironmentVariable(setting) ?? address;
        }
        #endregion

        public enum SHARE_TYPE
        {
            LINK = 0,
            SCREENSHOT = 1,
        }

        #region UI Manage
        public RectTransform contentPanel;
        public Button closeBtn;
        public Button shareBtn;
        public InputField titleInput;
        public InputField descriptionInput;
        public Image reviewImg;
        public WebViewObject webview;
        #endregion

        #region Share Data
        private bool isLoaded = false;
        public bool IsLogined { get; set; }
        /// <summary>
        /// Set when the story-user check passed, for the share it calls again.
        /// </summary>
        private bool isStoryUserChecked = false;
        private System.Action actionAfterSuccessLogin = null;
        private SHARE_TYPE shareType;
        /// <summary>
        /// The caller's callback from KakaoShare; it receives true when the post returned a
        /// non-empty reply and false otherwise.
        /// </summary>
        private Action<bool> shareResult;
        private string access_token = string.Empty;
        /// <summary>
        /// Screen capture from CoSetScreenShotView; ShareScreenShot uploads it and
        /// OnClickCloseButton destroys it.
        /// </summary>
        private Texture2D texture;
        /// <summary>
        /// Replaced after the token exchange by a header whose Authorization value is token_type
        /// and access_token joined by a space, for example "bearer abc"; every story API call sends
        /// it.
        /// </summary>
        private Dictionary<string, string> tokenAuthorizeHeader = new Dictionary<string, string>();
        private Sprite originSprite;
        /// <summary>
        /// Filled on first use from contentPanel's children, so controls added later are not
        /// included.
        /// </summary>
        private Selectable[] arrayOfInputAndButton;

        private string token_type = null;
        private string id = null;
        private string nickname = null;
        private string profile_image = null;

        /// <summary>
        /// Opens the panel for a new share. For LINK, the bundled sprite is reloaded if a close
        /// cleared it, and the panel is shown at once. For SCREENSHOT, the capture is taken before
        /// the scale is set to one. The controls are enabled in both cases.
        /// </summary>
        public void KakaoShare(SHARE_TYPE tp, string title, string descr, Action<bool> result)
        {
            shareType = tp;
            titleInput.text = title;
            descriptionInput.text = descr;
            shareResult = result;
            switch (tp)
            {
                case SHARE_TYPE.LINK:
                    if (originSprite == null)
                    {
                        originSprite = Resources.Load<Sprite>(OriginSpritePath);
                    }

                    if (reviewImg.sprite != originSprite)
                    {
                        reviewImg.sprite = originSprite;
                    }

                    transform.localScale = Vector3.one;
                    break;
                case SHARE_TYPE.SCREENSHOT:
                    StartCoroutine(CoSetScreenShotView());
                    break;
            }

            EnableButtonAndInput(true);
        }

        private IEnumerator CoSetScreenShotView()
        {

            // ReadPixels must run after rendering has finished, so the capture waits for the end
            // of the frame; a 1920 by 1080 screen gives a 1920 by 1080 RGB24 texture.
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;
            //get pic from screenshot
            texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            //important to use texture.Apply(), or the texture will can't be updated
            texture.Apply();
            //change texture details to sprite
            Rect r = new Rect(0f, 0f, texture.width, texture.height);
            // A pivot of (0, 0) puts the sprite's origin at its bottom-left corner.
            reviewImg.sprite = Sprite.Create(texture, r, new Vector2(0f, 0f));
            transform.localScale = Vector3.one;
        }

        public void OnClickShareButton()
        {
            //We share image or url
            switch (shareType)
            {
                case SHARE_TYPE.LINK:
                    ShareUrl();
                    break;
                case SHARE_TYPE.SCREENSHOT:
                    ShareScreenShot();
                    break;
            }

            // Before login or the story-user check, either share method returns early, and
            // StartLoginProcess or the check calls this method again; only the call whose request
            // went out, with the loading indicator up, starts the timeout.
            if (LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.LOADING)
            {
                StartCoroutine(CoCheckRequestOutTime());
            }
        }

        /// <summary>
        /// After shareOutTime, acts only if the loading indicator is still showing: it reports the
        /// failure to the caller, closes the panel and shows the connection error window, whose
        /// confirmation clears the indicator.
        /// </summary>
        private IEnumerator CoCheckRequestOutTime()
        {
            yield return new WaitForSeconds(shareOutTime);
            if (LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.LOADING)
            {
                if (shareResult != null)
                {
                    shareResult(false);
                }
                OnClickCloseButton();
                DisplayUtil.ShowOKWindow("Shop/Error_ConnectFailed", () =>
                {
                    LoadingWait.Instance.CompleteLoading();
                });
            }
        }

        /// <summary>
        /// Resets the panel to its hidden state: web view off, scale zero, captured texture and its
        /// sprite destroyed and sprite references dropped, so the next link share reloads its sprite.
        /// StopAllCoroutines also ends the HTTP, capture and timeout coroutines started on this
        /// component.
        /// </summary>
        public void OnClickCloseButton()
        {
            webview.SetVisibility(false);
            this.transform.localScale = Vector3.zero;
            if (texture != null)
            {
                if (reviewImg.sprite != originSprite)
                {
                    Destroy(reviewImg.sprite);
                }
                Destroy(texture);
                texture = null;
            }
            if (originSprite != null)
            {
                reviewImg.sprite = null;
                originSprite = null;
            }
            StopAllCoroutines();

            if(LoadingWait.Instance.loadingState == LoadingWait.LOADING_STATE.LOADING)
            {
                LoadingWait.Instance.CompleteLoading();
            }
        }

        #endregion

        #region MONOBEHAVIOR METHODS
        void Awake()
        {
            Instance = this;
            webview = gameObject.GetComponent<WebViewObject>();
            originSprite = reviewImg.sprite;
            IsLogined = false;
        }

        // Use this for initialization
        void Start()
        {
            ourShareContentWeb_url = Tags.appURL;
            // Login messages arrive either as the redirect URL itself or with "url:" in front of
            // it; in both forms, whatever follows the prefix is the authorization code, so the
            // prefix followed by "abc" yields "abc". Once IsLogined is true, later redirects are
            // ignored and the code is not exchanged twice.
            webview.Init((string msg) =>
            {
                if (msg.Contains(authorizeErrorString))
                {
                    isLoaded = false;
                    OnClickCloseButton();
                    ToastView.Instance.ShowToast("작업이 실패");
                    return;
                }
                string targetUrl = callbackUrl + "/?code=";
                string infoUrl = string.Format("url:{0}", targetUrl);
                if (msg.StartsWith(targetUrl))
                {
                    if (IsLogined)
                    {
                        return;
                    }
                    isLoaded = false;
                    string authorization_code = msg.Replace(targetUrl, string.Empty);
                    StartLoginProcess(authorization_code);
                }
                else if (msg.StartsWith(infoUrl))
                {
                    if (IsLogined)
                    {
                        return;
                    }
                    isLoaded = false;
                    string authorization_code = msg.Replace(infoUrl, string.Empty);
                    StartLoginProcess(authorization_code);
                }
            }, false);

            webview.SetMargins(155,72, 155,77);
        }

        void Update()
        {
            // Input is handled only while the panel is shown, which is recognised by a nonzero
            // scale.
            if (transform.localScale == Vector3.zero)
            {
                return;
            }
            // Escape, which the Android back button also sends, cancels the login page: it hides
            // the web view and re-enables the controls that StartLogin disabled.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EnableButtonAndInput(true);
                webview.SetVisibility(false);
            }
        }
        #endregion
        #region LOGIN
        //login
        void StartLogin()
        {
            // Authorization-code request: client_id, redirect_uri and response_type=code are
            // appended to authorize_url.
            string parameters = "client_id=" + apiKey
                    + "&redirect_uri=" + callbackUrl
                    + "&response_type=" + "code";

            webview.LoadURL(authorize_url + parameters);
            webview.SetVisibility(true);
            isLoaded = true;

            EnableButtonAndInput(false);
        }

        /// <summary>
        /// Posts the code to token_url and reads token_type and access_token from the JSON reply.
        /// The header is stored even if an earlier exchange already logged in; only the first
        /// success sets IsLogined, runs the pending after-login action once, and re-sends the share
        /// with the stored share type.
        /// </summary>
        void StartLoginProcess(string authorization_code)
        {
            Dictionary<string, string> tokenRequestDic = new Dictionary<string, string>();
            Dictionary<string, string> header = new Dictionary<string, string>();
            tokenRequestDic.Add("grant_type", "authorization_code");
            tokenRequestDic.Add("client_id", apiKey);
            tokenRequestDic.Add("redirect_uri", callbackUrl);
            tokenRequestDic.Add("code", authorization_code);
            //获取header
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequest(token_url, tokenRequestDic, (tokenResult) =>
            {
                if (tokenResult == null)
                {
                    OnClickCloseButton();
                    ToastView.Instance.ShowToast("작업이 실패");
                    return;
                }
                JsonData tokenInfoJson = JsonMapper.ToObject(tokenResult);
                string strToken = tokenInfoJson["token_type"].ToString();
                string strAccessToken = tokenInfoJson["access_token"].ToString();
                token_type = strToken;
                access_token = strAccessToken;
                header.Add("Authorization", string.Format("{0} {1}", strToken, strAccessToken));
                tokenAuthorizeHeader = header;
                if (IsLogined)
                {
                    return;
                }
                if (access_token != string.Empty)
                {
                    IsLogined = true;
                    if (actionAfterSuccessLogin != null)
                    {
                        actionAfterSuccessLogin();
                        actionAfterSuccessLogin = null;
                    }

                    OnClickShareButton();

                    EnableButtonAndInput(true);
                    webview.SetVisibility(false);
                }
            }));
        }
        #endregion

        void EnableButtonAndInput(bool enabled)
        {
            if (arrayOfInputAndButton == null)
            {
                arrayOfInputAndButton = contentPanel.GetComponentsInChildren<Selectable>();
            }

            for (int i = 0; i < arrayOfInputAndButton.Length; i++)
            {
                arrayOfInputAndButton[i].interactable = enabled;
            }

        }

        /// <summary>
        /// Without a login, this opens the login page and returns false, so the caller stops and
        /// waits for StartLoginProcess to retry. With a login, it queries the story-user endpoint and
        /// returns false; if the value contains "false" or "False" (the result of false.ToString()), it
        /// closes the panel and shows the same toast as a failed share, else it calls
        /// OnClickShareButton again, and then returns true.
        /// </summary>
        bool CanIShare()
        {
            bool canShare = true;
            if (!IsLogined)
            {
                StartLogin();
                canShare = false;
                return canShare;
            }
            if (isStoryUserChecked)
            {
                isStoryUserChecked = false;
                return canShare;
            }
            //check if we has some authorize to share story
            StartCoroutine(HttpCommunicator.getInstance().sendGetRequest(isStoryUser_url, (result) =>
            {
                if (result == null)
                {
                    if (shareResult != null)
                    {
                        shareResult(false);
                    }
                    OnClickCloseButton();
                    ToastView.Instance.ShowToast("작업이 실패");
                    return;
                }
                JsonData responseJSON = JsonMapper.ToObject(result);
                string isValid = responseJSON[HttpCommunicator.RECEIVED_KEYWORD_ISSTORYUSER].ToString();
                if (isValid.Contains("false") || isValid.Contains(false.ToString()))
                {
                    canShare = false;
                    if (shareResult != null)
                    {
                        shareResult(false);
                    }
                    OnClickCloseButton();
                    ToastView.Instance.ShowToast("작업이 실패");
                }
                else
                {
                    isStoryUserChecked = true;
                    OnClickShareButton();
                }
            }, tokenAuthorizeHeader));
            canShare = false;
            return canShare;
        }

        /// <summary>
        /// Posts a fixed note with the stored header; the reply is not used.
        /// </summary>
        public void ShareNote()
        {
            Dictionary<string, string> dicToSend = new Dictionary<string, string>();
            dicToSend.Add("content", "hahaha. this cafe is awsome!");
            //보내기
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(shareNote_url, tokenAuthorizeHeader, dicToSend, (shareResult) =>
            {
            }));
        }

        /// <summary>
        /// 方法调用需要向服务器保存图片
        /// </summary>
        public void ShareScreenShot()
        {
            if (!CanIShare())
            {
                return;
            }

            if (LoadingWait.Instance.loadingState != LoadingWait.LOADING_STATE.LOADING)
            {
                LoadingWait.Instance.ShowLoading();
            }

            // Two requests run in a chain: the upload's reply string goes unchanged into the image
            // list field of the photo post, together with the description text. A non-empty reply
            // to the post counts as success, and CompleteShare runs in either case.
            StartCoroutine(HttpCommunicator.getInstance().UploadPNG(uploadImg_url, tokenAuthorizeHeader, texture, (result) =>
            {
                Dictionary<string, string> dicToSend = new Dictionary<string, string>();
                dicToSend.Add(HttpCommunicator.SEND_KEYWORD_IMAGEURLLIST, result);
                dicToSend.Add(HttpCommunicator.SEND_KEYWORD_CONTENT, descriptionInput.text);
                StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(sharePhoto_url, tokenAuthorizeHeader, dicToSend, (shareMsg) =>
                {
                    if (!String.IsNullOrEmpty(shareMsg))
                    {
                        if (shareResult != null)
                        {
                            shareResult(true);
                        }
                        ToastView.Instance.ShowToast("성공적인 작업");
                    }
                    else
                    {
                        if (shareResult != null)
                        {
                            shareResult(false);
                        }
                        ToastView.Instance.ShowToast("작업이 실패");
                    }

                    CompleteShare();
                }));
            }));
        }

        /// <summary>
        /// 方法调用需要向服务器发送URL
        /// </summary>
        public void ShareUrl()
        {
            if (!CanIShare())
            {
                return;
            }

            if (LoadingWait.Instance.loadingState != LoadingWait.LOADING_STATE.LOADING)
            {
                LoadingWait.Instance.ShowLoading();
            }

            // The preview JSON is assembled by hand; only the typed title and description pass
            // through EscapeJson.
            string linkJson = "{";
			linkJson += "\"url\":\""+ourShareContentWeb_url+"\",";
			linkJson += "\"requested_url\":\""+ourShareContentWeb_url+"\",";
			linkJson += "\"host\":\"www.dalnelio.com\",";
			linkJson += "\"title\":\"" + EscapeJson(titleInput.text) + "\",";
            linkJson += "\"image\":[\"" + ourShareContentImg_url + "\"],";
            linkJson += "\"description\":\"" + EscapeJson(descriptionInput.text) + "\",";
            linkJson += "\"section\":\"\",";
            linkJson += "\"type\":\"website\"";
            linkJson += "}";

            Dictionary<string, string> dicToSend = new Dictionary<string, string>();
            dicToSend.Add("link_info", linkJson);
            //스토리에 보내기(스토리정보)
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(shareLink_url, tokenAuthorizeHeader, dicToSend, (shareMsg) =>
            {
                if (!String.IsNullOrEmpty(shareMsg))
                {
                    if (shareResult != null)
                    {
                        shareResult(true);
                    }
                    ToastView.Instance.ShowToast("성공적인 작업");
                }
                else
                {
                    if (shareResult != null)
                    {
                        shareResult(false);
                    }
                    ToastView.Instance.ShowToast("작업이 실패");
                }
                CompleteShare();
            }));
        }

        /// <summary>
        /// Null or empty input comes back unchanged. Backslashes are doubled first, so the ones
        /// added for quotes are not doubled again: He said "hi" becomes He said \"hi\", and a line
        /// break becomes \n.
        /// </summary>
        private static string EscapeJson(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        /// <summary>
        /// The indicator is cleared first, so OnClickCloseButton finds it no longer loading and
        /// does not clear it a second time.
        /// </summary>
        private void CompleteShare()
        {
            LoadingWait.Instance.CompleteLoading();
            OnClickCloseButton();
        }

        /// <summary>
        /// Does nothing unless logged in; the reply is ignored, and IsLogined turns false, so the
        /// next share logs in again.
        /// </summary>
        public void Logout()
        {
            if (!IsLogined)
            {
                return;
            }
            //logout
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(logout_url, tokenAuthorizeHeader, null, (result) =>
            {
            }));
            IsLogined = false;
        }

        /// <summary>
        /// Like Logout, this runs only when logged in, ignores the reply and turns IsLogined false.
        /// </summary>
        public void UnLinkApp()
        {
            if (!IsLogined)
            {
                return;
            }
            //unlinkApp
            StartCoroutine(HttpCommunicator.getInstance().sendPostRequestWithHeader(unLink_url, tokenAuthorizeHeader, null, (result) =>
            {
            }));
            IsLogined = false;
        }
    }
}
