/*
 * Implements a scrollable table of stash slots for every hideout known to NetSyncManagerHideout.
 * Only slots of the player's own hideout whose item type passes the filter are shown. allSlots
 * holds one slot per stash item, added in content order, so each hideout forms a contiguous block.
 * CreateSlot renumbers slot ids after each insert. HideoutStash_StashChanged applies a single item
 * change: it creates or removes the slot, recounts the lock slots, refreshes the lock flags and
 * reapplies the filter. ActualizeSlots rebuilds everything by replaying each item through
 * HideoutStash_StashChanged. Add and delete requests are sent to NetSyncManagerHideout, and this
 * table is not changed at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
public class GUISheetScrollItemTableStash : GUISheetScrollItemTable
{
    [SerializeField]
    [Header("GUISheetScrollItemTableStash")]
    public TextMeshProUGUI txtCapacityValue;
    public List<SlotStash> allSlots;
    private void Update()
    {
        BaseUpdateElement();
        FixedUpdateScroll();
        // One decimal place on each side, for example 12.345 and 50 give "12.3 / 50.0".
        txtCapacityValue.text = Character.myHideout.stash.actualWeight.ToString("#0.0") + " / " + Character.myHideout.stash.capacityWeight.ToString("#0.0");
        // The text turns red once the actual weight reaches or passes capacity.
        txtCapacityValue.text = ((Character.myHideout.stash.actualWeight < Character.myHideout.stash.capacityWeight) ? txtCapacityValue.text : SpriteDatabase.GetRedText(txtCapacityValue.text));
    }
    public override void AddItem(BaseItem _item)
    {
        // Sends the request with the id of the drag source slot.
        NetSyncManagerHideout.Instance.Action_Stash_AddItem(_item, wasUsedForBuilding: false, deleteItemFromInventory: false, DDManager.sourceSlot.id);
    }
    public override bool DeleteItem(uint _slotID, int _countItem)
    {
        if (_slotID >= allSlots.Count)
        {
            return false;
        }
        // The request carries the amount asked for, _countItem, not the slot's full stack.
        BaseItem baseItem = allSlots[(int)_slotID].item.Clone(true);
        baseItem.actualStockCount = _countItem;
        // During a drag, a delete for an item other than the dragged one is refused.
        if (DDManager.draggedItem != null && DDManager.draggedItem.id != baseItem.id)
        {
            return false;
        }
        NetSyncManagerHideout.Instance.Action_Stash_DeleteItem(baseItem, _slotID);
        return true;
    }
    public override void Deselect()
    {
        base.gameObject.SetActive(false);
        isSelected = false;
        // Leaving this table while the Stash sheet is active shows stashArea again and clears its
        // slot highlight.
        if (GUIManager.GUISheet.actualManager != null && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Stash)
        {
            GUIManager.GUISheet.stashArea.gameObject.SetActive(true);
            if (GUIManager.GUISheet.stashArea.selectedSlot != null)
            {
                GUIManager.GUISheet.stashArea.selectedSlot.SetSelected(_IsSelected: false);
            }
        }
        GUISheetItemDetail.Hide();
        GUISheetSelectableManager.Instance.actualSelectableArea = null;
    }
    public override void LockSlot(uint _slotID)
    {
    }
    public override void UnlockSlot(uint _slotID)
    {
        Hideout hideout = Character.myHideout;
        if (!(hideout == null))
        {
            // Unlocking the slot and refreshing the lock flags both happen under the hideout's
            // threadLock.
            lock (hideout.threadLock)
            {
                hideout.stash.UnlockSlot(_slotID);
                ActualizeLockStatusOfSlots(hideout);
            }
        }
    }
    /// <summary>
    /// Finds the first slot of the hideout, or 0 if there is none, and treats slot start+j as stash
    /// content index j. For example, if hideout B starts at slot 5, content index 2 maps to slot 7.
    /// That slot is locked unless the item is unlocked and available. Indexes past the end of
    /// allSlots are skipped.
    /// </summary>
    public void ActualizeLockStatusOfSlots(Hideout _hide)
    {
        int value = 0;
        for (int i = 0; i < allSlots.Count; i++)
        {
            if (allSlots[i].hideoutID == _hide.hideoutID)
            {
                value = i;
                break;
            }
        }
        for (int j = 0; j < _hide.stash.content.Count; j++)
        {
            int slotIndex = value + j;
            if (slotIndex < allSlots.Count)
            {
                allSlots[value + j].Lock(!_hide.stash.IsItemUnlockAndAvailable((uint)j));
            }
        }
    }
    public override bool IsFreeSpaceForItem(BaseItem _item)
    {
        if (Character.myHideout == null)
        {
            return false;
        }
        return Character.myHideout.stash.IsEnoughPlaceForItem(_item);
    }
    public override void Load()
    {
        // Rebuilds the placeholder slots, one per grid cell: 6 rows by 5 columns gives 30.
        for (int i = 0; i < fakeSlots.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(fakeSlots[i].gameObject);
        }
        fakeSlots.Clear();
        for (int j = 0; j < rows * columns; j++)
        {
            Transform transform = UnityEngine.Object.Instantiate(fakeSlotPrefab);
            transform.SetParent(elementGrid.transform);
            transform.localScale = Vector3.one;
            fakeSlots.Add(transform);
        }
        ActualizeSlots(HideoutStash.ChangeAction.Load);
    }
    public void ActualizeSlots(HideoutStash.ChangeAction action)
    {
        // Every existing slot is destroyed first, so replaying all items cannot duplicate slots.
        CleanSlots();
        foreach (KeyValuePair<uint, Hideout> allHideout in NetSyncManagerHideout.Instance.allHideouts)
        {
            for (int i = 0; i < allHideout.Value.stash.content.Count; i++)
            {
                HideoutStash_StashChanged(action, allHideout.Value, (uint)i);
            }
        }
    }
    public void HideoutStash_StashChanged(HideoutStash.ChangeAction action, Hideout hideout, uint _indexItem)
    {
        // The item is read before the switch, so _indexItem must be a valid content index for
        // every action.
        int index = (int)_indexItem;
        BaseItem item = hideout.stash.content[index];
        switch (action)
        {
            case HideoutStash.ChangeAction.Load:
                // During a full load, interior items are also pushed to the decorate table.
                if (item.type == BaseItem.Type.HideoutInterior)
                {
                    GUIManager.GUIDecorate.itemTable.ActualizeStashItems(HideoutStash.ChangeAction.Add, hideout, (HideoutInterior)item);
                }
                CreateSlot(item, (uint)index, hideout.hideoutID);
                hideout.stash.RecountAllLockSlots(index, becauseOfRemove: false);
                ActualizeLockStatusOfSlots(hideout);
                Filter(myFType);
                break;
            case HideoutStash.ChangeAction.Add:
                CreateSlot(item, (uint)index, hideout.hideoutID);
                hideout.stash.RecountAllLockSlots(index, becauseOfRemove: false);
                ActualizeLockStatusOfSlots(hideout);
                Filter(myFType);
                break;
            case HideoutStash.ChangeAction.Remove:
                if (DDManager.inDrag)
                {
                    // The drag source id is recounted so it still points at the same slot after
                    // this removal shifts indexes.
                    DDManager.sourceSlot.id = (uint)hideout.stash.GetRecountLockSlot(index, (int)DDManager.sourceSlot.id, true);
                }
                // The slot is unlocked before it is removed and the lock slots are recounted.
                hideout.stash.UnlockSlot((uint)index);
                // The item detail is cleared only when the shared detail instance is this sheet's
                // own.
                if (GUISheetItemDetail.Instance == GUIManager.GUISheet.itemDetail)
                {
                    GUISheetItemDetail.Show(null);
                }
                RemoveSlot(index);
                hideout.stash.RecountAllLockSlots(index, becauseOfRemove: true);
                ActualizeLockStatusOfSlots(hideout);
                Filter(myFType, isFilterBecauseOfRemoveSlot: true);
                break;
            case HideoutStash.ChangeAction.Update:
                allSlots[index].item = hideout.stash.content[index];
                hideout.stash.UnlockSlot((uint)index);
                ActualizeLockStatusOfSlots(hideout);
                break;
            case HideoutStash.ChangeAction.ChangeLock:
                ActualizeLockStatusOfSlots(hideout);
                // Interior items also refresh the decorate table's lock flags.
                if (index < hideout.stash.content.Count && hideout.stash.content[index].type == BaseItem.Type.HideoutInterior)
                {
                    GUIManager.GUIDecorate.itemTable.ActualizeLockStatusOfItems(hideout);
                }
                break;
        }
    }
    private void CleanSlots()
    {
        scrollBar.Init(rows, 82f, elementGrid.spacing.y);
        for (int i = 0; i < allSlots.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(allSlots[i].gameObject);
        }
        allSlots.Clear();
        slots.Clear();
    }
    public override void CheckFilterOnSlot(int _indexSlot)
    {
        if (Character.myHideout == null)
        {
            return;
        }
        // Stash weight is recalculated on every filter check.
        Character.myHideout.stash.ActualizeCapacityWeight();
        // A slot must have an allowed item type and belong to the player's hideout. Shown slots
        // are collected in slots.
        if (myAvailableItemTypes.Contains(allSlots[_indexSlot].item.type) && allSlots[_indexSlot].hideoutID == Character.myHideout.hideoutID)
        {
            slots.Add(allSlots[_indexSlot]);
            allSlots[_indexSlot].SetActive(active: true);
        }
        else
        {
            allSlots[_indexSlot].SetActive(active: false);
        }
    }
    public override Slot GetAllSlots(int index)
    {
        if (index >= 0 && index < allSlots.Count)
        {
            return allSlots[index];
        }
        return null;
    }
    /// <summary>
    /// Unlike the int overload, this has no range check, so index must be below CountAllSlots.
    /// </summary>
    public override Slot GetAllSlots(uint index)
    {
        return allSlots[(int)index];
    }
    public override int CountAllSlots()
    {
        return allSlots.Count;
    }
    public override void RemoveAtAllSlots(int index)
    {
        if (index >= 0 && index < allSlots.Count)
        {
            allSlots.RemoveAt(index);
        }
    }
    public override void InsertAllSlots(int index, Slot _sl)
    {
        allSlots.Insert(index, (SlotStash)_sl);
    }
    public SlotStash CreateSlot(BaseItem _item, uint _indexPosition, uint _hideoutID)
    {
        Transform transform = UnityEngine.Object.Instantiate(slotPrefab);
        SlotStash component = transform.GetComponent<SlotStash>();
        component.Initialize(_item, _indexPosition, this, GUIManager.GUISheet.inventoryArea, _isDragable: true, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, true);
        component.hideoutID = _hideoutID;
        transform.SetParent(elementGrid.transform);
        // The sibling index and the list position both match the content index. Ids are then
        // renumbered so each id equals its list index. For example, inserting at 2 among 4 slots
        // moves the old slots 2 and 3 to ids 3 and 4.
        transform.SetSiblingIndex((int)_indexPosition);
        transform.localScale = Vector3.one;
        InsertAllSlots((int)_indexPosition, component);
        for (uint slotIndex = 0u; slotIndex < CountAllSlots(); slotIndex++)
        {
            GetAllSlots(slotIndex).id = slotIndex;
        }
        return component;
    }
    public override bool CanPointExit()
    {
        return true;
    }
}
