/*
 * Opens and closes pop-up windows by tweening their scale from zero to full size and back with
 * DOTween, and builds the OK, OK/Cancel, auto-closing, shop and developer windows on top of those
 * two calls. OpenWindow and CloseWindow share a static count of open windows, so each open should
 * be paired with one close. When that count drops to zero in the menu scene, EasyTouch UI
 * compatibility is switched off again. The TouchMask is switched on at the start of each animation
 * and off in its completion callback. Screenshots are read in a coroutine after the frame has
 * rendered and handed to a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

namespace DalneLio.Magnetism
{
    
    public class DisplayUtil
    {

        public const string Notify_Consumption_Map = "Notify_Consumption_Map";
        public const string Notify_Consumption_Scetion = "Notify_Consumption_Scetion";
        public const string Notify_Consumption_Item = "Notify_Consumption_Item";
        public const string Notify_Consumption_Health = "Notify_Consumption_Health";
        public const string Notify_Consumption_Money = "Notify_Consumption_Money";
        public const string Notify_Completed = "Notify_Completed";

        public const string Notify_Lock_Map = "Notify_Lock_Map";
        public const string Notify_Lock_Map_Night = "Notify_Lock_Map_Night";
        public const string Notify_Lock_Map_Error = "Notify_Lock_Map_Error";
        public const string Notify_Lock_Scetion = "Notify_Lock_Scetion";
        public const string Notify_Lock_Item = "Notify_Lock_Item";
        public const string Notify_Lock_Mode = "Notify_Lock_Mode";
        public const string Notify_LackLife = "Notify_LackLife"; 
        public const string DeveloperWindow = "Window/DeveloperWindow";
        public const string AppRequestWindow = "Window/AppRequestWindow";

        /// <summary>
        /// Black at 65% opacity; the developer window fades its BG image to this colour once it has
        /// opened.
        /// </summary>
        public static readonly Color MaskBgColor = new Color(0, 0, 0, 0.65f);
        public const float WINDOW_OPEN_TIME = 0.5f;
        public const float WINDOW_CLOSE_TIME = 0.5f;
        public const float WINDOW_BG_ANIMATION_TIME = 0.15f;
        /// <summary>
        /// Measured from when the auto-kill coroutine starts, which is right after the 0.5 s open
        /// tween begins. The window therefore sits at full size for about 0.2 s before the close
        /// tween starts.
        /// </summary>
        public const float WINDOW_AUTOKILL_TIME = 0.7f;
        /// <summary>
        /// Raised by every OpenWindow and lowered by every CloseWindow, with no clamping;
        /// CloseWindow treats any value of zero or below as no windows open.
        /// </summary>
        static int CurWindowNum = 0;

        /// <summary>
        /// 窗口动画显示
        /// </summary>
        /// <returns>The window.</returns>
        public static GameObject OpenWindow(GameObject prefab, Action<GameObject> callback = null, float windowOpenTime = WINDOW_OPEN_TIME)
        {
            // UI compatibility is turned on with every open and only turned off again by
            // CloseWindow.
            EasyTouch.SetUICompatibily(true);
            CurWindowNum++;
            TouchMask.Instance.SwitchTouchMask(true);
            var go = GameTotalManager.Instance.AddWindow(prefab);
            // The window starts at zero scale, and the tween grows it to Vector3.one over
            // windowOpenTime with an OutCubic ease, which moves fast at first and slows near the
            // end.
            go.transform.localScale = Vector3.zero;
            DOTween.To(() =>
            {
                return go.transform.localScale;
            }, scale =>
            {
                go.transform.localScale = scale;
            }, Vector3.one, windowOpenTime).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                // The callback runs only once the window has reached full size, so code in it sees
                // the final layout; the mask switched on above is then switched off.
                if (callback != null)
                    callback(go);
                TouchMask.Instance.SwitchTouchMask(false);
            }).timeScale = 1f;
            // The window is returned at once, still at zero scale, so callers can set it up while
            // it animates.
            return go;
        }

        /// <summary>
        /// 弹出显示提示OK窗口
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="okCallback">Ok callback.</param>
        /// <param name="titleKey">Title key.</param>
        public static void ShowOKWindow(string contentKey, Action okCallback = null, string titleKey = null, params object[] text)
        {
            // No cancel callback is passed; the extra text arguments go through to
            // InitCommonWindow unchanged.
            OpenWindow(Resources.Load<GameObject>("Window/OKWindow")).GetComponent<CommonWindowView>().InitCommonWindow(contentKey, okCallback, null, titleKey, text);
        }


        //弹出仅显示提示OK窗口 无按钮可控制  自动关闭窗口
        public static void ShowAutoKillWindow(string contentKey, Action okCallback = null, string titleKey = null, params object[] text)
        {
            var go = OpenWindow(Resources.Load<GameObject>("Window/OKWindow"));      
            go.GetComponent<CommonWindowView>().InitCommonWindow(contentKey, okCallback, null, titleKey, text);
            // Both child paths must exist in the OKWindow prefab, or FindChild returns null and
            // the following line throws. The OK button is hidden, so the only way this window
            // closes is the coroutine. Its BG child is shrunk to zero.
            var button = go.transform.FindChild("Panel/WindowBG/OKButton").gameObject;
            button.SetActive(false);
            var bg = go.transform.FindChild("BG");
            bg.localScale = Vector3.zero;
            // This class is not a MonoBehaviour, so the coroutine is started through
            // CoroutineUtil.
            CoroutineUtil.StartMonoCoroutine(AutoKillWindow(go));
        }
        static IEnumerator AutoKillWindow(GameObject go)
        {
            yield return new WaitForSeconds(WINDOW_AUTOKILL_TIME);

            // The BG image is made fully transparent before the close tween starts; CloseWindow is
            // given no callback here.
            var bg = go.transform.FindChild("BG").GetComponent<Image>();
            bg.color = new Color(0, 0, 0, 0);
            CloseWindow(go);
        }
        /// <summary>
        /// 弹出显示提示OK窗口
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="okCallback">Ok callback.</param>
        /// <param name="cancelCallback">Cancel callback.</param>
        /// <param name="titleKey">Title key.</param>
        public static void ShowOKCancelWindow(string contentKey, Action okCallback = null, Action cancelCallback = null, string titleKey = null, params object[] text)
        {
            OpenWindow(Resources.Load<GameObject>("Window/OKCancelWindow")).GetComponent<CommonWindowView>().InitCommonWindow(contentKey, okCallback, cancelCallback, titleKey, text);
        }


        /// <summary>
        /// callback runs right after the open starts, not after the window finishes animating.
        /// </summary>
        public static void ShowDiamondShopWindow(Action callback = null)
        {
			OpenWindow(Resources.Load<GameObject>("Global/BuyDiamondCanvas"));
            if (callback != null) callback();
        }

        public static void ShowSkillPointShopWindow(Action callback = null)
        {
			OpenWindow(Resources.Load<GameObject>("Global/BuySkillPointCanvas"));
            if (callback != null) callback();
        }
		
        /// <summary>
        /// 关闭弹出窗口
        /// </summary>
        /// <param name="go">Go.</param>
        /// <param name="callback">Callback.</param>
        public static void CloseWindow(GameObject go, Action callback = null)
        {
            // The count drops at the start of the close, before the animation. For example, with
            // two windows open in the menu, closing one leaves 1 and keeps compatibility on, and
            // closing the second reaches 0 and turns it off.
            CurWindowNum--;
            if (GameSceneManager.Instance.CurrentScene == GameScene.Menu && CurWindowNum <= 0)
                EasyTouch.SetUICompatibily(false);
            TouchMask.Instance.SwitchTouchMask(true);
            DOTween.To(() =>
            {
                return go.transform.localScale;
            },
            scale =>
            {
                go.transform.localScale = scale;
            },
                       Vector3.zero, WINDOW_CLOSE_TIME).SetEase(Ease.InCubic).OnComplete(() =>
            {
                // The callback runs before the mask is released and before the window is
                // destroyed, so it can still reach the window's objects.
                if (callback != null) callback();
                TouchMask.Instance.SwitchTouchMask(false);
                MonoBehaviour.Destroy(go);
            }).timeScale = 1f;
        }


        /// <summary>
        /// The texture always arrives on a later frame, never during this call.
        /// </summary>
        public static void GetScreenShot(Action<Texture2D> callback)
        {
            CoroutineUtil.StartMonoCoroutine(GetCapture(callback));
        }
        #region Development environment

        /// <summary>
        /// Shows the developer window.
        /// </summary>
        public static void ShowDeveloperWindow()
        {
            // After the open tween, the BG fades to MaskBgColor over 0.5 s. Only then is the close
            // handler attached to the first Button found among the children, so clicks during the
            // open or the fade do nothing.
            OpenWindow(Resources.Load<GameObject>(DeveloperWindow), sender =>
            {
                var img = sender.transform.FindChild("BG").GetComponent<Image>();
                img.DOColor(MaskBgColor, 0.5f).SetAutoKill(true).OnComplete(() =>
                {
                    var button = sender.GetComponentInChildren<Button>();
                    button.onClick.AddListener(() =>
                    {
                        // The BG is set to transparent white so the dimming does not stay visible
                        // while the window shrinks.
                        img.color = new Color(1, 1, 1, 0);
                        CloseWindow(sender);
                    });
                });
            }, WINDOW_OPEN_TIME);
        }

        #endregion


        #region private

        //截取屏幕图片
        static IEnumerator GetCapture(Action<Texture2D> callback)
        {
            // ReadPixels copies from the active render target, so the coroutine waits until the
            // frame has been fully rendered.
            yield return new WaitForEndOfFrame();
            var width = Screen.width;
            var height = Screen.height;
            // The texture is full-screen RGB24 without mipmaps, so a 1920×1080 screen gives a
            // 1920×1080 texture; Apply then commits the pixels that were read.
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            if (callback != null) callback(tex);
        }
        #endregion




    }
}
