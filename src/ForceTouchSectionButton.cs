/*
 * Section button on which a tap runs the callback given to InitForceButton and a firm press opens
 * a preview window for the section. Its tap override never opens an item container.
 * DisplayItemContainer opens the preview and immediately resets the button state. The preview
 * prefab is loaded from Resources on first use and cached.
 */
using UnityEngine;

public class ForceTouchSectionButton : ForceTouchButtonBase
{
	private const string PreviewWindowPrefPath = "Window/SectionPreviewWindow";

	private int _sectionId;
	private GameObject _previewWindowPref;

	public UnityEngine.Events.UnityAction OnClickSectionButton { get; private set; }

	public GameObject PreviewWindowPref 
	{ 
		get
		{
			if(this._previewWindowPref != null)
			{
				return _previewWindowPref;
			}

			// The prefab is cached after the first successful load; if Resources.Load returns
			// null, the next read tries again.
			return _previewWindowPref ??(_previewWindowPref = Resources.Load<GameObject>(PreviewWindowPrefPath));
		} 
	}

	public void InitForceButton(int sectionId, UnityEngine.Events.UnityAction onClickAction)
	{
		_sectionId = sectionId;
		OnClickSectionButton = onClickAction;
	}

	protected override void OnClickButton()
	{
		if(simpleTouch)
		{
			return;
		}

		if(CurIndex == NotSelectedIndexFlag)
		{
			HideItemContainer();
			return;
		}

		DisplayPreview();

		HideItemContainer();

		base.OnClickButton();
	}

	/// <summary>
	/// when simple tap this button, jump to the scene
	/// </summary>
	protected override void OnSimpleClick()
	{
		// Set so the button's own onClick for this same tap returns early instead of running
		// OnClickButton.
		simpleTouch = true;
		if(OnClickSectionButton != null)
		{
			OnClickSectionButton();
		}
	}

	/// <summary>
	/// Display preview window
	/// </summary>
	protected override void DisplayItemContainer()
	{
		DisplayPreview();
		// InitButton also clears the down flag, so Update stops polling force and a held press
		// does not reopen the preview.
		InitButton();
	}

	protected override void HideItemContainer()
	{
		base.HideItemContainer();
	}

	#region ForceTouchItemGo
	protected override void ItemOnPointerEnter(int index)
	{
		base.ItemOnPointerEnter(index);

		Debug.Log("enter " + index);
	}

	protected override void ItemOnPointerExit(int index)
	{
		base.ItemOnPointerExit(index);
		Debug.Log("exit " + index);
	}
	#endregion

	private void DisplayPreview()
	{
		DalneLio.Magnetism.AudioManager.Instance.PlayPanelSound(true);
		// The callback passes this button's section id into the new window's view.
		DalneLio.Magnetism.DisplayUtil.OpenWindow(PreviewWindowPref, (go) => {
			go.GetComponent<DalneLio.Magnetism.SectionPreviewWindowView>().InitView(_sectionId);
		}, 0.2f);
	}
}
