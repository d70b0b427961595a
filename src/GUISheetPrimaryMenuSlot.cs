/*
 * A primary-category button whose sprite reflects its state, with chosen beating highlighted and
 * highlighted beating normal. Hovering toggles the highlight, and a left click opens its category
 * on the sheet.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUISheetPrimaryMenuSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public GUISheetBasePrimaryManager.Category primaryCategory;

	public Image imgSlot;

	[SerializeField]
	private Sprite spriteNormal;

	[SerializeField]
	private Sprite spriteHighlight;

	[SerializeField]
	private Sprite spriteChoosed;

	[SerializeField]
	private bool isChoosed;

	[SerializeField]
	private bool isHighlight;

	/// <summary>
	/// Unchoosing restores the normal sprite even if the pointer is still over the slot.
	/// </summary>
	public void SetChoosed(bool _isChoosed)
	{
		isChoosed = _isChoosed;
		if (isChoosed)
		{
			if (imgSlot != null)
			{
				imgSlot.sprite = spriteChoosed;
			}
		}
		else if (imgSlot != null)
		{
			imgSlot.sprite = spriteNormal;
		}
	}

	public void SetHighlight(bool _isHighlight)
	{
		isHighlight = _isHighlight;
		if (isChoosed)
		{
			if (imgSlot != null)
			{
				imgSlot.sprite = spriteChoosed;
			}
		}
		else if (isHighlight)
		{
			if (imgSlot != null)
			{
				imgSlot.sprite = spriteHighlight;
			}
		}
		else if (imgSlot != null)
		{
			imgSlot.sprite = spriteNormal;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			// The sheet switches category first, and only then does this slot mark itself chosen.
			GUIManager.GUISheet.SetPrimaryCategory(primaryCategory);
			SetChoosed(true);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		SetHighlight(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		SetHighlight(false);
	}
}
