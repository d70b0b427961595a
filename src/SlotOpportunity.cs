/*
 * Item slot in the opportunity table whose confirm press picks its item through the opportunity
 * manager. The X and Y actions and item changes do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotOpportunity : Slot
{

  public override void ActionAfterPressA()
  {
    // Presses on an unselected slot are ignored.
    if (this.isSelected)
      GUIManager.GUIConversation.opportunityManager.ChooseItem();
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
    if (IsInteractiveWithPressA() && KeyManager.GetButtonDown("GUISheetSlotPressA", "Conversation_ChooseItem", new HelpManager.ActionOnClickHelp(WantInteractWithSlotA)))
      WantInteractWithSlotA();
  }

  public override void OnChangeItem()
  {
  }
}
