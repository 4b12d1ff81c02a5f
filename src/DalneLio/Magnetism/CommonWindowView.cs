/*
 * Drives a generic localized message window. InitCommonWindow sets the content term and the
 * optional title term, fills placeholders, stores the OK and cancel callbacks, sizes the
 * background to the text, and starts the background fade. Both buttons are ignored until the fade
 * completes. The first accepted click relocks the window, runs its callback, and closes it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System;
using I2.Loc;

namespace DalneLio.Magnetism
{
	public class CommonWindowView : MonoBehaviour {
		
		public Text text;

		public RectTransform bgTransform;

		public I2.Loc.Localize TextLocalize;

		public I2.Loc.Localize TitleLocalize;

		public Image BGImage;
		
		private Action okCallback;
		
		private Action cancelCallback;
		
		
		private bool locked = true;

		
		
		public GameObject InitCommonWindow(string contentKey, Action okCallback = null, Action cancelCallback = null, string titleKey=null, params object[] textArgs)
		{

            TextLocalize.SetTerm(contentKey);

            if (titleKey != null)
            {
                TitleLocalize.SetTerm(titleKey);
            }

            // Formats whatever text the label holds after the term is set. For example, "Cost {0}"
            // with the argument 50 becomes "Cost 50".
            if (textArgs != null)
            {
                text.text = string.Format(text.text, textArgs);
            }


			this.okCallback = okCallback;
			
			this.cancelCallback = cancelCallback;
			
            // 计算文本的高度，可能有英文和中文混合的情况，所以这里求偏右一点比较好
			bgTransform.sizeDelta = new Vector2(bgTransform.sizeDelta.x, text.preferredHeight);
            
            // The height never drops below 110. A preferredHeight of 80 still gives a background
            // 110 tall.
            if (bgTransform.sizeDelta.y < 110.0f)
            {
                bgTransform.sizeDelta = new Vector2(bgTransform.sizeDelta.x, 110.0f);
            }

			StartCoroutine(CoChangeBG());

			Transform t = this.transform.FindChild("Panel/WindowBG/BG/CancelButton/Text");
			
			// LocalizationManager sizes the cancel button's label per language from the five
			// values given.
			LocalizationManager.AdjustTextSize(t,40,40,35,40,40);

			return this.gameObject;
		}
		
		
		private IEnumerator CoChangeBG()
		{
            yield return CoroutineUtil.WaitForRealSeconds(0.5f);

			BGImage.DOColor(DisplayUtil.MaskBgColor, DisplayUtil.WINDOW_BG_ANIMATION_TIME).OnComplete(() =>
			{
				locked = false;
			});
		}
		
		
		public void OnClickOK()
		{
			if (!locked)
			{
				// Relocking before running the callback means a second quick click cannot run a
				// callback twice.
				locked = true;
				
				if (okCallback != null)
				{
					okCallback();
				}
				
				BGImage.color=Color.clear;
				DisplayUtil.CloseWindow(gameObject);
			}
		}
		
		
		public void OnClickCancel()
		{
			if (!locked)
			{
				locked = true;
				
				if (cancelCallback != null)
				{
					cancelCallback();
				}
				
				BGImage.color=Color.clear;
				DisplayUtil.CloseWindow(gameObject);
			}
		}
	}
}
