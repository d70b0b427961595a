/*
 * Base for sheet areas that hold item slots. Directional navigation returns neighbour areas
 * assigned from outside, and subclasses supply the slot handling. BaseUpdateElement forwards
 * button presses to the selected slot, and PointerExit clears that selection and resets the detail
 * panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GUISheetBaseAreaWithItems : IGUISheetSelectableArea
{
	public List<Slot> slots;

	public IGUISheetSelectableArea upArea;

	public IGUISheetSelectableArea downArea;

	public IGUISheetSelectableArea leftArea;

	public IGUISheetSelectableArea rightArea;

	public Slot selectedSlot;

	public abstract GUISheetDropableArea.Type GetDropableType();

	public override IGUISheetSelectableArea OnSelectDown()
	{
		return this.downArea;
	}

	public override IGUISheetSelectableArea OnSelectUp()
	{
		return this.upArea;
	}

	public override IGUISheetSelectableArea OnSelectLeft()
	{
		return this.leftArea;
	}

	public override IGUISheetSelectableArea OnSelectRight()
	{
		return this.rightArea;
	}

	public abstract void SelectOnEnter(Slot _slot);

	public abstract void OnDrag(Slot _slot);

	public abstract void Load();

	public abstract void AddItem(BaseItem _item);

	public abstract bool DeleteItem(uint _slotID, int _countItem);

	public abstract void LockSlot(uint _slotID);

	public abstract void UnlockSlot(uint _slotID);

	public abstract bool IsFreeSpaceForItem(BaseItem _item);

	protected void BaseUpdateElement()
	{
		// Presses reach the slot only when the sheet has focus, a slot is selected and this area
		// is the selected one.
		if (GUIManager.GUISheet.isFocused && this.selectedSlot != null && this.GetSelected())
		{
			this.selectedSlot.OnButtonDown();
		}
	}

	/// <summary>
	/// With the decorate GUI open, the panel shows nothing while relocating and the current hideout
	/// component otherwise; without that GUI, the item detail is shown empty.
	/// </summary>
	internal void PointerExit()
	{
		if (this.selectedSlot != null)
		{
			this.selectedSlot.SetSelected(false);
		}
		this.selectedSlot = null;
		if (GUIManager.isGUIDecorateActive)
		{
			if (Character.hideoutMode == Hideout.Mode.Relocating)
			{
				GUIManager.GUIDecorate.ShowItem(null, true);
			}
			else
			{
				GUIManager.GUIDecorate.ShowItem(NetSyncManagerHideout.myComponent, true);
			}
		}
		else
		{
			GUISheetItemDetail.Show(null);
		}
	}

	protected abstract void FixedUpdateScroll();
}
