/*
 * Drives the equipment panel of the inventory sheet: slots 0 to 3 hold hat, jacket, trousers and
 * shoes, slots 4 to 6 hold bags 0 to 2, and a set of rows shows stat and resistance values. Init
 * builds the map from parameter type to row, and ShowGear, the language handler and the per-frame
 * row updates all read it, so Init has to run before any of them. Each frame, Update runs the
 * shared base update, then keyboard or gamepad navigation through fixed direction tables, then
 * refreshes the four gear slots. Items dropped on the panel are routed by type to the character
 * for equipping, bag placement or consumption.
 */
using UnityEngine;

using System.Collections.Generic;

public class GUISheetInventoryGearTable : GUISheetBaseAreaWithItems {
	
	[SerializeField]
	[Header("UI Prvky")]
	private TMPro.TextMeshProUGUI uiTxtStatsTitle;
	[SerializeField]
	private TMPro.TextMeshProUGUI uiTxtResistTitle;
	
	
	
	/// <summary>
	/// True while this panel holds the selection; navigation input is only read while it is set.
	/// </summary>
	public bool isSelected;
	/// <summary>
	/// Index into slots of the highlighted slot; it is also the row read from the moving matrices.
	/// </summary>
	public int selectedSlotIndex;
	/// <summary>
	/// Set after each step so a held stick moves only one slot; cleared once both axes return to
	/// zero.
	/// </summary>
	public bool isMoved;
	/// <summary>
	/// Set by Select so input still held from entering the panel is ignored until both axes are
	/// released.
	/// </summary>
	public bool freshSelected;
	
	
	// Moving
	public int[] upMovingMatrix = new int[] {
		-1, 0, 1, 2, 0, 4, 5, 6
	};
	/// <summary>
	/// This and the other three moving matrices map the current slot index to the target for one
	/// direction: 0 to 6 are slots, -1 stays put, -2 moves to the inventory area and -3 to the
	/// quick slot area. For example, from the hat (0), up gives -1, down gives 1, left gives -2 and
	/// right gives 4; from the shoes (3), down gives -3.
	/// </summary>
	public int[] downMovingMatrix = new int[] {
		1, 2, 3, -3, 5, 6, 7, -3
	};
	public int[] leftMovingMatrix = new int[] {
		-2, -2, -2, -2, 1, 2, 3, 3
	};
	public int[] rightMovingMatrix = new int[] {
		4, 4, 5, 6, -1, -1, -1, -1
	};
	
	// Resistances
	public Dictionary<BaseParameter.Type, GUISheetInv_CharResistance> dictionaryResistanceParameters;
	
	/// <summary>
	/// Scratch map rebuilt by each ShowGear call: for each parameter type, the candidate gear's
	/// value minus the equipped gear's value.
	/// </summary>
	public Dictionary<BaseParameter.Type, int> dictFinalValues = new Dictionary<BaseParameter.Type, int>();
	
	
	/// <summary>
	/// Previews how equipping the given gear would change each displayed parameter. The equipped
	/// gear of the same category is looked up first; categories other than the four wearables leave
	/// it null, so only the candidate's values are shown. Example: candidate WarmResistance 5
	/// against an equipped hat with WarmResistance 3 shows 2; a type only on the equipped hat, with
	/// 4, shows -4; a type on neither shows 0.
	/// </summary>
	internal void ShowGear (Gear gear)
	{
		Gear _gear = null;
		switch (gear.category) {
			case Gear.Category.Hat:
				_gear = Character.Instance.hat;
				break;
			case Gear.Category.Jacket:
				_gear = Character.Instance.jacket;
				break;
			case Gear.Category.Trousers:
				_gear = Character.Instance.trousers;
				break;
			case Gear.Category.Shoes:
				_gear = Character.Instance.shoes;
				break;
		}
		dictFinalValues.Clear();
		foreach(KeyValuePair<BaseParameter.Type, int> item in gear.parametersDictionary)
		{
			// Only types that have a display row are summed; the rest are skipped.
			if (dictionaryResistanceParameters.ContainsKey(item.Key))
			{
				if (dictFinalValues.ContainsKey(item.Key))
				{
					dictFinalValues[item.Key] += item.Value;
				}
				else
				{
					dictFinalValues.Add(item.Key, item.Value);
				}
			}
		}
		if (_gear != null)
		{
			foreach(KeyValuePair<BaseParameter.Type, int> item in _gear.parametersDictionary)
			{
				if (dictionaryResistanceParameters.ContainsKey(item.Key))
				{
					if (dictFinalValues.ContainsKey(item.Key))
					{
						dictFinalValues[item.Key] -= item.Value;
					}
					else
					{
						dictFinalValues.Add(item.Key, -item.Value);
					}
				}
			}
		}
		// Every row is written, so rows for types absent from both gears are set to 0 instead of
		// keeping the value from an earlier call.
		foreach(KeyValuePair<BaseParameter.Type, GUISheetInv_CharResistance> item in dictionaryResistanceParameters)
		{
			if (dictFinalValues.ContainsKey(item.Key))
			{
				dictionaryResistanceParameters[item.Key].SetValue(dictFinalValues[item.Key]);
			}
			else
			{
				dictionaryResistanceParameters[item.Key].SetValue(0);
			}
		}
	}
	
	public void Init ()
	{
		// The true argument includes inactive children, so rows on hidden objects are found too.
		// Add throws if two rows share a parameter type.
		GUISheetInv_CharResistance[] srcList = GUIManager.GUISheet.GetComponentsInChildren<GUISheetInv_CharResistance>(true);
		dictionaryResistanceParameters = new Dictionary<BaseParameter.Type, GUISheetInv_CharResistance>();
		for (int i = 0; i < srcList.Length; i++) {
			srcList[i].Init();
			dictionaryResistanceParameters.Add(srcList[i].parameterType, srcList[i]);
		}
		
		// Subscribes and then calls the handler once so titles are filled now; the handler indexes
		// seven fixed types and throws KeyNotFoundException if any of them has no row.
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		StringsManager_LanguageChanged();
	}
	
	void Update () {
		
		this.BaseUpdateElement();
		
		// Navigation runs before the gear slots refresh. The four casts that follow need slots 0
		// to 3 to be SlotInventoryGear, otherwise InvalidCastException is thrown every frame.
		this.FixedUpdateScroll();
		
		((SlotInventoryGear)slots[0]).OnGearUpdate();
		((SlotInventoryGear)slots[1]).OnGearUpdate();
		((SlotInventoryGear)slots[2]).OnGearUpdate();
		((SlotInventoryGear)slots[3]).OnGearUpdate();
		
	}
	
	void StringsManager_LanguageChanged ()
	{
		uiTxtStatsTitle.text = StringsManager.Get("GUISheet_Inv_stats_Title");
		dictionaryResistanceParameters[BaseParameter.Type.Attack].tmp_Title.text = StringsManager.Get("GUISheet_Inv_stats_Attack");
		dictionaryResistanceParameters[BaseParameter.Type.Defense].tmp_Title.text = StringsManager.Get("GUISheet_Inv_stats_Defense");
		dictionaryResistanceParameters[BaseParameter.Type.Charism].tmp_Title.text = StringsManager.Get("GUISheet_Inv_stats_Charism");
		uiTxtResistTitle.text = StringsManager.Get("GUISheet_Inv_resist_Title");
		dictionaryResistanceParameters[BaseParameter.Type.WarmResistance].tmp_Title.text = StringsManager.Get("GUISheet_Inv_resist_Cold");
		dictionaryResistanceParameters[BaseParameter.Type.WetResistance].tmp_Title.text = StringsManager.Get("GUISheet_Inv_resist_Wet");
		dictionaryResistanceParameters[BaseParameter.Type.ToxicityResistance].tmp_Title.text = StringsManager.Get("GUISheet_Inv_resist_Toxicity");
		dictionaryResistanceParameters[BaseParameter.Type.Immunity].tmp_Title.text = StringsManager.Get("GUISheet_Inv_resist_Immunity");
	}
	
	#region Scroll
	/// <summary>
	/// Reads navigation only when no drag is active, this panel is selected and the sheet is
	/// focused; the resistance rows at the end are updated every frame regardless.
	/// </summary>
	protected override void FixedUpdateScroll() {
		if (!DDManager.inDrag && isSelected)
		{
			if (GUIManager.GUISheet.isFocused) {
				float v = KeyManager.GetMultipleAxis("GUIScrollListVertical", 2);
				float h = KeyManager.GetMultipleAxis("GUIScrollListHorizontal", 2);
				
				// Fresh Selected
				if (v == 0 && h == 0 && freshSelected) {
					// The first frame with both axes at zero ends the fresh state and makes no
					// move; until then the check below ignores any held input.
					freshSelected = false;
					return;
				}
				if (freshSelected) {
					return;
				}
				
				// Not Fresh Selected
				if (isMoved) {
					// After a step, nothing moves until both axes read zero, giving one slot per
					// push.
					if (v == 0 && h == 0) {
						isMoved = false;
					}
				} else if (v > GUIManager.MovingSensitivity) {
					// Directions are tested in the order up, down, left, right, so a diagonal past
					// the threshold on both axes moves vertically.
					ChooseDirectionSlot(upMovingMatrix[selectedSlotIndex]);
				} else if (v < -GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(downMovingMatrix[selectedSlotIndex]);
				} else if (h < -GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(leftMovingMatrix[selectedSlotIndex]);
				} else if (h > GUIManager.MovingSensitivity) {
					ChooseDirectionSlot(rightMovingMatrix[selectedSlotIndex]);
				}
				
			}
		}
		
		foreach (KeyValuePair<BaseParameter.Type, GUISheetInv_CharResistance> item in dictionaryResistanceParameters) {
			item.Value.MyUpdate();
		}
	}
	
	/// <summary>
	/// Marks a step before choosing, so FixedUpdateScroll waits for release even when the target is
	/// -1 and nothing moves.
	/// </summary>
	private void ChooseDirectionSlot(int v) {
		isMoved = true;
		ChooseSlot(v);
	}
	
	/// <summary>
	/// Negative indexes are the codes from the moving matrices. -2 hands the selection to the
	/// inventory area only if that area holds items; otherwise the selection stays here. A
	/// non-negative index is used directly on slots, after the previous slot is unhighlighted.
	/// </summary>
	public void ChooseSlot (int _newIndex) {
		
		if (_newIndex == -1) {// Do Nothing
			return;
		}
		if (_newIndex == -2) {// To Inventory Area
			if (!GUIManager.GUISheet.inventoryArea.IsEmpty()) {
				GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea);
			}
			return;
		}
		if (_newIndex == -3) {// To QuickSlot Area
			GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.invmanager.quickSlotArea);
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
	/// Routes a dropped item by type: gear is equipped through Character.SetGear, a bag is placed
	/// at the id of the slot it was dropped on, and a consumable is consumed.
	/// </summary>
	public override void AddItem (BaseItem _item) {
		if (_item.type == BaseItem.Type.Gear) {
			Character.SetGear ((Gear)_item, true, false);
		} else if (_item.type == BaseItem.Type.Bag) {
			Character.AddBag(_item.id, true, (int)DDManager.enteredSlot.id);
		} else if (_item.type == BaseItem.Type.Consumable)
		{
			// A restoring consumable whose parameter already has actualMax at 100 is not consumed;
			// a notification is shown and the item goes back to the inventory. Consumables with no
			// entry in restoreItems are consumed directly.
			if (Character.restoreItems.ContainsKey(_item.id))
			{
				BaseParameter.Type type = Character.restoreItems[_item.id];
				ParameterRange p = (ParameterRange)Character.GetParameter(type);
				if (p.actualMax == 100f)
				{
					BigNotificationManager.ShowText("BigNotif_YouHaveAlreadyMax100_" + p.type.ToString(), StringsManager.Get("BigNotif_YouHaveAlreadyMax100"));
					Character.AddItemToInventory(_item);
					return;
				}
			}
			Character.ConsumeItem((Consumable)_item);
		}
		else if (_item.type == BaseItem.Type.SleepingBag) {
			
		}
	}
	
	/// <summary>
	/// Slots 0 to 3 remove the equipped gear, and slots 4 to 6 remove the bag at slotID minus 4, so
	/// slot 5 removes bag 1. Other ids do nothing. Returns false in every case.
	/// </summary>
	public override bool DeleteItem (uint _slotID, int _countItem) {
		switch (_slotID) {
			case 0:
			case 1:
			case 2:
			case 3:
				Character.DeleteGear((Gear)slots[(int)_slotID].item, false);
				break;
			case 4:
			case 5:
			case 6:
				Character.DeleteBag(_slotID - 4, false);
				break;
		}
		return false;
	}
	
	/// <summary>
	/// Unhighlights the slot but keeps selectedSlotIndex and selectedSlot, and clears the manager's
	/// active area.
	/// </summary>
	public override void Deselect () {
		isSelected = false;
		if (selectedSlot != null) {//old selected
			selectedSlot.SetSelected (false);
		}
		GUISheetSelectableManager.Instance.actualSelectableArea = null;
	}
	
	public override GUISheetDropableArea.Type GetDropableType ()
	{
		return GUISheetDropableArea.Type.InventoryGear;
	}
	
	public override bool GetSelected() {
		return isSelected;
	}
	/// <summary>
	/// Accepts bags, gear and consumables without checking whether a slot is occupied; every other
	/// type is refused.
	/// </summary>
	public override bool IsFreeSpaceForItem (BaseItem _item) {
		if (_item.type == BaseItem.Type.Bag || _item.type == BaseItem.Type.Gear || _item.type == BaseItem.Type.Consumable) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// This slot order fixes the index meaning used by DeleteItem, Update and the moving matrices.
	/// </summary>
	public override void Load ()
	{
		slots[0].item = Character.Instance.hat;
		slots[1].item = Character.Instance.jacket;
		slots[2].item = Character.Instance.trousers;
		slots[3].item = Character.Instance.shoes;
		slots[4].item = Character.Instance.bags[0];
		slots[5].item = Character.Instance.bags[1];
		slots[6].item = Character.Instance.bags[2];
	}
	
	public override void OnDrag (Slot _slot) {
		DDManager.BeginDrag (_slot);
	}
	
	/// <summary>
	/// Entering by navigation always starts on slot 0, ignoring _index, and sets freshSelected so
	/// the input that caused the entry does not also move the selection.
	/// </summary>
	public override void Select (int _index) {
		freshSelected = true;
		isSelected = true;
		ChooseSlot (0);
		if (!GUISheetSelectableManager.wantShowSelectableSlot) {
			PointerExit();
		}
	}
	
	/// <summary>
	/// Pointer entry selects the slot by its id, so slot ids have to equal their index in slots.
	/// The inventory area is shown and its own highlight cleared.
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
	
	public override bool CanPointExit ()
	{
		return true;
	}
	
	
	#endregion
	
	
	
}
