/*
 * Base for tabs with no inventory area. Secondary entries and filters come from
 * GUISheet.FilterCraftingTypeOrder, so entry i selects filter i. Choose selects the crafting area,
 * filters to crafting items and clears the detail panel before the subclass's OnChoose runs;
 * Unchoose undoes this before OnUnchoose.
 */
using System.Collections.Generic;

public abstract class GUISheetBasePrimaryManagerWithSelectableAreaWithoutInv : GUISheetBasePrimaryManager
{
	public abstract void OnChoose();

	public abstract void OnUnchoose();

	public override void SetSecondaryCategory(int newIndex)
	{
		GUIManager.GUISheet.Filter(GUISheet.FilterCraftingTypeOrder[newIndex], false);
	}

	public override List<string> GetStringsForSecMenu()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < GUISheet.FilterCraftingTypeOrder.Length; i++)
		{
			list.Add(StringsManager.Get("GUISheet_Filter_" + GUISheet.FilterCraftingTypeOrder[i].ToString()));
		}
		return list;
	}

	public override void Choose()
	{
		GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.craftingArea, 0);
		GUIManager.GUISheet.Filter(GUISheet.FilterType.CraftingItem, false);
		base.gameObject.SetActive(true);
		GUISheetItemDetail.Show(null);
		this.OnChoose();
	}

	public override void Unchoose()
	{
		GUISheetSelectableManager.ChangeSelectedArea(null, -50);
		base.gameObject.SetActive(false);
		GUISheetItemDetail.Hide();
		this.OnUnchoose();
	}
}
