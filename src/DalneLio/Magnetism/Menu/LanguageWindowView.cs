/*
 * A language picker window. It highlights the current language's bar, and after a half-second
 * real-time delay it fades in its background before accepting clicks. Each language button sets
 * I2's current language code, highlights the new bar, stores the code with ES2 under LANGUAGE_KEY,
 * chooses the share platform and closes the window.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using I2.Loc;

namespace DalneLio.Magnetism.Menu
{
	public class LanguageWindowView : MonoBehaviour
	{
		private const string LANGUAGE_KEY = "LANGUAGE_KEY";
		public Image BGImage;
		public Image[] Bars;
		public Image ChineseBar;
		public Image EnglishBar;
		public Image KoreanBar;
		public Image JapaneseBar;
		public Image ChineseTradionalBar;

		private bool locked = true;


		private void Start()
		{
			this.SetCurrentLanguage();
			StartCoroutine(CoChangeBG());
		}

		private System.Collections.IEnumerator CoChangeBG()
		{
			yield return CoroutineUtil.WaitForRealSeconds(0.5f);
			BGImage.DOColor(DisplayUtil.MaskBgColor, 0.3f).OnComplete(() => { locked = false; });
		}

		void SetCurrentLanguage()
		{
			// Every bar in Bars is cleared before the current language's bar turns white. Unknown
			// codes highlight English.
			for (int i = 0; i < Bars.Length; i++)
			{
				Bars[i].color = Color.clear;
			}
			switch (LocalizationManager.CurrentLanguageCode)
			{
				case "zh-CN":
					ChineseBar.color = Color.white;
					break;
				case "ko":
					KoreanBar.color = Color.white;
					break;
				case "ja":
					JapaneseBar.color = Color.white;
					break;
				case "zh-TW":
					ChineseTradionalBar.color = Color.white;
					break;
				case "en":
				default:
					EnglishBar.color = Color.white;
					break;
			}
			this.SetGlobalPlatformTag();

			// Also saves on Start, when the code has not changed.
			ES2.Save(LocalizationManager.CurrentLanguageCode, LANGUAGE_KEY);
		}

		public void OnClickChinese()
		{
			// Each language handler does nothing while locked, which covers the time before the
			// fade ends and after closing has begun.
			if (!this.locked)
			{
				//设置为简体中文
				LocalizationManager.CurrentLanguageCode = "zh-CN";
				this.SetCurrentLanguage();
				OnClickClose ();
			}
		}
		public void OnClickKorean()
		{
			if (!this.locked)
			{
				LocalizationManager.CurrentLanguageCode = "ko";
				this.SetCurrentLanguage();
				OnClickClose ();
			}
		}
		public void OnClickEnglish()
		{
			if (!this.locked)
			{
				//设置为英语
				LocalizationManager.CurrentLanguageCode = "en";
				this.SetCurrentLanguage();
				OnClickClose ();
			}
		}
		public void OnClickJapanese()
		{
			if (!this.locked)
			{
				LocalizationManager.CurrentLanguageCode = "ja";
				this.SetCurrentLanguage();
				OnClickClose();
			}
		}
		public void OnClickChineseTraditional()
		{
			if (!this.locked)
			{
				LocalizationManager.CurrentLanguageCode = "zh-TW";
				this.SetCurrentLanguage();
				OnClickClose();
			}
		}

		public void OnClickClose()
		{
			if (!this.locked)
			{
				this.locked = true;
				this.BGImage.color = Color.clear;
				DisplayUtil.CloseWindow(gameObject);
			}
		}

		private void SetGlobalPlatformTag()
		{
			// Non-Chinese languages share through Facebook and Chinese ones through the native
			// platform, as decided by LanguageHandler.
			if (!LanguageHandler.IsCurrentChinese())
				Tags.Platform = ShareSDKManager.SHARE_PLATFORM.FACEBOOK;
			else
				Tags.Platform = ShareSDKManager.SHARE_PLATFORM.NATIVE;
		}
	}
}
