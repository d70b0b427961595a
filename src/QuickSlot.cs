/*
 * A quick slot bound to an inventory slot. Its mySlot setter keeps item in sync, and if the slot
 * is missing or has no item it clears both and shows watterSprite; it then refreshes the HUD and
 * the inventory's quick-slot markers. Pressing A uses the item, or assigns into this slot when the
 * quick-slot area is choosing a type. Pressing X clears the binding.
 */
using UnityEngine;

public class QuickSlot : Slot
{
	public int quickSlotID;
	public int permanentSlotID;
	public enum Type
	{
		Consumable = 0,
		Usable = 1,
		Weapon = 2,
		NOTHING = 3,
	};
	public Type myType; 
	
	[SerializeField]
	private SlotInventory _mySlot;
	public SlotInventory mySlot
	{
		get
		{
			return this._mySlot;
		}
		// Every assignment, including null, runs both refresh calls.
		set
		{
			this._mySlot = value;;
			
			
			if (mySlot != null && mySlot.item != null)
			{
				this.item = mySlot.item;
			}
			else
			{
				this._mySlot = null;
				this.item = null;
				ItemImg.sprite = watterSprite;
			}
			
			GUIManager.Instance.hudQuickSlotManager.ActualizeQuickSlot(myType, quickSlotID);
			GUIManager.GUISheet.inventoryArea.ActualizeQuickSlotsInSlots();
		}
	}
	
	public Sprite watterSprite;
	
	public void Use()
	{
		ItemDatabase.QuickSlotUseItem(mySlot);
	}
	
	public override void OnChangeItem()
	{
	}
	
	public override bool IsInteractiveWithPressA()
	{
		// Interactive whenever a type is being chosen, or when nothing is being chosen and a slot
		// is bound, since && binds tighter than ||.
		if (GUIManager.GUISheet.invmanager.quickSlotArea.choosingQSType == QuickSlot.Type.NOTHING && this.mySlot != null || GUIManager.GUISheet.invmanager.quickSlotArea.choosingQSType != QuickSlot.Type.NOTHING)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	
	public override void OnButtonDown()
	{
		// Input is ignored while an item is being dragged.
		if (DDManager.inDrag)
		{
			return;
		}
		
		if (GUIManager.GUISheet.invmanager.quickSlotArea.choosingQSType == QuickSlot.Type.NOTHING)
		{
			if (this.mySlot != null)
			{
                if (KeyManager.GetButtonDown("GUISheetSlotPressA", "QuickSlot_use", this.WantInteractWithSlotA))
                {
					this.WantInteractWithSlotA();
				}

			    
			    if (KeyManager.GetButtonDown("GUISheetSlotPressX", "QuickSlot_unequipe", this.WantInteractWithSlotX))
				{
					this.WantInteractWithSlotX();
			    }
            }
		}
		else
		{
			if (KeyManager.GetButtonDown("GUISheetSlotPressA", "QuickSlot_equipe", this.WantInteractWithSlotA))
			{
				this.WantInteractWithSlotA();
			}
		}
	}
	
	public override void ActionAfterPressA()
	{
		if (GUIManager.GUISheet.invmanager.quickSlotArea.choosingQSType == QuickSlot.Type.NOTHING)
		{
			this.Use();
		}
		else
		{
			GUIManager.GUISheet.invmanager.quickSlotArea.ChooseQuickSlot(this);
		}
	}
	
	public override void ActionAfterPressY()
	{
	}
	
	public override void ActionAfterPressX()
	{
		// Goes through the setter, so the item is cleared and the HUD refreshed.
		mySlot = null;
	}
}
