/*
 * Stash slot. Pressing A on a stack of 5 or more opens the slider toward the inventory, while a
 * smaller stack sends a one-unit copy of the item to the hideout's stash delete action.
 * IsInteractiveWithPressA requires the slot to be draggable and, for stacks under 5, room in the
 * character's inventory for one item. OnChangeItem shows and sets the smell icon for gear.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotStash : Slot
{
    public Image imgSmell;

    public uint hideoutID;

    public int indexFromSource;

    public override void ActionAfterPressA()
    {
        if (item != null && IsInteractiveWithPressA())
        {
            if (item.actualStockCount >= 5)
            {
                DDManager.ShowSlider(this, GUIManager.GUISheet.inventoryArea);
            }
            else
            {
                // The count of 1 is set on the clone, not on the slot's item, so the request
                // covers one unit at this slot's id.
                BaseItem baseItem = item.Clone(true);
                baseItem.actualStockCount = 1;
                NetSyncManagerHideout.Instance.Action_Stash_DeleteItem(baseItem, id);
            }
        }
    }

    public override void ActionAfterPressY()
    {
    }

    public override void ActionAfterPressX()
    {
    }

    public override void OnButtonDown()
    {
        if (DDManager.inDrag || item == null)
        {
            return;
        }
        // Without interactivity no prompt is registered, so a full inventory or a slot that cannot
        // be dragged gives no A action.
        if (IsInteractiveWithPressA())
        {
            if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Stash_move", WantInteractWithSlotA))
            {
                WantInteractWithSlotA();
            }
        }
    }

    public override bool IsInteractiveWithPressA()
    {
        // item is read below without a null check; callers check it first.
        if (!isDragable)
        {
            return false;
        }
        // A stack of 5 or more skips the room check because it goes through the slider. For
        // example, 7 items are always interactive, while 3 items need room for one.
        if (item.actualStockCount >= 5)
        {
            return true;
        }
        return Character.IsEnoughPlaceForItem(item, 1);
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
        imgSmell.gameObject.SetActive(gear != null);
        if (!(gear != null))
        {
            return;
        }
        // Odour as a percent of SMELL_POTENTIAL picks the icon: up to 20 none, up to 60 small, up
        // to 90 medium, and above that large.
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
