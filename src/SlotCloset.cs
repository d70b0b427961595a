/*
 * One slot of the locker grid. It shows a clone of the locker's item together with a stealable
 * icon and a lock state, and it selects itself on hover. When polled as the selected slot, it
 * turns button presses into take, steal or take-all requests.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SlotCloset : Slot {
	
	public bool isStealable;
	public Image imgStealableIcon;
	public bool isLocked = false;

	public void Set(uint _id, BaseItem _item) {
        // The id is assigned first because CheckLocked looks this slot up by id in the locker's
        // lockedSlots.
        id = _id;
        if (_item != null)
        {

            SetStealable(_item.isStealable);
            Initialize(_item.Clone(true), _id, null, null, false, SpriteDatabase.SlotActive, SpriteDatabase.SlotActive, true);
            CheckLocked();
        }
        else {

			SetStealable(false);
            Initialize(null, _id, null, null, false, SpriteDatabase.SlotActive, SpriteDatabase.SlotActive, true);
            CheckLocked();
		}
		
	}

	public void SetStealable(bool _isStealable) {
		isStealable = _isStealable;
		imgStealableIcon.gameObject.SetActive(isStealable);
	}

	public override void OnPointerEnter(PointerEventData eventData) {


        // Hover selection works only in the Choosing phase, so the selection cannot move during a
        // steal.
        if (this.gameObject.activeSelf && GUIManager.GUICloset.actualPhase == GUIClosetManager.ClosetPhase.Choosing)
        {
            GUIManager.GUICloset.ChangeIndex(this.id); 
        }
                   
	}

    public override void OnPointerExit(PointerEventData eventData) {

	}
	public override void OnChangeItem() {
		if (item == null)
            SetStealable(false);
	}

    void CheckLocked()
    {
        if (NetSyncManagerLocker.myLocker != null && NetSyncManagerLocker.myLocker.lockedSlots.Contains(id))
        {
            Lock(true);
            isLocked = true;
        }
        else
        {
            Lock(false);
            isLocked = false;
        }
    }
	public override void ActionAfterPressA() {
		if (IsInteractiveWithPressA()) {
            // The request uses the local player's locker index, not this slot's id.
            NetSyncManagerLocker.Instance.Action_WantTakeItem(Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex);
		}
	}


    public override void ActionAfterPressX() {
        NetSyncManagerLocker.Instance.Action_WantTakeAll();
	}

    public override void ActionAfterPressY() {
		
	}

    public override bool IsInteractiveWithPressA() {
		// A locked slot or the Stealing phase blocks the A action.
		return !isLocked && GUIManager.GUICloset.actualPhase == GUIClosetManager.ClosetPhase.Choosing;
	}

    public override void OnButtonDown() {
		// Take-all is checked before the empty-slot return, so it also works from an empty slot.
		// The A action needs an item and an interactive slot, and only its prompt key differs
		// between stealable and plain items.
		if (KeyManager.GetButtonDown("GUISheetSlotPressX", "Coffer_takeAll", WantInteractWithSlotX)) WantInteractWithSlotX();
		if (item == null) return;


        if (IsInteractiveWithPressA())
        {
			if (isStealable) {
				if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Coffer_itemSteal", WantInteractWithSlotA)) {
					WantInteractWithSlotA();
				}
			} else {
				if (KeyManager.GetButtonDown ("GUISheetSlotPressA", "Coffer_itemTake", WantInteractWithSlotA)) {
					WantInteractWithSlotA ();
				}
			}
		}
	}
}
