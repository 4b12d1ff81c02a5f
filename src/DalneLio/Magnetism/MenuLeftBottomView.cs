/*
 * Runs the lower-left settings list. One button slides the list up to y = 185 and back, and the
 * list's entries toggle sound or open the developer, achievement and language windows. Opening the
 * list dispatches MenuPopUpSignal with id 1, and when another menu announces a different id this
 * list slides back. Every entry does its action and then calls SettingButtonAction, which toggles
 * the list shut.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class MenuLeftBottomView : MonoBehaviour {
		public RectTransform SettingListTransform;
		
		public Sprite AudioOnSprite;
		
		public Sprite AudioOffSprite;
		
		public Image AudioImage;
		
		const int SETTING_MENU_ID = 1;
		DG.Tweening.Tweener settingPopTweener;
		DG.Tweening.Tweener settingBackTweener;
		bool settingOpen;
		private Vector3 originVec = Vector3.zero;
		private Vector3 targetVec = Vector3.zero;
		private const string achievementWindowPrefPath = "Window/GooglePlayWindow";

		GameObject achievementWindowPref;

		void Awake ()
		{
			achievementWindowPref = Resources.Load<GameObject> (achievementWindowPrefPath);
		}

		void Start()
		{
			originVec = SettingListTransform.localPosition;
			targetVec = new Vector3 (originVec.x, 185, originVec.z);

			SignalManager.MenuPopUpSignal.AddListener (OnMenuPopUp);

			AudioImage.sprite = AudioManager.Instance.SoundOff? AudioOffSprite:AudioOnSprite;
		}

		void OnMenuPopUp(int menuId)
		{
			// The flag is cleared before sliding back, so the next press of the settings button
			// opens the list again.
			if(menuId != SETTING_MENU_ID && settingOpen)
			{
				settingOpen = false;
				SettingMenuBack();
			}
		}

		public void SettingButtonAction()
		{
			if(settingOpen)
			{
				SettingMenuBack();
			}
			else
			{
				// The signal goes out before popping; this view's own listener ignores id 1, while
				// other menus close theirs.
				SignalManager.MenuPopUpSignal.Dispatch(SETTING_MENU_ID);
				
				SettingMenuPop ();
			}

			// Toggled after either branch, so the flag matches the state just entered.
			settingOpen = !settingOpen;
		}

		void SettingMenuBack()
		{
			if(settingBackTweener == null){
				settingBackTweener = MenuUIController.CreateDoTweenMove (SettingListTransform.localPosition, SettingListTransform, originVec, MenuUIController.PopListDuration);
			}
			else{
				// Restarting from the current position keeps a close that starts mid-pop from
				// jumping back to the first start point.
				settingBackTweener.ChangeStartValue(SettingListTransform.localPosition);
				
				settingBackTweener.Restart();
			}
		}

		void SettingMenuPop()
		{
			if(settingPopTweener == null){
				settingPopTweener = MenuUIController.CreateDoTweenMove (SettingListTransform.localPosition, SettingListTransform, targetVec, MenuUIController.PopListDuration);
			}
			else{
				settingPopTweener.Restart();
			}

		}

		public void SoundButtonAction()
		{
			AudioManager.Instance.ChangeAudioState(!AudioManager.Instance.SoundOff);
			
			AudioImage.sprite = AudioManager.Instance.SoundOff? AudioOffSprite:AudioOnSprite;

			SettingButtonAction();
		}

		public void DeveloperButtonAction()
		{
			DisplayUtil.ShowDeveloperWindow();
			
			SettingButtonAction();
		}
		
		public void GameCenterButtonAction()
		{
			DisplayUtil.OpenWindow(achievementWindowPref, null, 0.5f);
			SettingButtonAction();
		}

		public void OnClickLanguage()
		{
			DisplayUtil.OpenWindow(Resources.Load<GameObject>("Window/LanguageWindow"),null,0.5f);

			SettingButtonAction();
		}

		void OnDestroy()
		{
			SignalManager.MenuPopUpSignal.RemoveListener (OnMenuPopUp);			
		}
	}
}
