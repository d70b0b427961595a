/*
 * Lets a player step through a fixed grid of item slots with the stick or keys, one slot per step.
 * Update runs FixedUpdateScroll each frame, which reads the axes and calls one Choose*Element.
 * That moves selectedSlotIndex by one slot or one row of grid.constraintCount, highlights the new
 * slot, and at a left or right edge hands focus to a neighbouring area. Holding a direction
 * repeats the step after a delay that WaitForDelay enforces through isInMove, and releasing the
 * stick resets stepHolding and freshSelected.
 */
using System.Collections.Generic;
using Game.Audio;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class GUISheetItemTable : GUISheetBaseAreaWithItems {
	public bool isSelected;
	public int selectedSlotIndex;

	public GridLayoutGroup grid;
	public int columns;
	public int rows;

	/// <summary>
	/// stepHolding counts the steps taken since the axes last fell inside the dead zone. isInMove
	/// is true while a repeat delay runs. freshSelected blocks movement until input still held from
	/// before Select is released.
	/// </summary>
	public int stepHolding;
	public bool isInMove;
	public bool freshSelected;

	private void Update () {
		BaseUpdateElement();
		FixedUpdateScroll();
	}

	/// <summary>
	/// Deactivating the object stops its coroutines before WaitForDelay can clear isInMove, so
	/// without this reset the grid would stay frozen once reactivated.
	/// </summary>
	private void OnDisable () {
		isInMove = false;
	}

	public void ClampValues () {
		selectedSlotIndex = Mathf.Clamp (selectedSlotIndex, 0, slots.Count-1);
	}

	protected override void FixedUpdateScroll() {
		if (DDManager.inDrag == true || isSelected == false)
			return;
		
		if(GUIManager.GUISheet.isFocused == false &&
		   GUIManager.isGUIRestplaceActive == false &&
		   GUIManager.isGUIPoopplaceActive == false)
			return;
		
		if (isInMove == true)
			return;
		
		float axisValueVertical = KeyManager.GetMultipleAxis ("GUIScrollListVertical", 2);
		float axisValueHorizontal = KeyManager.GetMultipleAxis ("GUIScrollListHorizontal", 2);
		
		// Both axes inside the dead zone count as a release: the repeat count restarts and a fresh
		// selection may move from now on.
		if (Mathf.Abs (axisValueVertical) < GUIManager.MovingSensitivity &&
		    Mathf.Abs (axisValueHorizontal) < GUIManager.MovingSensitivity) {
			freshSelected = false;
			stepHolding = 0;
			return;
		}
		
		if (freshSelected == true)
			return;
		
		// Only one direction is taken per step, with vertical checked before horizontal.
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
		
		// The delay is DefaultMoveDelay raised to the hold count. With 0.5, steps wait 0.5 s, then
		// 0.25 s, then 0.125 s. Once the delay is no longer than one frame, no wait starts and the
		// selection moves every frame.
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
		ChooseElement (-grid.constraintCount);
		
		stepHolding++;
		
		float x = Mathf.Pow (GUIManager.DefaultMoveDelay, stepHolding);
		if (x > Time.deltaTime) {
			StartCoroutine (WaitForDelay (x));
		}
	}

	public void ChooseDownElement() {
		ChooseElement (grid.constraintCount);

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

	/// <summary>
	/// A sign of ±constraintCount moves a whole row and leaves the index unchanged at the top or
	/// bottom. ±1 moves within a row. At the first or last column it hands focus to the
	/// neighbouring area, but only while stepHolding is still 0, so holding sideways doesn't jump
	/// on through areas. Returns false only for 0.
	/// </summary>
	public bool ChooseElement(int sign) {
		if (sign == 0)
			return false;
	
		if (sign == grid.constraintCount) {
			if (selectedSlotIndex + sign < slots.Count) {
				selectedSlotIndex += sign;
			}
			ChooseElement ();
		} else if (sign == -grid.constraintCount) {
			if (selectedSlotIndex + sign >= 0) {
				selectedSlotIndex += sign;
			}
			ChooseElement ();
		} else if (sign == -1) {
			if (selectedSlotIndex % grid.constraintCount == 0) {
				if (stepHolding < 1) {
					GUISheetSelectableManager.ChangeSelectedArea (OnSelectLeft());
				}
			} else {
				selectedSlotIndex += sign;
				ChooseElement ();
			}
		} else {
			if (selectedSlotIndex % grid.constraintCount == (grid.constraintCount-1)) {
				if (stepHolding < 1) {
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
		ClampValues ();
		
		if (selectedSlot != null) {
			selectedSlot.SetSelected(false);
		}
		
		selectedSlot = slots[selectedSlotIndex];
		selectedSlot.SetSelected (true);
	}

	public override void Deselect() {
		isSelected = false;
		if (selectedSlot != null) {
			selectedSlot.SetSelected(false);
		}
		
		GUISheetSelectableManager.Instance.actualSelectableArea = null;
	}

	public override bool GetSelected() {
		return isSelected;
	}

	public override int GetSelectedIndex() {
		return selectedSlotIndex;
	}

	public override void OnDrag(Slot _slot) {
		DDManager.BeginDrag (_slot);
	}

	public override void Select(int _index) {
		isSelected = true;
		freshSelected = true;//inventory dostalo selected ale jeste neco jineho je oznacene tak se nezmeni ten index v inventory
		
		// Starting at -1 and stepping by +1 lands on slot 0: -1 % constraintCount is -1, which
		// never matches the last column, so the index becomes 0.
		selectedSlotIndex = -1;
		ChooseElement (+1);

		if(GUISheetSelectableManager.wantShowSelectableSlot == false)
			PointerExit();
	}

	public override void SelectOnEnter(Slot _slot) {
		isSelected = true;
		
		selectedSlotIndex = (int)_slot.id;
		ChooseElement ();
		
		GUIManager.GUISheet.inventoryArea.gameObject.SetActive(true);
		
		if(GUIManager.GUISheet.inventoryArea.selectedSlot != null)
			GUIManager.GUISheet.inventoryArea.selectedSlot.SetSelected(false);
	}
}
