/*
 * Fills the rest screen's slots from GUIRestplaceManager.sleepingBags and reports which entries
 * can be picked. The other overrides make the list ignore drops, adds and deletes. Load must run
 * before ActualizeSlots so that slots is populated.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIRestplace_ScrollList : GUISheetItemTable
{
    public override void Load()
    {
        // Includes inactive children; hierarchy order decides each slot's index.
        this.slots = new List<Slot>(grid.GetComponentsInChildren<Slot>(true));
    }


    /// <summary>
    /// Slot i is bound to sleepingBags[i] and gets id i, which GUIRestplace_Slot uses to index
    /// hasSleepingBag. The flag array has one entry per bag, so the slot count must not exceed
    /// sleepingBags.Count.
    /// </summary>
    public void ActualizeSlots(out bool[] _hasSleepingBags)
    {
        _hasSleepingBags = new bool[GUIRestplaceManager.sleepingBags.Count];
        for (int i = 0; i < this.slots.Count; i++)
        {
            this.slots[i].Initialize(GUIRestplaceManager.sleepingBags[i],(uint) i,this,null, false, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, false);

            this.slots[i].OnChangeItem();
            // The null entry is always usable, and a bag is usable only if the inventory holds at
            // least one. Otherwise a cross is shown. Opacity stays 1 in every case.
            if (GUIRestplaceManager.sleepingBags[i] == null)
            {
                _hasSleepingBags[i] = true;
                this.slots[i].SetOpacity(1);
                ((GUIRestplace_Slot)this.slots[i]).imgCross.gameObject.SetActive(false);
            }
			else if (Character.GetCountOfItemFromInventory(GUIRestplaceManager.sleepingBags[i].id) > 0)
            {
                this.slots[i].SetOpacity(1);
                ((GUIRestplace_Slot)this.slots[i]).imgCross.gameObject.SetActive(false);
                _hasSleepingBags[i] = true;
            }
            else
            {
                this.slots[i].SetOpacity(1);
                ((GUIRestplace_Slot)this.slots[i]).imgCross.gameObject.SetActive(true);
                _hasSleepingBags[i] = false;
            }

        }
        // Selects the first, no-bag entry.
        this.Select(0);

    }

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
}
