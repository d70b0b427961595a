/// <summary>
/// Shop slot: pressing A while no drag is in progress and while it holds an item opens DDManager's
/// slider for this slot, with the inventory area as the other side; X and Y do nothing.
/// </summary>
public class SlotShop : Slot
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

    public override void OnButtonDown()
    {
        if (!DDManager.inDrag && item != null && KeyManager.GetButtonDown("GUISheetSlotPressA", "Shop_buy", WantInteractWithSlotA))
        {
            WantInteractWithSlotA();
        }
    }

    public override void OnChangeItem()
    {
    }
}
