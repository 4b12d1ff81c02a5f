/*
 * Base for buttons that open a menu either with a firm press on force-touch hardware or with a
 * tap, then act on the item the pointer is over at release. Pointer down records the touch and the
 * time, and Update polls the press force to open the container once it passes 1.0. A release
 * within 0.3 s, or any release on hardware without force touch, counts as a tap. The first tap
 * with no item hovered opens the container and sets simpleTouch, and the next tap runs the click.
 * ForceTouchItemGo components added to the items report enter and exit, which keeps CurIndex
 * pointing at the hovered item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public abstract class ForceTouchButtonBase : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// CurIndex holds this value when no item is under the pointer.
	/// </summary>
	protected const int NotSelectedIndexFlag = -1;

	private int touchId;
	private bool down;
	private bool display;
	private bool over;

	protected bool simpleTouch;

	private bool supportsForceTouch;

	private float downTime;

	private Button _button;

	[SerializeField]
	protected GameObject _itemContainer;

	[SerializeField]
	protected GameObject[] _itemGos;

	private int _curIndex;
	/// <summary>
	/// Gets the current index.
	/// Must:  in pointerEnter before OnClick, 
	/// or IndexButton will never invoke correct action
	/// </summary>
	protected int CurIndex
	{ 
		get { return _curIndex; }	
	}

	protected void Awake()
	{
		_button = GetComponent<Button>();
		// InitButton resets every flag; HideItemContainer reuses it, so closing the menu returns
		// the button to this state.
		InitButton();
	}

	protected void InitButton()
	{
		down = false;
		display = false;
		over = false;
		simpleTouch = false;
		_curIndex = NotSelectedIndexFlag;
	}

	protected void Start()
	{
		supportsForceTouch = ForceTouchPlugin.SupportsForceTouch();

		_button.onClick.AddListener(OnClickButton);

		// With no item array, no item components are added and CurIndex stays -1.
		if(_itemGos == null)
		{
			return;
		}

		for(int i = 0; i < _itemGos.Length; i++)
		{
			// Item i reports index i, and the callbacks are virtual, so subclass overrides receive
			// the events.
			ForceTouchItemGo itemTouch = _itemGos[i].AddComponent<ForceTouchItemGo>();
			itemTouch.InitItem(this, i, ItemOnPointerEnter, ItemOnPointerExit);
		}
	}

	protected virtual void OnClickButton()
	{
		HideItemContainer();
	}

	/// <summary>
	/// Just display item container
	/// </summary>
	protected virtual void DisplayItemContainer()
	{
		display = true;
	}

	protected virtual void HideItemContainer()
	{
		InitButton();
	}

	#region ForceTouchItemGo

	protected virtual void ItemOnPointerEnter(int index)
	{
		_curIndex = index;
	}

	protected virtual void ItemOnPointerExit(int index)
	{
		_curIndex = NotSelectedIndexFlag;
	}

	#endregion

	#region IPointer
	public void OnPointerDown(PointerEventData eventData)
	{
		// Unity gives mouse pointers negative ids and the first touch id 0, so second and later
		// fingers are ignored.
		if(eventData.pointerId > 0)
		{
			// no more recognized
			return;
		}
		touchId = eventData.pointerId;
		down = true;
		over = true;
		downTime = Time.realtimeSinceStartup;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		down = false;

		var duration = Time.realtimeSinceStartup - downTime;

		// Example: down at 10.0 s and up at 10.2 s gives 0.2 < 0.3, a tap. The tap counts only if
		// the pointer is still over the button.
		if(!supportsForceTouch || duration < 0.3f)
		{
			if(over)
			{
				OnSimpleClick();
			}
		}
	}

	protected virtual void OnSimpleClick()
	{
		if(CurIndex == NotSelectedIndexFlag)
		{
			// First tap opens the menu; a second tap with nothing hovered runs the click, and the
			// subclasses treat that as closing the menu.
			if(!simpleTouch)
			{
				// when not force touch, need do item container display
				simpleTouch = true;
				DisplayItemContainer();
			}
			else
			{
				DoChildClick();
			}
		}
		else
		{
			DoChildClick();
		}
	}

	private void DoChildClick()
	{
		// Cleared first so the subclass OnClickButton does not return early on its simpleTouch
		// check.
		simpleTouch = false;

		SelectMapPopUpButton mapButton = this as SelectMapPopUpButton;
		if(mapButton != null)
		{
			mapButton.OnClickButton();
		}
		else
		{
			OnClickButton();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		over = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		over = false;
	}
	#endregion

	#region control tweener

	private void Update()
	{
		if(!supportsForceTouch)
		{
			return;
		}

		if(down)
		{
			NativeTouchExtraData extraData = ForceTouchPlugin.GetTouchExtraData(touchId);
			// The display flag stops the container from reopening every frame while the press is
			// held.
			if(extraData.force > 1.0f && !display)
			{
				display = true;
				DisplayItemContainer();
			}
		}
	}
	#endregion

	protected virtual void OnDestroy()
	{
		// Restores gesture input in case the button is destroyed while its menu is open.
		EasyTouch.instance.enable = true;
	}
}

/// <summary>
/// Sits on each menu item and forwards pointer enter and exit, with the item's fixed index, to the
/// owning button's callbacks.
/// </summary>
public class ForceTouchItemGo : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private int _index;
	private ForceTouchButtonBase _forceTouchButton;

	private UnityAction<int> _onPointerEnterAction;
	private UnityAction<int> _onPointerExitAction;

	/// <summary>
	/// Init the specified button with pointer index and action
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="index">Index.</param>
	/// <param name="pointerEnter">Pointer enter.</param>
	/// <param name="pointerExit">Pointer exit.</param>
	public void InitItem(ForceTouchButtonBase button, int index, UnityAction<int> pointerEnter, UnityAction<int> pointerExit)
	{
		_forceTouchButton = button;
		_index = index;

		_onPointerEnterAction = pointerEnter;
		_onPointerExitAction = pointerExit;
	}

	#region IPointer
	public void OnPointerEnter(PointerEventData eventData)
	{
		// Both callbacks stay null until InitItem runs.
		if(_onPointerEnterAction != null)
		{
			_onPointerEnterAction(_index);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(_onPointerExitAction != null)
		{
			_onPointerExitAction(_index);
		}

	}
	#endregion
}
