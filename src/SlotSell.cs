/*
 * Slot in the sell area. Pressing A while no drag is in progress and while the slot holds an item
 * asks the sell area to remove one unit at this slot's id. OnChangeItem shows the smell icon only
 * for gear and sets its sprite from odour as a percentage of SMELL_POTENTIAL.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotSell : Slot
{
    public uint itemIndexInventory;

    public Image imgSmell;

    public override void ActionAfterPressA()
    {
        GUIManager.GUISheet.sellArea.DeleteItem(id, 1);
    }

    public override void ActionAfterPressX()
    {
    }

    public override void ActionAfterPressY()
    {
    }

    public override bool IsInteractiveWithPressA()
    {
        // Always true; the item and drag checks are made in OnButtonDown instead.
        return true;
    }

    public override void OnButtonDown()
    {
        if (!DDManager.inDrag && item != null && KeyManager.GetButtonDown("GUISheetSlotPressA", "Sell_sellItem", WantInteractWithSlotA))
        {
            WantInteractWithSlotA();
        }
    }

    public override void OnChangeItem()
    {
        Gear gear;
        if (item != null)
        {
            if (item.type == BaseItem.Type.Gear)
            {
                gear = (Gear)item;
            }
            else
            {
                gear = null;
            }
        }
        else
        {
            gear = null;
        }
        // The icon is hidden for non-gear items and empty slots, and the method returns before any
        // sprite is chosen.
        imgSmell.gameObject.SetActive(gear != null);
        if (!(gear != null))
        {
            return;
        }
        // Same bands as the other slots: up to 20 percent shows no icon, up to 60 small, up to 90
        // medium, and above that large. For example, 95 percent gets the large icon.
        float num = gear.actualOdor * 100f / Gear.SMELL_POTENTIAL;
        if (num <= 20f)
        {
            imgSmell.sprite = SpriteDatabase.Empty;
        }
        else if (num <= 60f)
        {
            imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_S;
        }
        else if (num <= 90f)
        {
            imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_M;
        }
        else
        {
            imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_L;
        }
    }
}
