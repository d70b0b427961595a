/*
 * Slot for an item lying in the fireplace. Press A asks NetSyncManagerFireplace to remove the item
 * at this slot's id, and is offered only while the player's fireplace exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotFireplace : Slot
{
    #region public

    public Image imgFire;

    #endregion

    #region public

    public override void ActionAfterPressA()
    {
        NetSyncManagerFireplace.Instance.Action_DeleteItem(this.id);
    }

    public override void ActionAfterPressX()
    {

    }

    public override void ActionAfterPressY()
    {

    }

    public override bool IsInteractiveWithPressA()
    {
        if (NetSyncManagerFireplace.myFireplace == null) return false;

        return true;
    }

    #endregion

    /// <summary>
    /// Drags and empty slots are skipped; the help label is Fireplace_returnitem.
    /// </summary>
    public override void OnButtonDown()
    {
        if (DDManager.inDrag) return;

        if (this.item != null && KeyManager.GetButtonDown("GUISheetSlotPressA", "Fireplace_returnitem", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
        {
            this.WantInteractWithSlotA();
        }
    }

    public override void OnChangeItem()
    {

    }
}
