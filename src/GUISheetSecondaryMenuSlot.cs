/*
 * A clickable entry of the secondary menu that holds its entry index and name. Its text colour
 * follows chosen over highlighted over inactive, and a left click asks the sheet's current
 * secondary menu to move to this entry.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class GUISheetSecondaryMenuSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public int ID;

	public string showName;

	public Image imgSlot;

	public TextMeshProUGUI txtSlot;

	[SerializeField]
	private Color activeTextColor;

	[SerializeField]
	private Color highlightTextColor;

	[SerializeField]
	private Color unactiveTextColor;

	[SerializeField]
	private bool isChoosed;

	[SerializeField]
	private bool isHighlight;

	public void SetChoosed(bool _isChoosed)
	{
		isChoosed = _isChoosed;
		if (isChoosed)
		{
			txtSlot.color = activeTextColor;
		}
		else if (isHighlight)
		{
			txtSlot.color = highlightTextColor;
		}
		else
		{
			txtSlot.color = unactiveTextColor;
		}
	}

	public void SetHighlight(bool _isHighlight)
	{
		isHighlight = _isHighlight;
		if (isChoosed)
		{
			txtSlot.color = activeTextColor;
		}
		else if (isHighlight)
		{
			txtSlot.color = highlightTextColor;
		}
		else
		{
			txtSlot.color = unactiveTextColor;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		// In the fixed menu, the click jumps straight to this entry, using the index difference as
		// the sign.
		if (!GUIManager.GUISheet.secondaryMenu.isScroller)
		{
			GUIManager.GUISheet.secondaryMenu.MoveCategory(ID - GUIManager.GUISheet.secondaryMenu.actualCatIndex);
			return;
		}
		int diff = ID - GUIManager.GUISheet.secondaryMenu.actualCatIndex;
		if (diff == 0)
		{
			return;
		}
		// The scroller moves only one step per click. A neighbour is approached directly, and the
		// last entry clicked while at entry 0 counts as the previous one. Any other target steps
		// forward; with 5 entries at index 4, clicking entry 0 gives diff -4 and the forward step
		// lands on it.
		if (Mathf.Abs(diff) == 1)
		{
			if (diff > 0)
			{
				GUIManager.GUISheet.secondaryMenu.WantNextCategory();
			}
			else
			{
				GUIManager.GUISheet.secondaryMenu.WantPreviousCategory();
			}
		}
		else if (ID == GUIManager.GUISheet.secondaryMenu.dataStrings.Count - 1 && GUIManager.GUISheet.secondaryMenu.actualCatIndex == 0)
		{
			GUIManager.GUISheet.secondaryMenu.WantPreviousCategory();
		}
		else
		{
			GUIManager.GUISheet.secondaryMenu.WantNextCategory();
		}
	}

	internal void Init(string _name, int _id)
	{
		ID = _id;
		showName = _name;
		txtSlot.text = showName;
	}

	/// <summary>
	/// Copies only the name and ID, not the chosen or highlighted state.
	/// </summary>
	internal void Init(GUISheetSecondaryMenuSlot sl)
	{
		Init(sl.showName, sl.ID);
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
