/*
 * Map selection pop-up. Opening scales the item container to 1 over 0.2 s, shows it with a mask
 * and disables EasyTouch; closing scales it to 0 and hides everything at the end. Hovering an item
 * moves a marker image onto it. Releasing on an item dispatches TouchMapIndexSignal for that map
 * index unless MapViewController reports the map as locked. Both opening and the item action need
 * MapViewController to exist and to allow dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Analytics;
using DG.Tweening;
using DalneLio.Magnetism;
using DalneLio.Magnetism.Battle;

public class SelectMapPopUpButton : ForceTouchButtonBase
{
	public const float TweenerDuration = 0.2f;

	[SerializeField]
	private GameObject _maskGo;
	[SerializeField]
	private RectTransform _markImg;

	private DG.Tweening.Tweener _containerDisplayTweener;
	private DG.Tweening.Tweener _containerHideTweener;

	private RectTransform _containerRt;

    /// <summary>
    /// base.Awake must run first: it fetches the Button and resets the state before the container's
    /// RectTransform is cached for the tweens.
    /// </summary>
    void Awake()
	{
		base.Awake();

		_containerRt = _itemContainer.GetComponent<RectTransform>();
	}

	private bool CanDrag
	{
		get
		{
			// With no MapViewController, the menu cannot open and no map action fires.
			if(MapViewController.Instance == null)
			{
				return false;
			}
			return MapViewController.CanDrag;
		}
	}

	protected override void OnClickButton()
	{
		if(simpleTouch)
		{
			return;
		}

		if(CurIndex == NotSelectedIndexFlag)
		{
			Debug.Log("canceled!!!");
			HideItemContainer();
			return;
		}

		Debug.Log("This button will fire action " + CurIndex);

		// Runs before HideItemContainer, which resets CurIndex to -1.
		SectionIndexButtonAction();

		HideItemContainer();

		base.OnClickButton();
	}

	/// <summary>
	/// Just display item container
	/// </summary>
	protected override void DisplayItemContainer()
	{
		// Returning before the base call leaves display false, so while the press is held, the
		// base Update tries again on every frame.
		if(!CanDrag)
		{
			return;
		}

		base.DisplayItemContainer();

		StopAllTweeners();
		// The container, mask and panel sound are switched on in OnStart, when the scale tween
		// begins.
		_containerDisplayTweener = _containerRt.DOScale(Vector3.one, TweenerDuration)
			.OnStart(() => 
				{
					EasyTouch.instance.enable = false;
					_itemContainer.SetActive(true);
					_maskGo.SetActive(true);
					DalneLio.Magnetism.AudioManager.Instance.PlayPanelSound(true);
				});
	}

	protected override void HideItemContainer()
	{
		base.HideItemContainer();
		StopAllTweeners();

		DalneLio.Magnetism.AudioManager.Instance.PlayPanelSound(false);
		// The objects are hidden and EasyTouch is re-enabled only when this tween completes; if a
		// reopen kills it first, those steps are skipped.
		_containerHideTweener = _containerRt.DOScale(Vector3.zero, TweenerDuration)
			.OnComplete(() => 
				{
					_itemContainer.SetActive(false);
					_maskGo.SetActive(false);
					EasyTouch.instance.enable = true;	
				}
			);
	}

	#region ForceTouchItemGo
	protected override void ItemOnPointerEnter(int index)
	{
		base.ItemOnPointerEnter(index);
		ResetMark(true);
		Debug.Log("enter " + index);
	}

	protected override void ItemOnPointerExit(int index)
	{
		base.ItemOnPointerExit(index);
		ResetMark(false);
		Debug.Log("exit " + index);
	}
	#endregion


	/// <summary>
	/// Sections button action.
	/// </summary>
	public void SectionIndexButtonAction()
	{
		if(!CanDrag)
		{
			return;
		}

		int targetMapIndex = CurIndex;

		// The map index is the hovered item's index; -1 never reaches IsMapLocked.
		if(targetMapIndex >= 0 && !MapViewController.Instance.IsMapLocked(targetMapIndex, -1))
		{
			SignalManager.TouchMapIndexSignal.Dispatch(targetMapIndex);
		}
	}

	private void StopAllTweeners()
	{
		if(_containerDisplayTweener != null && _containerDisplayTweener.IsPlaying())
		{
			_containerDisplayTweener.Kill();
		}

		if(_containerHideTweener != null && _containerHideTweener.IsPlaying())
		{
			_containerHideTweener.Kill();
		}
	}

	private void ResetMark(bool enter = true)
	{
		// The marker is shown on enter and hidden on exit.
		_markImg.gameObject.SetActive(enter);
		if(!enter)
		{
			return;
		}

		if(CurIndex == NotSelectedIndexFlag)
		{
			// Never called here, Exist function ensure
			return;
		}
		GameObject go = _itemGos[CurIndex];
	
		// Places the marker at the hovered item's world position.
		_markImg.position = go.transform.position;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Kills both tweens so their callbacks do not run after the button is gone.
		if(_containerDisplayTweener != null)
		{
			_containerDisplayTweener.Kill();
		}

		if(_containerHideTweener != null)
		{
			_containerHideTweener.Kill();
		}
	}
}
