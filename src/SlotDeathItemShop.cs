/*
 * Slot in the death item shop. Press A opens DDManager's amount slider toward the inventory area,
 * press A is always offered, and X and Y do nothing.
 */
using UnityEngine;

public class SlotDeathItemShop : Slot
{
    public override void ActionAfterPressA()
    {
        DDManager.ShowSlider(this, GUIManager.GUISheet.inventoryArea);
    }

    public override void ActionAfterPressX()
    {

    }

    public override void ActionAfterPressY()
    {

    }

    public override bool IsInteractiveWithPressA()
    {
        return true;
    }

    /// <summary>
    /// Drags and empty slots are skipped; the help label is Shop_buy.
    /// </summary>
    public override void OnButtonDown()
    {
        if (DDManager.inDrag) return;

        if (this.item != null && KeyManager.GetButtonDown("GUISheetSlotPressA", "Shop_buy", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
        {
            this.WantInteractWithSlotA();
        }
    }

    public override void OnChangeItem()
    {

    }
}
