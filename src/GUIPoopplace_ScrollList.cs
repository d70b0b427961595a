/*
 * Scroll list of poop-place slots. Load gathers the slots from the grid. ActualizeSlots binds slot
 * i to GUIPoopplaceManager.usableItems[i], marks each slot usable or crossed out from the
 * inventory count, returns those flags and selects the first slot. The inventory operations
 * inherited from the base table are stubs or fixed answers, so the list cannot be edited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIPoopplace_ScrollList : GUISheetItemTable
{
    #region Load
    public override void Load()
    {
        // Inactive children are included, and hierarchy order gives each slot its index.
        slots = new List<Slot>(grid.GetComponentsInChildren<Slot>(true));
    }
    #endregion

    public void ActualizeSlots(out bool[] _hasPoopItems)
    {
        // The flags array is sized by usableItems, while the loop runs over slots and reads
        // usableItems[i] for each slot index.
        _hasPoopItems = new bool[GUIPoopplaceManager.usableItems.Count];
        for (var i = 0; i < slots.Count; i++)
        {
            slots[i].Initialize(GUIPoopplaceManager.usableItems[i],
                (UInt32)i, this, null, false, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, false);
            slots[i].OnChangeItem();
            // The null "no item" entry is always usable and never crossed.
            if (GUIPoopplaceManager.usableItems[i] == null)
            {
                _hasPoopItems[i] = true;
                slots[i].SetOpacity(1.0f);
                
                ((GUIPoopplace_Slot)slots[i]).imgCross.gameObject.SetActive(false);
            }
            else
            {
                if (Character.GetCountOfItemFromInventory(GUIPoopplaceManager.usableItems[i].id) > 0)
                {
                    slots[i].SetOpacity(1.0f);
                    ((GUIPoopplace_Slot)slots[i]).imgCross.gameObject.SetActive(false);
                   
                    _hasPoopItems[i] = true;
                }
                else
                {
                    // Opacity is 1 in every branch; only the cross image marks an item that is not
                    // held.
                    slots[i].SetOpacity(1.0f);
                    ((GUIPoopplace_Slot)slots[i]).imgCross.gameObject.SetActive(true);
                   
                    _hasPoopItems[i] = false;
                }
            }
        }
        // Puts the cursor on the first slot, which is the empty entry.
        Select(0);
    }

    #region BaseAbstractionMethods
    /// <summary>
    /// LockSlot and the following overrides do nothing or return fixed values.
    /// </summary>
    public override void LockSlot(uint _slotID)
    {
    }

    public override void UnlockSlot(uint _slotID)
    {
    }

    public override bool IsFreeSpaceForItem(BaseItem _item)
    {
        return true;
    }

    public override GUISheetDropableArea.Type GetDropableType()
    {
        return GUISheetDropableArea.Type.ExchangeTogether;
    }

    public override void AddItem(BaseItem _item)
    {
    }

    public override bool DeleteItem(uint _slotID, int _countItem)
    {
        return false;
    }

    public override bool CanPointExit()
    {
        return false;
    }
    #endregion
}
