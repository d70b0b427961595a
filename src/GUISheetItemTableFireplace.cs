/*
 * Shows the player's fireplace contents in a fixed grid and turns drops, deletions and lock
 * changes into requests to NetSyncManagerFireplace instead of changing slots itself. Load gathers
 * the slots, then ActualizeSlots fills them from myFireplace and sets fire images, dragging and
 * locks according to InFire. Items flagged notForFire first go through a yes/no dialog, whose
 * StokeItemListener sends the add only on yes.
 */
using System.Collections.Generic;
using Game.Audio;
using UnityEngine;

public class GUISheetItemTableFireplace : GUISheetItemTable {
	#region implemented abstract members of GUISheetBaseAreaWithItems
	public override void Load() {
		// Passing true includes inactive Slot children, so hidden slots are collected too.
		slots = new List<Slot>(grid.GetComponentsInChildren<Slot> (true));
	}
	#endregion

	public void ActualizeSlots() {
		for (int i = 0; i < slots.Count; i++) {
			// The first countItems slots take the fireplace items in order, and the rest get no
			// item.
			if (i < NetSyncManagerFireplace.myFireplace.countItems) {
				slots[i].Initialize (NetSyncManagerFireplace.myFireplace.items[i], (uint)i, this, GUIManager.GUISheet.inventoryArea, true, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, true);
			}
			else {
				slots[i].Initialize (null, (uint)i, this, GUIManager.GUISheet.inventoryArea, true, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, true);
			}
		}
		
		// While burning, filled slots show the fire image and are marked not draggable, and empty
		// ones are marked draggable. When not burning, every slot is marked not draggable and its
		// lock follows whether lockedSlots holds its id.
		if (NetSyncManagerFireplace.myFireplace.InFire == true) {
			for (int i = 0; i < slots.Count; i++) {
				if (slots[i].item != null) {
					((SlotFireplace)slots[i]).imgFire.gameObject.SetActive(true);
                    slots[i].isDragable = false;
				}
				else {
					((SlotFireplace)slots[i]).imgFire.gameObject.SetActive(false);
                    slots[i].isDragable = true;
				}
		   }
		}
		else {
			for (int i = 0; i < slots.Count; i++) {
				SlotFireplace s = (SlotFireplace)slots[i];
				s.imgFire.gameObject.SetActive(false);
                s.isDragable = false;
                s.Lock(NetSyncManagerFireplace.myFireplace.lockedSlots.Contains(s.id));
			}
		}
	}

	#region implemented abstract members of GUISheetBaseAreaWithItems

	public override void LockSlot(uint _slotID) {
		NetSyncManagerFireplace.Instance.Action_WantLockSlot (_slotID);
	}
	
	public override void UnlockSlot(uint _slotID) {
		NetSyncManagerFireplace.Instance.Action_WantUnlockSlot (_slotID);
	}
	
	public override bool IsFreeSpaceForItem(BaseItem item) {
		if (NetSyncManagerFireplace.myFireplace != null) {
			// Checked under the fireplace's threadLock. An item fits only when the fireplace isn't
			// full and its firerate is nonzero, and with no fireplace nothing fits.
			lock (NetSyncManagerFireplace.myFireplace.threadLock) {
				if (NetSyncManagerFireplace.myFireplace.isFull == false && item.firerate != 0)
					return true;

				return false;
			}
		}

		return false;
	}

	public override GUISheetDropableArea.Type GetDropableType() {
		return GUISheetDropableArea.Type.Fireplace;
	}

	public override void AddItem (BaseItem _item) {
		// The source slot id is read now and stored in the listener, so a later Yes sends the id
		// the slot had when the item was dropped.
		if (_item.notForFire)
			GUIManager.CreateGUIDialogYesNo (StringsManager.Get("GUIDialog_AreYouSureToBurnItem"), new StokeItemListener (_item, DDManager.sourceSlot.id));
		else
			NetSyncManagerFireplace.Instance.Action_AddItem (_item, DDManager.sourceSlot.id, false);
	}

	public override bool DeleteItem(uint _slotID, int _countItem)
	{
		NetSyncManagerFireplace.Instance.Action_DeleteItem (_slotID);

		return false;
	}

	#endregion

	#region IPointerExitHandler implementation

	public override bool CanPointExit () {
		return true;
	}

	#endregion
}

public class StokeItemListener : GUIDialogManager.YesNoListener {
	public BaseItem item;
	public uint slotID;

	public StokeItemListener(BaseItem _item, uint _slotID)
	{
		this.item = _item;
		this.slotID = _slotID;
	}

	#region YesNoListener implementation
	
	public void onNo ()
	{
	}
	
	public void onYes ()
	{
		NetSyncManagerFireplace.Instance.Action_AddItem (item, slotID, true);
	}
	
	#endregion
}
