/*
 * Handles the top-left mode menu: a list that slides down to y = -270 and back, with buttons for
 * day, night and endless play. It takes part in the same MenuPopUpSignal exchange as the other
 * menus, using id 0 and closing when another id is announced. The day and night buttons switch the
 * play mode, its music and the shown map, then toggle the list shut.
 */
using UnityEngine;
using DalneLio.Magnetism.Battle;
using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class MenuLeftTopView : MonoBehaviour
	{
		public RectTransform MenuListTransform;

		bool modeOpen;

		const int MODE_MENU_ID = 0;
		DG.Tweening.Tweener modePopTweener;
		DG.Tweening.Tweener modeBackTweener;
		
		private Vector3 targetVec = Vector3.zero;
		private Vector3 originVec = Vector3.zero;
		
		void Start ()
		{
			originVec = MenuListTransform.localPosition;
			targetVec = new Vector3 (originVec.x, -270, originVec.z);

			SignalManager.MenuPopUpSignal.AddListener (OnMenuPopUp);
		}

		void OnMenuPopUp(int menuId)
		{
			if(menuId != MODE_MENU_ID && modeOpen)
			{
				modeOpen = false;
				
				ModeMenuBack();
			}
		}

		public void ModelButtonAction()
		{
			if(modeOpen)
			{
				ModeMenuBack();
			}
			else
			{
				SignalManager.MenuPopUpSignal.Dispatch(MODE_MENU_ID);
				
				ModeMenuPop ();
			}

			modeOpen = !modeOpen;
		}
		
		void ModeMenuBack()
		{
			
			if(modeBackTweener == null){
				modeBackTweener = MenuUIController.CreateDoTweenMove (MenuListTransform.localPosition, MenuListTransform, originVec, MenuUIController.PopListDuration);
			}
			else{
				modeBackTweener.ChangeStartValue(MenuListTransform.localPosition);
				
				modeBackTweener.Restart();
			}
		}
		
		void ModeMenuPop()
		{
			if(modePopTweener == null){
				modePopTweener = MenuUIController.CreateDoTweenMove (MenuListTransform.localPosition, MenuListTransform, targetVec, MenuUIController.PopListDuration);
			}
			else{
				modePopTweener.Restart();
			}
		}

		public void DayButtonAction()
		{
			if (BattleManager.Instance.CurrentPlayMode == PlayMode.Day) {
				return;
			}

			PlayMode playmode = PlayMode.Day;

			SignalManager.ExchangeModeSignal.Dispatch (playmode);

			AudioManager.Instance.ChangePlayModeBGM (playmode);

			// Day mode jumps straight to the player's newest section map.
			SignalManager.TouchMapIndexSignal.Dispatch (PlayerModel.Instance.NewSectionMap);
			
			ModelButtonAction();
		}

		public void NightButtonAction()
		{
			if (BattleManager.Instance.CurrentPlayMode == PlayMode.Night) {
				return;
			}

			// The night map is chosen relative to the map that holds the player's newest day
			// section.
			int todaysMapIndex = BattleModel.Instance.SectionMapDic[PlayerModel.Instance.NewDaySection];

			int maxIndex = BattleModel.Instance.SectionLists [todaysMapIndex].Count - 1;

			int nightMapIndex = BattleModel.Instance.SectionMapDic [PlayerModel.Instance.NewNightSection];

			// Steps back one map when the newest day section is the last in its map, and two maps
			// otherwise. For example, with 10 sections maxIndex is 9, so section 309 in map 3 (309
			// % 100 = 9) leads to map 2, while 305 leads to map 1.
			if(PlayerModel.Instance.NewDaySection % 100 == maxIndex)
			{
				todaysMapIndex--;
			}else{
				todaysMapIndex -= 2;
			}

			// No earlier map exists, so night mode stays locked and a notice is shown instead.
			if (todaysMapIndex < 0) {
				DisplayUtil.ShowOKWindow("Notify_Lock_Mode");
				return;
			}

			// The result is capped at the newest night map, and from night map index 6 on that map
			// is used outright.
			if (todaysMapIndex > nightMapIndex) {
				todaysMapIndex = nightMapIndex;
			}

			if (nightMapIndex >= 6) {
				todaysMapIndex = nightMapIndex;
			}
			

			PlayMode playmode = PlayMode.Night;

			SignalManager.ExchangeModeSignal.Dispatch (playmode);

			AudioManager.Instance.ChangePlayModeBGM (playmode);

			SignalManager.TouchMapIndexSignal.Dispatch (todaysMapIndex);
			
			ModelButtonAction ();
		}

		public void EndlessButtonAction(){
			GameSceneManager.Instance.ChangeScene (GameScene.EndlessBattle);
		}

		void OnDestroy()
		{
			SignalManager.MenuPopUpSignal.RemoveListener (OnMenuPopUp);			
		}
	}
}
