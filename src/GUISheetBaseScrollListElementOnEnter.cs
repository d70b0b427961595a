using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Row selected by the pointer entering it; a left click then does what the confirm button does
/// (ActionAfterPressA). The click counts only on the selected row of a selected list.
/// </summary>
public abstract class GUISheetBaseScrollListElementOnEnter : GUISheetBaseScrollListElement
{
	public Image iconImg;

	public abstract void ActionAfterPressA();

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		if (myScroll != null && myScroll.isSelected && isSelected)
		{
			ActionAfterPressA();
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
