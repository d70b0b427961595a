/*
 * Runs the stash sheet: choosing it runs BaseChoose and then shows the shared stashArea. That same
 * area is also what the sheet returns as its inventory counterpart.
 */
using UnityEngine;
public class GUISheetStash : GUISheetBasePrimaryManagerWithSelectableArea
{
    public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
    {
        return GUISheetBasePrimaryManager.Category.Stash;
    }
    public override IGUISheetSelectableArea GetRightAreaForInventory()
    {
        return GUIManager.GUISheet.stashArea;
    }
    public override void Load()
    {
    }
    public override void OnUnchoose()
    {
    }
    public override void Choose()
    {
        BaseChoose();
        GUIManager.GUISheet.stashArea.gameObject.SetActive(value: true);
    }
}
