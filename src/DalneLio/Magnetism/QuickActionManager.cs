/*
 * Reads any pending home-screen shortcut from QuickActionsPlugin, clears it, and maps its type
 * string onto QickActionEnum, both on Awake and whenever the app resumes. DoQuickActionIfNeed then
 * acts on it for the current scene. In Menu it switches day or night mode, opens or closes the
 * shop, or enters endless battle. In Battle and EndlessBattle it changes scene. Consumed stops an
 * action from running again; on resume the action is tried at once, while after Awake it waits for
 * an outside call.
 */
using UnityEngine;
using DalneLio.Magnetism;
using System;
using DalneLio.Magnetism.Battle;
using DalneLio.Magnetism.Shop;

namespace DalneLio.Magnetism
{
	public class QuickActionManager : MonoBehaviour
	{
		public static QuickActionManager Instance;

		private QuickAction _shortcut;
		private bool _isAwakeFromBackground;
		private bool _consumed;
		private QickActionEnum _quickAction = QickActionEnum.NONE;

		public QickActionEnum QuickAction { get { return _quickAction; } }

		public bool IsAwakeFromBackground { get { return _isAwakeFromBackground; } }

		public bool Consumed { get { return _consumed; } }


		private void Awake()
		{
			Instance = this;

			// The shortcut is cleared right after reading, so the same shortcut is not picked up
			// again on the next resume.
			_shortcut = QuickActionsPlugin.GetShortcut();
			QuickActionsPlugin.ClearShortcut();
			HandleQuickAction();
		}

		private void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
			
				_shortcut = QuickActionsPlugin.GetShortcut();
				QuickActionsPlugin.ClearShortcut();
				HandleQuickAction();
				DoQuickActionIfNeed();
			}
		}

		public void MarkAsConsumed(bool consumed = true)
		{
			_consumed = consumed;
		}

		public void DoQuickActionIfNeed()
		{
			if (QuickAction == QickActionEnum.NONE)
			{
				return;
			}
			
			if (Consumed)
			{
				return;
			}

			switch (GameSceneManager.Instance.CurrentScene)
			{
				case GameScene.Menu:

					InMenuScene();
					break;

				case GameScene.Battle:

					InBattleScene();
					break;

				case GameScene.EndlessBattle:

					InEndlessBattle();
					break;


				default:

					break;
			}
		}


		private void InMenuScene()
		{
			switch (QuickAction)
			{
				case QickActionEnum.NORMAL:
					// The day button is pressed only when the mode differs, and then any open shop
					// is closed.
					if(BattleManager.Instance.CurrentPlayMode!=PlayMode.Normal)
					{
						MenuLeftTopView left=GameTotalManager.Instance.defaulCanvas.GetComponentInChildren<MenuLeftTopView>();
						if(left)
						{
							left.DayButtonAction();
						}
					}
					OpenShopWindow(false);
					break;

				case QickActionEnum.NIGHT:
					if(BattleManager.Instance.CurrentPlayMode!=PlayMode.Night)
					{
						MenuLeftTopView left=GameTotalManager.Instance.defaulCanvas.GetComponentInChildren<MenuLeftTopView>();
						if(left)
						{
							left.NightButtonAction();
						}
					}
					OpenShopWindow(false);
					break;

				case QickActionEnum.ENDLESS:
					if (GameSceneManager.Instance.CurrentScene != GameScene.EndlessBattle)
					{
						GameSceneManager.Instance.ChangeScene(GameScene.EndlessBattle);
					}
					break;
				case QickActionEnum.SHOP:
					
					OpenShopWindow(true);
					break;
				default:
					break;
				}
			
			
			MarkAsConsumed();
		}



		/// <summary>
		/// With open true, nothing happens if a shop is already present; otherwise the menu's shop
		/// button is pressed. With open false, an existing shop is closed.
		/// </summary>
		private void OpenShopWindow(bool open=true)
		{
			ShopUIView shop = GameTotalManager.Instance.defaulCanvas.GetComponentInChildren<ShopUIView>();
			if (open)
			{
				if (shop)
				{
					return;
				}
				
				MenuRightView mRight = GameTotalManager.Instance.defaulCanvas.GetComponentInChildren<MenuRightView>();
				
				if (mRight)
				{
					mRight.ShopButtonAction();
				}
			}
			else
			{
				if(shop)
				{
					shop.OnOutButtonCilck();
				}
			}
		}


		private void InBattleScene()
		{
			switch (QuickAction)
			{
				case QickActionEnum.NORMAL:
				case QickActionEnum.NIGHT:
				case QickActionEnum.SHOP:
				
					// Not marked consumed here, so a later DoQuickActionIfNeed call in Menu still
					// carries the action out.
					GameSceneManager.Instance.ChangeScene(GameScene.Menu);

					break;

				case QickActionEnum.ENDLESS:

					GameSceneManager.Instance.ChangeScene(GameScene.EndlessBattle);

					// ENDLESS is finished by this scene change alone, so it is consumed
					// immediately.
					MarkAsConsumed();

					break;

			}
		}

		private void InEndlessBattle()
		{
			switch (QuickAction)
			{
				case QickActionEnum.NORMAL:
				case QickActionEnum.NIGHT:
				case QickActionEnum.SHOP:
					// The endless battle controller is told to leave before the scene switches to
					// Menu. The action stays unconsumed for the menu to finish.
					EndlessBattleController.Instance.OnOutScene();
					GameSceneManager.Instance.ChangeScene(GameScene.Menu);
					break;
			}
		}

		/// <summary>
		/// All three fields are reset first. A null shortcut or an unknown type therefore leaves
		/// NONE, not consumed, and not from background.
		/// </summary>
		private void HandleQuickAction()
		{
			_consumed = false;
			_quickAction = QickActionEnum.NONE;
			_isAwakeFromBackground = false;

			if (_shortcut == null)
			{
				return;
			}

			string[] enumNames = Enum.GetNames(typeof(QickActionEnum));

			for (int i = 0; i < enumNames.Length; i++)
			{
				// The match is exact and case-sensitive against the enum member names.
				if (enumNames[i].Equals(_shortcut.type))
				{

					// Enum.GetNames orders names by value. Casting the index therefore yields the
					// matched member only when the members take the sequential values 0, 1, 2 and
					// so on.
					_quickAction = (QickActionEnum)i;

					_isAwakeFromBackground = _shortcut.isAwakeFromBackground;

					break;
				}
			}
		}
	}
}
