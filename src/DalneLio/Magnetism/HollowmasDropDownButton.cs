/*
 * Drives a drop-down of activity section buttons opened from a force-touch button. Awake takes an
 * ActivitySectionButton from each item object, and Start binds item i to entry i of
 * HallowmasSectionIds. Opening shows the items, a mask and a spider image that grows with an
 * elastic tween and then pulses in an endless yoyo loop; closing waits half a second, shrinks the
 * spider back and hides it. The base class tracks the hovered item in CurIndex, and a click with
 * an item hovered fires that section's action and closes the menu. On the first scene transition
 * the button slides into place once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

namespace DalneLio.Magnetism
{
	public class HollowmasDropDownButton : ForceTouchButtonBase
	{

		[SerializeField]
		private GameObject _maskGo;
		[SerializeField]
		private RectTransform _spiderRt;

		private ActivitySectionButton[] _sectionButtons;

		private Tweener _spiderDisplayTweener;
		private Tweener _spiderHideTweener;
		private Tweener _inSceneTweener;

		private Vector2 _spiderOriginSize;
		private Vector2 _spiderTargetSize;
		private Vector2 _spiderYoyoSize;

		protected new void Awake()
		{
			base.Awake();

			// One entry per item object, in the same order, so the base class's CurIndex indexes
			// both arrays.
			_sectionButtons = new ActivitySectionButton[_itemGos.Length];
			for(int i = 0; i < _itemGos.Length; i++)
			{
				_sectionButtons[i] = _itemGos[i].GetComponent<ActivitySectionButton>();
			}

			// The original size is restored on hide. The display tween grows the height to 150,
			// then the yoyo swings it between 150 and 160.
			_spiderOriginSize = _spiderRt.sizeDelta;
			_spiderTargetSize = new Vector2(_spiderRt.sizeDelta.x, 150);
			_spiderYoyoSize = new Vector2(_spiderOriginSize.x, 160);

			// Stays hidden until the display tween's OnStart activates it.
			_spiderRt.gameObject.SetActive(false);

			// Removed again by DisplayInSceneTweener after the first event, or by OnDestroy.
			GameSceneManager.Instance.SceneTransedEvent += DisplayInSceneTweener;
		}

		protected new void Start()
		{
			base.Start();

			for(int i = 0; i < _sectionButtons.Length; i++)
			{
				// HallowmasSectionIds needs at least as many entries as there are items.
				int realSectionId = DalneLio.Magnetism.Battle.ActivitySectionDataConfig.HallowmasSectionIds[i];
				_sectionButtons[i].InitButton(realSectionId);
			}

			_maskGo.GetComponent<Image>().color = DisplayUtil.MaskBgColor;
		}

		protected override void OnClickButton()
		{
			// The tap that just opened the menu set simpleTouch, so the click from that same tap
			// is ignored and the menu stays open.
			if(simpleTouch)
			{
				return;
			}

			if(CurIndex == NotSelectedIndexFlag)
			{
				HideItemContainer();
				return;
			}

			Debug.Log("This button will fire action " + CurIndex);

			// This must run before HideItemContainer, because hiding calls the base InitButton,
			// which resets CurIndex to -1.
			SectionIndexButtonAction();

			HideItemContainer();

			// The base version hides a second time; DisplaySpider(false) stops the pending hide
			// coroutine and starts a new one, so the spider still hides only once.
			base.OnClickButton();
		}

		/// <summary>
		/// Just display item container
		/// </summary>
		protected override void DisplayItemContainer()
		{
			base.DisplayItemContainer();

			// Gesture input stays off while the menu is open; HideItemContainer and the base
			// OnDestroy turn it back on.
			EasyTouch.instance.enable = false;

			DisplayItems(true);
			DisplaySpider(true);
			_maskGo.SetActive(true);

			AudioManager.Instance.PlayPanelSound(true);
		}

		protected override void HideItemContainer()
		{
			base.HideItemContainer();

			DisplayItems(false);
			DisplaySpider(false);
			_maskGo.SetActive(false);

			EasyTouch.instance.enable = true;

			AudioManager.Instance.PlayPanelSound(false);
		}

		#region ForceTouchItemGo
		protected override void ItemOnPointerEnter(int index)
		{
			base.ItemOnPointerEnter(index);

			// The base call has already set CurIndex, so the hovered item is the one scaled to
			// 1.1.
			ResetScale(true);
		}

		protected override void ItemOnPointerExit(int index)
		{
			// Runs before the base call clears CurIndex; in the other order the index would be -1
			// and the item would keep its 1.1 scale.
			ResetScale(false);

			base.ItemOnPointerExit(index);
		}
		#endregion

		/// <summary>
		/// Sections button action.
		/// </summary>
		public void SectionIndexButtonAction()
		{
			_sectionButtons[CurIndex].OnClickSectionButton();
		}

		private void ResetScale(bool enter = true)
		{
			Vector3 scale = enter? Vector3.one * 1.1f: Vector3.one;

			if(CurIndex == NotSelectedIndexFlag)
			{
				// Never called here, Exist function ensure
				return;
			}
			_itemGos[CurIndex].transform.localScale = scale;
		}

		#region Tweener
		private void DisplayItems(bool display)
		{
			for(int i = 0; i < _sectionButtons.Length; i++)
			{
				if(display)
				{
					_sectionButtons[i].DisplayButton();
				}
				else
				{
					_sectionButtons[i].HideButton();
				}
			}
		}

		private void DisplaySpider(bool display)
		{
			// cancel the coroutine
			StopAllCoroutines();

			if(display)
			{
				StopAllTweener();


				_spiderDisplayTweener = _spiderRt.DOSizeDelta(_spiderTargetSize, 1.4f).SetEase(Ease.OutElastic)
					.OnStart(() => {
						_spiderRt.gameObject.SetActive(true);
					})
					.OnComplete (() => 
						{
							// The field now holds the endless loop, so StopAllTweener and
							// OnDestroy kill the loop rather than the finished tween.
							_spiderDisplayTweener = _spiderRt.DOSizeDelta(_spiderYoyoSize, 1f).SetLoops(-1, LoopType.Yoyo);

						});

			}
			else
			{
				StartCoroutine(CoHideSpider());
			}
		}

		private IEnumerator CoHideSpider()
		{
			// The hide takes 0.5 s of delay plus a 0.2 s shrink, and the object is deactivated
			// only at the end.
			yield return new WaitForSeconds(0.5f);
			StopAllTweener();
			_spiderHideTweener = _spiderRt.DOSizeDelta(_spiderOriginSize, 0.2f).OnComplete(
				() => {
					_spiderRt.gameObject.SetActive(false);
				}
			);
		}

		private void StopAllTweener()
		{
			if(_spiderDisplayTweener != null && _spiderDisplayTweener.IsPlaying())
			{
				_spiderDisplayTweener.Kill();
			}

			if(_spiderHideTweener != null && _spiderHideTweener.IsPlaying())
			{
				_spiderHideTweener.Kill();
			}
		}

		/// <summary>
		/// In Scene tweener: On scene map load, let the dropbutton start from away
		/// </summary>
		/// <param name="scene">Scene.</param>
		private void DisplayInSceneTweener(DalneLio.Magnetism.GameScene scene)
		{
			// One-shot handler: it unsubscribes itself before running.
			GameSceneManager.Instance.SceneTransedEvent -= DisplayInSceneTweener;
			// start from secneOut
			RectTransform gameObjRt = GetComponent<RectTransform>();
			// Keeps x and moves the anchored y to 640 over one second.
			_inSceneTweener = gameObjRt.DOAnchorPos(new Vector2(gameObjRt.anchoredPosition.x, 640f), 1.0f, false);
		}
		#endregion

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if(_spiderDisplayTweener != null)
			{
				_spiderDisplayTweener.Kill();
			}

			if(_spiderHideTweener != null)
			{
				_spiderHideTweener.Kill();
			}

			if(_inSceneTweener != null)
			{
				_inSceneTweener.Kill();
			}

			// Also covers the case where no scene transition ever happened.
			GameSceneManager.Instance.SceneTransedEvent -= DisplayInSceneTweener;
		}
	}
}
