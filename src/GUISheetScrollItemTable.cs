/*
 * Runs a scrollable grid of item slots whose visible list, slots, is filtered from a full list
 * that subclasses expose through GetAllSlots, CountAllSlots and CheckFilterOnSlot. Filter rebuilds
 * slots for a filter type, pads the grid with fake slots, resizes the scroll bar and reselects.
 * Navigation steps selectedSlotIndex through slots and asks the scroll bar to bring the selected
 * row into view. The mouse wheel scrolls only while the pointer is over the area, which the
 * pointer handlers track in isOnEnter.
 */
using System.Collections.Generic;
using Game.Audio;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class GUISheetScrollItemTable : GUISheetBaseAreaWithItems, IPointerEnterHandler, IPointerExitHandler {
	[Header("SelectableArea")]
	public GUISheet.FilterType myFType;
	public GUISheetDropableArea.Type dropableType;
	public List<BaseItem.Type> myAvailableItemTypes;
	public bool isSelected;
	public bool freshSelected;

	[Header("ScrollArea")]
	public GUIScrollbar scrollBar;
	public GridLayoutGroup elementGrid;
	public Transform slotPrefab;
	public Transform fakeSlotPrefab;
	public int defaultSlotIndex;

	[Header("ActualValues")]
	public List<Transform> fakeSlots;
	public int selectedSlotIndex;
	public bool isOnEnter;
	public int columns = 6;
	public int rows = 4;

	public int stepHolding;
	public bool isInMove;

	public abstract Slot GetAllSlots(int index);
	public abstract Slot GetAllSlots(uint index);
	public abstract int CountAllSlots();

	public abstract void RemoveAtAllSlots(int index);
	public abstract void InsertAllSlots(int index, Slot _sl);

	public abstract void CheckFilterOnSlot(int _indexSlot);
	
	#region implemented abstract members of GUISheetBaseAreaWithItems

	public override GUISheetDropableArea.Type GetDropableType() {
		return dropableType;
	}

	public override bool GetSelected() {
		return isSelected;
	}

	public override void Select(int _index) {
		gameObject.SetActive(true);
		
		// An empty table doesn't take selection. Stash leaves selection where it is while the
		// inventory is also empty, and Sell with an empty sell area resets the shop's secondary
		// category. Otherwise it passes selection right, then left, so when both neighbours exist
		// the left call runs last.
		if (IsEmpty ()) {
			if ((GetDropableType () == GUISheetDropableArea.Type.Stash && GUIManager.GUISheet.inventoryArea.IsEmpty())) {
				return;
			}else if(GetDropableType () == GUISheetDropableArea.Type.Sell && GUIManager.GUISheet.sellArea.IsEmpty()){
				GUIManager.GUISheet.shopManager.SetSecondaryCategory(GUIManager.GUISheet.shopManager.actualCatIndex);
				return;
			}
			if(OnSelectRight() != null)
				GUISheetSelectableManager.ChangeSelectedArea (OnSelectRight());
			if(OnSelectLeft() != null)
				GUISheetSelectableManager.ChangeSelectedArea (OnSelectLeft());
			return;
		}

		isSelected = true;

		if (IsEmpty () == false) {
			freshSelected = true;//inventory dostalo selected ale jeste neco jineho je oznacene tak se nezmeni ten index v inventory

			// -1 keeps the previous index unless that slot is missing or hidden, in which case it
			// restarts at 0.
			if (_index == -1) {
				Slot iter = GetAllSlots(selectedSlotIndex);
				if(iter == null || (iter != null && iter.gameObject.activeSelf == false))
					selectedSlotIndex = 0;
				ChooseElement ();
			}
			else {
				selectedSlotIndex = _index;
				ChooseElement ();
			}

			if(GUISheetSelectableManager.wantShowSelectableSlot == false)
				PointerExit();
		}
	}

	public override void SelectOnEnter(Slot _slot) {
		isSelected = true;

		// The index is the slot's position in the filtered list, not its id. A slot missing from
		// slots gives -1, which ChooseElement clamps to 0.
		selectedSlotIndex = slots.IndexOf (_slot);
		ChooseElement ();
	}
	#endregion

	public bool IsEmpty() {
		return slots.Count == 0;
	}

	protected override void FixedUpdateScroll() {
		if (DDManager.inDrag == true || isSelected == false)
			return;
		
		if(GUIManager.GUISheet.isFocused == false &&
		   (GUIManager.GUIConversation.isFocused == false || GUIManager.GUIConversation.opportunityManager.currentType == MiniGame.GameType.nothing))
			return;
		
		if (IsEmpty())
			return;
		
		// The wheel counts only whole steps. +1 requests the row above the first visible one and
		// -1 the row below the last, so with rows 4 to 7 shown a wheel up requests row 3. This
		// runs before the isInMove check, so the repeat delay doesn't hold it back.
		if (isOnEnter == true && scrollBar.isScrollable == true) {
			int axis = (int)KeyManager.GetAxis ("GUISheetScrollWheel");
			
			if (axis == (+1)) {
				scrollBar.CheckViewedRows (scrollBar.viewedRows [0] - (+axis));
			} else if (axis == (-1)) {
				scrollBar.CheckViewedRows (scrollBar.viewedRows [scrollBar.viewedRows.Count - 1] - (+axis));
			}
		}
		
		if (isInMove == true)
			return;
		
		float axisValueVertical;
		float axisValueHorizontal;

		if (GUIManager.GUISheet.actualManager != null &&
		    GUIManager.GUISheet.actualManager.GetPrimaryCategory () == GUISheetBasePrimaryManager.Category.Inv &&
		    TeamUtility.IO.InputAdapter.inputDevice == TeamUtility.IO.InputDevice.Joystick) {// let player move with the item in inventory by ds4 dpad
			axisValueVertical = KeyManager.GetAxis ("GUIScrollListVertical0");
			axisValueHorizontal = KeyManager.GetAxis ("GUIScrollListHorizontal0");
		}
		else {
			axisValueVertical = KeyManager.GetMultipleAxis ("GUIScrollListVertical", 2);
			axisValueHorizontal = KeyManager.GetMultipleAxis ("GUIScrollListHorizontal", 2);
		}

		if (Mathf.Abs (axisValueVertical) < GUIManager.MovingSensitivity &&
		    Mathf.Abs (axisValueHorizontal) < GUIManager.MovingSensitivity) {
			freshSelected = false;
			stepHolding = 0;
			return;
		}
		
		if (freshSelected == true)
			return;
		
		if (axisValueVertical > GUIManager.MovingSensitivity) {
			ChooseUpElement ();
		} else if (axisValueVertical < -GUIManager.MovingSensitivity) {
			ChooseDownElement ();
		} else if (axisValueHorizontal < -GUIManager.MovingSensitivity) {
			ChooseLeftElement ();
		} else if (axisValueHorizontal > GUIManager.MovingSensitivity) {
			ChooseRightElement ();
		}
	}

	public void ChooseRightElement() {
		ChooseElement (+1);
		
		stepHolding++;
		
		float x = Mathf.Pow (GUIManager.DefaultMoveDelay, stepHolding);
		if (x > Time.deltaTime) {
			StartCoroutine (WaitForDelay (x));
		}
	}
	
	public void ChooseLeftElement() {
		ChooseElement (-1);
		
		stepHolding++;
		
		float x = Mathf.Pow (GUIManager.DefaultMoveDelay, stepHolding);
		if (x > Time.deltaTime) {
			StartCoroutine (WaitForDelay (x));
		}
	}
	
	public void ChooseUpElement() {
		ChooseElement (-elementGrid.constraintCount);
		
		stepHolding++;
		
		float x = Mathf.Pow (GUIManager.DefaultMoveDelay, stepHolding);
		if (x > Time.deltaTime) {
			StartCoroutine (WaitForDelay (x));
		}
	}
	
	public void ChooseDownElement() {
		ChooseElement (elementGrid.constraintCount);

		stepHolding++;
		
		float x = Mathf.Pow (GUIManager.DefaultMoveDelay, stepHolding);
		if (x > Time.deltaTime) {
			StartCoroutine (WaitForDelay (x));
		}
	}
	
	IEnumerator<WaitForSeconds> WaitForDelay(float waitTime) {
		isInMove = true;
		yield return new WaitForSeconds (waitTime);
		isInMove = false;
	}

	private void OnDisable () {
		isInMove = false;
	}
	
	public bool ChooseElement(int sign) {
		if (sign == 0)
			return false;

		// With no slots there is nothing to move to: the selection is cleared, the scroll bar
		// hidden and the item detail emptied.
		if (IsEmpty ()) {
			selectedSlot = null;

			if (scrollBar != null) {
				scrollBar.gameObject.SetActive(false);
			}

			GUISheetItemDetail.Show((BaseItem)null);

			return true;
		}
		
		
		// The scroll row is index / columns while the step uses elementGrid.constraintCount, so
		// the two must agree. With 6 columns and 8 slots, down from 3 would reach 9, past the end,
		// so the index stays and the slot is just reselected; down from 1 goes to 7, row 1.
		if (sign == elementGrid.constraintCount) {
			if (selectedSlotIndex + sign >= slots.Count) {	// down
			} else {
				selectedSlotIndex += sign;

				if (scrollBar != null) {
					scrollBar.CheckViewedRows (selectedSlotIndex / columns);
				}
			}

			ChooseElement ();
		} else if (sign == -elementGrid.constraintCount) {
			
			if (selectedSlotIndex + sign >= 0) {
				selectedSlotIndex += sign;

				if (scrollBar != null) {
					scrollBar.CheckViewedRows (selectedSlotIndex / columns);
				}
			}

			ChooseElement ();
		} else if (sign == -1) {
			if (selectedSlotIndex % elementGrid.constraintCount == 0) {
				// stepHolding is raised only after this call, so <= 1 lets the first two steps of
				// a hold leave the area.
				if (stepHolding <= 1) {
					GUISheetSelectableManager.ChangeSelectedArea (OnSelectLeft());
				}
			} else {
				selectedSlotIndex += sign;
				ChooseElement ();
			}
		} else {
			// The last slot of a partly filled row also counts as a right edge: with 8 slots in
			// rows of 6, right from index 7 hands focus to the right area.
			if (selectedSlotIndex % elementGrid.constraintCount == (elementGrid.constraintCount-1) || selectedSlotIndex == slots.Count - 1) {
				if (stepHolding <= 1) {
					GUISheetSelectableManager.ChangeSelectedArea (OnSelectRight());
				}
			} else {
				selectedSlotIndex += sign;
				ChooseElement ();
			}
		}
		
		return true;
	}
	
	void ChooseElement() {
		if (IsEmpty ()) {
			if (selectedSlot != null) {
				selectedSlot.SetSelected(false);
			}

			selectedSlot = null;
			
			return;
		}
		
		if (selectedSlot != null) {
			selectedSlot.SetSelected(false);
		}

		// Brings the index back into 0..Count-1 after a filter or removal has shrunk slots.
		if (selectedSlotIndex > slots.Count-1) {
			selectedSlotIndex = slots.Count-1;
		} else if (selectedSlotIndex < 0) {
			selectedSlotIndex = 0;
		}

		selectedSlot = slots[selectedSlotIndex];
		if (selectedSlot != null) {
			selectedSlot.SetSelected(true);
		}
	}

	public BaseItem.Type[] GetFilterTypes(GUISheet.FilterType _fType) {
		switch (_fType) {
			case GUISheet.FilterType.All:
				return new BaseItem.Type [] {BaseItem.Type.Bag, BaseItem.Type.Consumable, BaseItem.Type.Scrap, BaseItem.Type.Gear, BaseItem.Type.HideoutInterior, BaseItem.Type.LockKey, BaseItem.Type.SleepingBag};
			case GUISheet.FilterType.GearAndBag:
				return new BaseItem.Type [] {BaseItem.Type.Bag, BaseItem.Type.Gear, BaseItem.Type.SleepingBag};
			case GUISheet.FilterType.Interior:
				return new BaseItem.Type [] {BaseItem.Type.HideoutInterior};
			case GUISheet.FilterType.Crap:
				return new BaseItem.Type [] {BaseItem.Type.Scrap, BaseItem.Type.LockKey};
			case GUISheet.FilterType.Consumable:
				return new BaseItem.Type [] {BaseItem.Type.Consumable};
			// Callers must pass one of the five listed filters. Any other value logs an error and
			// returns null, which makes AddRange in OnlyFilter throw.
			default:
				Debug.LogError("neco je spatne, hodne spatne");
				return null;
		}
	}

	public override void OnDrag(Slot _slot) {
		DDManager.BeginDrag (_slot);
	}

	public void RemoveSlot(int index) {
		if (GetAllSlots (index) != null) {
			// The object is destroyed at once and then dropped from the full list. Ids are then
			// renumbered to match positions, so removing index 2 of 5 turns ids 3 and 4 into 2 and
			// 3.
			DestroyImmediate (GetAllSlots (index).gameObject);
		}
		RemoveAtAllSlots (index);

		for (uint i = 0; i < CountAllSlots(); i++) {
			GetAllSlots(i).id = i;
		}

		// The sheet-wide refilter runs only while a primary manager exists and the inventory or
		// stash area is active in the hierarchy. The true argument marks it as caused by a
		// removal.
		if (GUIManager.GUISheet.actualManager != null) {
			if (GUIManager.GUISheet.inventoryArea.gameObject.activeInHierarchy == true || GUIManager.GUISheet.stashArea.gameObject.activeInHierarchy == true) {
				GUIManager.GUISheet.Filter (myFType, true);
			}
		}
	}

	public void OnlyFilter(GUISheet.FilterType _fType) {
		myFType = _fType;
		myAvailableItemTypes.Clear();
		myAvailableItemTypes.AddRange(GetFilterTypes (myFType));
		
		// slots is rebuilt from scratch: each entry of the full list goes to CheckFilterOnSlot,
		// which decides whether to add it.
		slots.Clear();
		for (int i = 0; i < CountAllSlots(); i++) {
			CheckFilterOnSlot(i);
		}
	}
	public bool Filter(GUISheet.FilterType _fType, bool isFilterBecauseOfRemoveSlot = false) {
		OnlyFilter(_fType);

		for (int i = 0; i < fakeSlots.Count; i++) {
			if (i >= slots.Count) {
				fakeSlots[i].gameObject.SetActive(true);
			}
			else {
				fakeSlots[i].gameObject.SetActive(false);
			}
		}
		
		if (IsEmpty()) {
			return false;
		}
		
		// A removal keeps the current index, which ChooseElement later clamps. Any other filter
		// starts at the first slot.
		if (isFilterBecauseOfRemoveSlot == false) {
			selectedSlotIndex = 0;
		}
		
		if (scrollBar != null) {
			// The row count rounds up, so 13 slots in 6 columns give 3 rows. The first viewed row
			// is kept, or 0 when none is viewed yet.
			scrollBar.Actualize(Mathf.CeilToInt((float)slots.Count / (float)columns), scrollBar.viewedRows.Count >= 1 ? scrollBar.viewedRows[0] : 0, null);
			
			if (scrollBar.isScrollable) {
				scrollBar.CheckViewedRows(selectedSlotIndex / columns);
			}
		}
		if (selectedSlot != null) {
			selectedSlot.SetSelected(false);
		}
		
		// Only a selected table highlights a slot again; otherwise the old highlight is simply
		// removed.
		if (isSelected) {
			ChooseElement();
		}

		if(GUISheetSelectableManager.wantShowSelectableSlot == false)
			PointerExit();
		
		return true;
	}

	public override int GetSelectedIndex() {
		return selectedSlotIndex;
	}

	#region IPointerExitHandler implementation

	public void OnPointerExit (PointerEventData eventData) {
		isOnEnter = false;
	}

	#endregion

	#region IPointerEnterHandler implementation

	public void OnPointerEnter (PointerEventData eventData) {
		isOnEnter = true;
	}

	#endregion
}
