/*
 * Base for tabs shown beside the inventory area. Secondary menu entries and filters both come from
 * GUISheet.FilterTypeOrder, so entry i selects filter i. Subclasses implement Choose and can call
 * BaseChoose for the shared setup.
 */
using System.Collections.Generic;

public abstract class GUISheetBasePrimaryManagerWithSelectableArea : GUISheetBasePrimaryManager
{
	public abstract IGUISheetSelectableArea GetRightAreaForInventory();

	public override void SetSecondaryCategory(int newIndex)
	{
		GUIManager.GUISheet.Filter(GUISheet.FilterTypeOrder[newIndex], false);
	}

	public override List<string> GetStringsForSecMenu()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < GUISheet.FilterTypeOrder.Length; i++)
		{
			// The label key is the prefix plus the filter's enum name.
			list.Add(StringsManager.Get("GUISheet_Filter_" + GUISheet.FilterTypeOrder[i].ToString()));
		}
		return list;
	}

	public void BaseChoose()
	{
		// Linked before the inventory area is selected, so moving right from the inventory reaches
		// this tab's area.
		GUIManager.GUISheet.inventoryArea.rightArea = this.GetRightAreaForInventory();
		GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea, 0);
		GUIManager.GUISheet.Filter(GUISheet.FilterType.All, false);
		base.gameObject.SetActive(true);
	}

	public override void Unchoose()
	{
		GUISheetSelectableManager.ChangeSelectedArea(null, -50);
		base.gameObject.SetActive(false);
		GUIManager.GUISheet.inventoryArea.gameObject.SetActive(false);
		GUISheetItemDetail.Hide();
		// Subclass cleanup runs after the tab, the inventory and the detail panel are hidden.
		this.OnUnchoose();
	}

	public abstract void OnUnchoose();
}
