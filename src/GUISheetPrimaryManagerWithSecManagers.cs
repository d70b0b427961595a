using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Primary category made of pages (statuses, character, diary). The secondary menu lists the
/// pages in the order of secondaryManagers, and its index picks the page shown.
/// </summary>
public class GUISheetPrimaryManagerWithSecManagers : GUISheetBasePrimaryManager
{
	public GUISheetBasePrimaryManager.Category primaryCategory;

	public List<GUISheetBaseSecondaryManager> secondaryManagers = new List<GUISheetBaseSecondaryManager>();

	[Header("CantTouchThis")]
	public int actualSecIndex;

	public GUISheetBaseSecondaryManager actualSecondaryManager;

	public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
	{
		return primaryCategory;
	}

	/// <summary>
	/// Loads every page once and hides it. With no pages listed, the child pages are taken in
	/// hierarchy order, inactive ones included.
	/// </summary>
	public override void Load()
	{
		if (secondaryManagers.Count == 0)
		{
			secondaryManagers.AddRange(GetComponentsInChildren<GUISheetBaseSecondaryManager>(true));
		}
		for (int i = 0; i < secondaryManagers.Count; i++)
		{
			secondaryManagers[i].Load();
			secondaryManagers[i].Hide();
		}
		actualSecondaryManager = null;
	}

	/// <summary>
	/// The secondary menu starts at its first entry, so the first page is shown (if there is one).
	/// </summary>
	public override void Choose()
	{
		base.gameObject.SetActive(true);
		if (secondaryManagers.Count != 0)
		{
			SetSecondaryCategory(0);
		}
	}

	public override void Unchoose()
	{
		GUISheetSelectableManager.ChangeSelectedArea(null, -50);
		if (actualSecondaryManager != null)
		{
			actualSecondaryManager.Hide();
			actualSecondaryManager = null;
		}
		base.gameObject.SetActive(false);
	}

	public override List<string> GetStringsForSecMenu()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < secondaryManagers.Count; i++)
		{
			list.Add(secondaryManagers[i].GetTitle());
		}
		return list;
	}

	/// <summary>
	/// Clears the selection, hides the shown page and shows the page at newIndex, which must be in
	/// range. A page with a list selects it again in its Show.
	/// </summary>
	public override void SetSecondaryCategory(int newIndex)
	{
		GUISheetSelectableManager.ChangeSelectedArea(null, -50);
		if (actualSecondaryManager != null)
		{
			actualSecondaryManager.Hide();
		}
		actualSecIndex = newIndex;
		actualSecondaryManager = secondaryManagers[newIndex];
		actualSecondaryManager.Show();
	}
}
