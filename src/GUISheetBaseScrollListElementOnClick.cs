using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Row chosen by a left click. The pointer over the row only enables the list's wheel scrolling.
/// </summary>
public abstract class GUISheetBaseScrollListElementOnClick : GUISheetBaseScrollListElement
{
	public Image iconImg;

	/// <summary>
	/// Called after the selection state and background have changed.
	/// </summary>
	protected abstract void OnSelect(bool selected);

	/// <summary>
	/// Swaps the background between the selected and unactive sprites; backgroundImg may be null.
	/// </summary>
	public override void SetSelected(bool _selected)
	{
		_isSelected = _selected;
		if (backgroundImg != null)
		{
			backgroundImg.sprite = _isSelected ? selectedElementSprite : unactiveElementSprite;
		}
		OnSelect(_isSelected);
	}

	/// <summary>
	/// Ends every SetData: the row is shown at full size with the background of its current
	/// selection state.
	/// </summary>
	protected void BaseSetData()
	{
		transform.localScale = Vector3.one;
		SetSelected(_isSelected);
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left && myScroll != null)
		{
			myScroll.ChooseElementOnClick(this);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (myScroll != null)
		{
			myScroll.isOnEnter = true;
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (myScroll != null)
		{
			myScroll.isOnEnter = false;
		}
	}
}
