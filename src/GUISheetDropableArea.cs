/*
 * Shows or hides a drop target by toggling its image and whether its canvas group blocks raycasts,
 * with isShowed recording the current state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUISheetDropableArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public enum Type
	{
		Inventory,
		InventoryGear,
		Fireplace,
		Stash,
		ExchangeMy,
		ExchangeTogether,
		Shop,
		Sell,
		NOTHING,
		InventoryQuickSlot
	}

	public bool isShowed;

	public Type type;

	public Image imgDropArea;

	public CanvasGroup canvasGroup;

	public GUISheetBaseAreaWithItems myItemArea;

	public void ShowDropableArea()
	{
		if (isBindedAreaActive())
		{
			imgDropArea.enabled = true;
			canvasGroup.blocksRaycasts = true;
			isShowed = true;
		}
	}

	/// <summary>
	/// Hiding is unconditional, unlike showing, which depends on isBindedAreaActive.
	/// </summary>
	public void HideDropableArea()
	{
		imgDropArea.enabled = false;
		canvasGroup.blocksRaycasts = false;
		isShowed = false;
	}

	public bool isBindedAreaActive()
	{
		return false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}
}
