using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Strip of primary category buttons at the top of the sheet. Only the buttons of the categories
/// offered in the current context are shown, and the chosen one is marked.
/// </summary>
public class GUISheetPrimaryMenu : MonoBehaviour
{
	public List<GUISheetPrimaryMenuSlot> slots = new List<GUISheetPrimaryMenuSlot>();

	[Header("CantTouchThis")]
	public List<GUISheetBasePrimaryManager.Category> actualCategories;

	/// <summary>
	/// Shows the buttons of _categories, hides the others and clears their marks. With no buttons
	/// listed, the child buttons are taken, inactive ones included.
	/// </summary>
	public void InitMenu(List<GUISheetBasePrimaryManager.Category> _categories)
	{
		if (slots.Count == 0)
		{
			slots.AddRange(GetComponentsInChildren<GUISheetPrimaryMenuSlot>(true));
		}
		actualCategories = _categories;
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].SetChoosed(false);
			slots[i].SetHighlight(false);
			slots[i].gameObject.SetActive(actualCategories.Contains(slots[i].primaryCategory));
		}
	}

	/// <summary>
	/// Marks the button of _category as chosen and every other button as not chosen.
	/// </summary>
	public void Choose(GUISheetBasePrimaryManager.Category _category)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].SetChoosed(slots[i].primaryCategory == _category);
		}
	}
}
