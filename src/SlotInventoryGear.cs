/*
 * Equipment slot in the inventory. Pressing A while no drag is in progress removes the bag or gear
 * in the slot, then reloads the slot's area. OnChangeItem keeps the item as gearItem only when it
 * is Gear and shows the smell icon only then. OnGearUpdate picks that icon from the gear's odour
 * as a percentage of Gear.SMELL_POTENTIAL.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotInventoryGear : Slot
{
    public Image smellIcon;

    public Gear gearItem;

    public override void OnButtonDown()
    {
        if (DDManager.inDrag)
        {
            return;
        }
        if (item == null)
        {
            return;
        }
        if (item.type == BaseItem.Type.Bag)
        {
            if (KeyManager.GetButtonDown("GUISheetSlotPressA", "InventoryGear_takeoff", WantInteractWithSlotA))
            {
                WantInteractWithSlotA();
            }
        }
        else if (item.type == BaseItem.Type.Gear)
        {
            if (KeyManager.GetButtonDown("GUISheetSlotPressA", "InventoryGear_undress", WantInteractWithSlotA))
            {
                WantInteractWithSlotA();
            }
        }
        else if (item.type == BaseItem.Type.SleepingBag && KeyManager.GetButtonDown("GUISheetSlotPressA", "InventoryGear_undress", WantInteractWithSlotA))
        {
            WantInteractWithSlotA();
        }
    }

    public override void ActionAfterPressA()
    {
        if (item != null)
        {
            if (item.type == BaseItem.Type.Bag)
            {
                // The bag index is the slot id minus 4. For example, slot 5 removes bag 1.
                Character.DeleteBag(id - 4, true);
                // The area is reloaded so the slots reflect the removed item.
                myArea.Load();
            }
            else if (item.type == BaseItem.Type.Gear)
            {
                Character.DeleteGear((Gear)item, true);
                myArea.Load();
            }
        }
    }

    public override void ActionAfterPressY()
    {
    }

    public override void ActionAfterPressX()
    {
    }

    public override bool IsInteractiveWithPressA()
    {
        if (item != null && (item.type == BaseItem.Type.Bag || item.type == BaseItem.Type.Gear))
        {
            return true;
        }
        return false;
    }

    public override void OnChangeItem()
    {
        if (item != null)
        {
            if (item.type == BaseItem.Type.Gear)
            {
                gearItem = (Gear)item;
            }
            else
            {
                gearItem = null;
            }
        }
        else
        {
            // Clearing gearItem stops OnGearUpdate from changing the icon for non-gear or empty
            // slots.
            gearItem = null;
        }
        smellIcon.gameObject.SetActive(gearItem != null);
    }

    public void OnGearUpdate()
    {
        if (!(gearItem != null))
        {
            return;
        }
        // Odour is turned into a percent of SMELL_POTENTIAL. For example, 45 of 100 is 45, which
        // falls in the (20, 60] band and gets the small icon. Up to 20 shows no icon, up to 90 the
        // medium one, and above 90 the large one.
        float num = gearItem.actualOdor * 100f / Gear.SMELL_POTENTIAL;
        if (num <= 20f)
        {
            smellIcon.sprite = SpriteDatabase.Empty;
        }
        else if (num <= 60f)
        {
            smellIcon.sprite = SpriteDatabase.Instance.gearSmellIcon_S;
        }
        else if (num <= 90f)
        {
            smellIcon.sprite = SpriteDatabase.Instance.gearSmellIcon_M;
        }
        else
        {
            smellIcon.sprite = SpriteDatabase.Instance.gearSmellIcon_L;
        }
    }
}
