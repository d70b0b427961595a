/*
 * Runs the quick slot panel: eight fixed quick slots, with slot 0 for a weapon, 1 and 2 for
 * usables and 3 to 7 for consumables, of which slots holds the subset that can currently be
 * navigated. Normally all eight are active. StartChooseQuickSlot narrows slots to one group, dims
 * the rest and takes the selection until ChooseQuickSlot, CancelChoosing or the Cancel button
 * restores the full table through ResetTable. Navigation and drops bind inventory slots to quick
 * slots through Character.Instance.QuickSlot_Equipe, and the icons follow the active input device.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


using TeamUtility.IO;

public class GUISheetInventoryQuickSlotTable : GUISheetBaseAreaWithItems {
	
	public bool isSelected;
	public int selectedSlotIndex;
	/// <summary>
	/// Every quick slot in permanent order: an index here is the permanent id, while an index into
	/// slots is local to the active group.
	/// </summary>
	public QuickSlot[] allSlots;
	public Image imgBlackBackground;
	/// <summary>
	/// Group being picked for; NOTHING means no choice is in progress and the full table is active.
	/// </summary>
	public QuickSlot.Type choosingQSType;
	/// <summary>
	/// Inventory slot waiting to be bound while a choice is in progress.
	/// </summary>
	public SlotInventory actualInventorySlot;
	
	private List<int> actualSlotPermanentIndexes; // Permanent
	
	
	/// <summary>
	/// Permanent ids of each group, in the order they fill slots; NOTHING lists all eight.
	/// </summary>
	public Dictionary<QuickSlot.Type, List<int>> slotIndexes_BasedOnQSType = new Dictionary<QuickSlot.Type, List<int>> {
		{ QuickSlot.Type.Weapon, new List<int> { 0 }},
		{ QuickSlot.Type.Usable, new List<int> { 1, 2 }},
		{ QuickSlot.Type.Consumable, new List<int> { 3, 4, 5, 6, 7 }},
		{ QuickSlot.Type.NOTHING, new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 }}
	};//Permanent
	
	public Image imgQS_Weapon;
	public Image imgQS_Usable1;
	public Image imgQS_Usable2;
	public Image imgQS_Consumable;
	
	public bool isMoved;
	public bool freshSelected;
	
	/// <summary>
	/// First permanent id of each group, used to turn a local index into a permanent one; for
	/// example, local 2 in Consumable is permanent 5.
	/// </summary>
	Dictionary<QuickSlot.Type, int> offsetToPermanentID = new Dictionary<QuickSlot.Type, int> {
		{ QuickSlot.Type.Consumable, 3 },
		{ QuickSlot.Type.Usable, 1 },
		{ QuickSlot.Type.Weapon, 0 },
		{ QuickSlot.Type.NOTHING, 0 },
	};
	
	
	/// <summary>
	/// Weapon has a single slot, so it is bound at once without a choice, and NOTHING cancels. For
	/// Usable or Consumable, slots becomes that group with ids renumbered from 0; Consumable gives
	/// ids 0 to 4 for permanent 3 to 7.
	/// </summary>
	public void StartChooseQuickSlot (QuickSlot.Type _qsType, SlotInventory _slot) {
		if (_qsType == QuickSlot.Type.Weapon) {
			Character.Instance.quickSlot_Weapon.mySlot = _slot;
			return;
		}
		if (_qsType == QuickSlot.Type.NOTHING) {
			ResetTable();
			return;
		}
		choosingQSType = _qsType;
		actualSlotPermanentIndexes = slotIndexes_BasedOnQSType[choosingQSType];
		slots.Clear();
		for (int i = 0; i < actualSlotPermanentIndexes.Count; i++) {
			slots.Add(allSlots[actualSlotPermanentIndexes[i]]);
			slots[i].id = (uint)i;
		}
		actualInventorySlot = _slot;
		imgBlackBackground.gameObject.SetActive(true);
		// Group slots move to the end of their parent so they draw above the dark background, and
		// the others move to the start so they sit behind it. Group slots also stop pointer exit
		// while the choice lasts.
		for (int i = 0; i < allSlots.Length; i++) {
			if (slots.Contains(allSlots[i])) {
				allSlots[i].transform.SetAsLastSibling();
				allSlots[i].canPointExit = false;
			} else {
				allSlots[i].transform.SetAsFirstSibling();
			}
		}
		// Takes the selection and highlights the group's first slot.
		GUISheetSelectableManager.ChangeSelectedArea(this, 0);
		slots[0].SetSelected(true);
	}
	/// <summary>
	/// Binds the waiting inventory slot to the picked quick slot, then restores the full table and
	/// returns the selection to the inventory area.
	/// </summary>
	public void ChooseQuickSlot (QuickSlot _slot) {
		Character.Instance.QuickSlot_Equipe(actualInventorySlot, choosingQSType, _slot.quickSlotID);
		ResetTable();
		GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea);
	}
	
	/// <summary>
	/// Restores all eight slots with ids 0 to 7 and pointer exit enabled, and hides the dark
	/// background.
	/// </summary>
	public void ResetTable () {
		choosingQSType = QuickSlot.Type.NOTHING;
		imgBlackBackground.gameObject.SetActive(false);
		List<int> _list = slotIndexes_BasedOnQSType[choosingQSType];
		slots.Clear();
		// Fill actual slots based on QS type
		for (int i = 0; i < _list.Count; i++) {
			slots.Add(allSlots[_list[i]]);
			slots[i].canPointExit = true;
			slots[i].id = (uint)i;
		}
	}
	
	/// <summary>
	/// Clears every binding, then subscribes to device changes and applies the current device once
	/// so the icons match from the start.
	/// </summary>
	public void Init () {
		for (int i = 0; i < allSlots.Length; i++) {
			allSlots[i].mySlot = null;
		}
		
		TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged += Instance_InputDeviceChanged;
		Instance_InputDeviceChanged(TeamUtility.IO.InputAdapter.inputDevice);
	}
	
	void Instance_InputDeviceChanged (TeamUtility.IO.InputDevice obj)
	{
		// XInput devices get the Xbox icon set; any other device gets the PC set.
		if (obj == InputDevice.XInput) {
			imgQS_Weapon.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_WeaponIcon;
			imgQS_Usable1.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_Usable1Icon;
			imgQS_Usable2.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_Usable2Icon;
			imgQS_Consumable.sprite = SpriteDatabase.Instance.spriteQuickSlot_Xbox_ConsumableIcon;
		} else {
			imgQS_Weapon.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_WeaponIcon;
			imgQS_Usable1.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_Usable1Icon;
			imgQS_Usable2.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_Usable2Icon;
			imgQS_Consumable.sprite = SpriteDatabase.Instance.spriteQuickSlot_PC_ConsumableIcon;
		}
	}
	
	
	#region Unity methods
	void Update () {
		
		this.BaseUpdateElement();
		
		this.FixedUpdateScroll();
		
		// Cancel is only checked while a choice is in progress.
		if (choosingQSType != QuickSlot.Type.NOTHING && KeyManager.GetButtonDown("Cancel", "QuickSlot_cancel", CancelChoosing)) {
			CancelChoosing();
		}
		
	}
	
	public void CancelChoosing () {
		ResetTable();
		GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea);
	}
	#endregion
	
	
	#region Scroll
	/// <summary>
	/// Reads input only when not dragging, selected and focused. Input held from entering is
	/// ignored until both axes return to zero, and after each step nothing moves until they are
	/// released again. Up asks to leave for the gear area, down is ignored, and left and right step
	/// by one.
	/// </summary>
	protected override void FixedUpdateScroll() {
		if (!DDManager.inDrag && isSelected)
		{
			if (GUIManager.GUISheet.isFocused) {
				float v = KeyManager.GetMultipleAxis("GUIScrollListVertical", 2);
				float h = KeyManager.GetMultipleAxis("GUIScrollListHorizontal", 2);
				
				// Fresh Selected
				if (v == 0 && h == 0 && freshSelected) {
					freshSelected = false;
					return;
				}
				if (freshSelected) {
					return;
				}
				
				// Not Fresh Selected
				if (isMoved) {
					if (v == 0 && h == 0) {
						isMoved = false;
					}
				} else if (v > GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(-2);
				} else if (v < -GUIManager.MovingSensitivity) {
					return;
				} else if (h < -GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(-1);
				} else if (h > GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(1);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Steps in permanent ids so the group boundary can be tested: the group offset is added, the
	/// result is clamped to 0..7 and then turned back into a local index. The step is taken only if
	/// the local index changes and the target is in the active group. Example: Consumable at local
	/// 0 pressing left gives clamp(0 - 1 + 3) = 2, local -1, and permanent slot 2 is not in slots,
	/// so nothing moves. Leaving upward is only allowed when no choice is in progress.
	/// </summary>
	private void ChooseDirectionSlot(int v) {
		isMoved = true;
		if (v == -2) {
			if (choosingQSType == QuickSlot.Type.NOTHING) {
				ChooseSlot(v);
			}
		} else {
			int _natural = Mathf.Clamp(selectedSlotIndex + v + offsetToPermanentID[choosingQSType], 0, allSlots.Length - 1);
			int _clamped = _natural - offsetToPermanentID[choosingQSType];
			if (_clamped != selectedSlotIndex && (slots.Contains(allSlots[_natural]))) {
				ChooseSlot(_clamped);
			}
		}
	}
	
	/// <summary>
	/// -2 hands the selection to the gear area; any other value is a local index into slots, and
	/// the previous slot is unhighlighted first.
	/// </summary>
	public void ChooseSlot (int _newIndex) {
		if (_newIndex == -2) {
			if (selectedSlotIndex <= 2) {
				GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.gearArea);
			} else {
				GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.gearArea);
			}
			return;
		}
		if (selectedSlot != null) {//old selected
			selectedSlot.SetSelected (false);
		}
		selectedSlotIndex = _newIndex;
		selectedSlot = slots[selectedSlotIndex];
		selectedSlot.SetSelected (true);
	}
	#endregion
	
	#region BaseArea
	
	/// <summary>
	/// Only drops made during a drag are handled. From the inventory, an already bound slot dropped
	/// on another quick slot of the same type swaps with whatever that slot held. An unbound slot
	/// is equipped with the type reported back by IsSlotAlreadyInQuickSlot, at the entered slot's
	/// permanent id minus the group start, so permanent 5 as Consumable gives 2. From another quick
	/// slot of the same type with a different id, the two bindings swap.
	/// </summary>
	public override void AddItem (BaseItem _item) {
		if (!DDManager.inDrag) {
			return;
		}
		if (DDManager.sourceArea.GetDropableType() == GUISheetDropableArea.Type.Inventory) {
			QuickSlot.Type _oldType;
			int _oldIndex;
			SlotInventory _sourceSlotInventory = (SlotInventory)DDManager.sourceSlot;
			if (Character.Instance.IsSlotAlreadyInQuickSlot(_sourceSlotInventory, out _oldType, out _oldIndex)) {
				QuickSlot _enteredQS = (QuickSlot)DDManager.enteredSlot;
				if (_enteredQS != null && _enteredQS.myType == _oldType && _enteredQS.quickSlotID != _oldIndex) {
					// The entered slot's inventory slot is saved before the first equip overwrites
					// it, then placed at the source's old position.
					SlotInventory _tmpEnteredSlot = _enteredQS.mySlot;
					Character.Instance.QuickSlot_Equipe (_sourceSlotInventory, _enteredQS.myType, _enteredQS.quickSlotID);
					Character.Instance.QuickSlot_Equipe (_tmpEnteredSlot, _oldType, _oldIndex);
				}
			} else {
				if (DDManager.enteredSlot != null) {
					if (_oldType == QuickSlot.Type.Weapon) {
						Character.Instance.QuickSlot_Equipe (_sourceSlotInventory, _oldType, 0);
					} else if (_oldType == QuickSlot.Type.Usable) {
						Character.Instance.QuickSlot_Equipe (_sourceSlotInventory, _oldType, ((QuickSlot)DDManager.enteredSlot).permanentSlotID - 1);
					} else if (_oldType == QuickSlot.Type.Consumable) {
						Character.Instance.QuickSlot_Equipe (_sourceSlotInventory, _oldType, ((QuickSlot)DDManager.enteredSlot).permanentSlotID - 3);
					}
				}
			}
		} else if (DDManager.sourceArea.GetDropableType() == GUISheetDropableArea.Type.InventoryQuickSlot) {
			QuickSlot sourceQS = (QuickSlot)DDManager.sourceSlot;
			QuickSlot enteredQS = (QuickSlot)DDManager.enteredSlot;
			if (sourceQS.myType == enteredQS.myType) {
				if (sourceQS.quickSlotID != enteredQS.quickSlotID) {
					SlotInventory tmpQuickSlotSlot = enteredQS.mySlot;
					Character.Instance.QuickSlot_Equipe (sourceQS.mySlot, enteredQS.myType, enteredQS.quickSlotID);
					Character.Instance.QuickSlot_Equipe (tmpQuickSlotSlot, sourceQS.myType, sourceQS.quickSlotID);
				}
			}
		}
	}
	
	/// <summary>
	/// Nothing is removed from quick slots here; returns false.
	/// </summary>
	public override bool DeleteItem (uint _slotID, int _countItem) {
		return false;
	}
	
	public override void Deselect () {
		isSelected = false;
		if (selectedSlot != null) {//old selected
			selectedSlot.SetSelected (false);
		}
		GUISheetSelectableManager.Instance.actualSelectableArea = null;
	}
	
	public override GUISheetDropableArea.Type GetDropableType ()
	{
		return GUISheetDropableArea.Type.InventoryQuickSlot;
	}
	
	public override bool GetSelected() {
		return isSelected;
	}
	/// <summary>
	/// Any item flagged isForHotSlot is accepted.
	/// </summary>
	public override bool IsFreeSpaceForItem (BaseItem _item) {
		return _item.isForHotSlot;
	}
	
	public override void Load () {
		ResetTable();
	}
	
	public override void OnDrag (Slot _slot) {
		DDManager.BeginDrag (_slot);
	}
	
	/// <summary>
	/// Always starts at local slot 0 and ignores input held from entering; pointer exit only runs
	/// when no choice is in progress.
	/// </summary>
	public override void Select (int _index) {
		freshSelected = true;
		isSelected = true;
		ChooseSlot (0);
		if (!GUISheetSelectableManager.wantShowSelectableSlot && CanPointExit()) {
			PointerExit();
		}
	}
	
	/// <summary>
	/// Pointer entry uses the slot id as a local index, which is why ids are renumbered whenever
	/// slots is rebuilt.
	/// </summary>
	public override void SelectOnEnter (Slot _slot) {
		isSelected = true;
		ChooseSlot((int)_slot.id);
		GUIManager.GUISheet.inventoryArea.gameObject.SetActive(true);
		if (GUIManager.GUISheet.inventoryArea.selectedSlot != null) {
			GUIManager.GUISheet.inventoryArea.selectedSlot.SetSelected(false);
		}
	}
	
	public override int GetSelectedIndex ()
	{
		return selectedSlotIndex;
	}
	
	public override void LockSlot (uint _slotID) {
		slots[(int)_slotID].Lock(true);
	}
	
	public override void UnlockSlot (uint _slotID) {
		slots[(int)_slotID].Lock(false);
	}
	
	/// <summary>
	/// Pointer exit is blocked while a choice is in progress.
	/// </summary>
	public override bool CanPointExit ()
	{
		if (choosingQSType == QuickSlot.Type.NOTHING) {
			return true;
		}
		return false;
	}
	
	#endregion
	
	
}
