/*
 * Offers the items stored in Character.Instance.deathItems under the current conversation NPC's
 * archetype, one slot per item, with no filtering. Init builds the slots from that list.
 * DeleteItem removes or reduces the matching entry when an item is taken, charges cash and
 * rebuilds the grid. Slot ids equal list positions, which LockSlot, UnlockSlot and DeleteItem
 * depend on.
 */
using System.Collections.Generic;
using Game.Audio;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUISheetScrollItemTableDeathItemShop : GUISheetScrollItemTable {
    public List<SlotDeathItemShop> allSlots;

	/// <summary>
	/// Clears any earlier fake and item slots, then fills the grid with rows * columns fake slots
	/// before any item slot exists, for example 24 for 4 rows of 6.
	/// </summary>
	public override void Load() {
		for (int i = 0; i < fakeSlots.Count; i++) {
			DestroyImmediate (fakeSlots[i].gameObject);
		}
		fakeSlots.Clear();
		
		slots = new List<Slot>();
		
		if (allSlots != null && allSlots.Count != 0) {
			for (int i = 0; i < allSlots.Count; i++) {
				DestroyImmediate (allSlots[i].gameObject);
			}
			allSlots.Clear();
		}
		else {
			allSlots = new List<SlotDeathItemShop>();
		}

		for (int i = 0; i < rows * columns; i++) {
			Transform fs = Instantiate(fakeSlotPrefab);
			fs.SetParent(elementGrid.transform);
			fs.localScale = Vector3.one;
			fakeSlots.Add(fs);
		}
	}

    public void Init() {
        // Without an entry for this archetype, Init returns at once and leaves the current slots
        // in place.
        if(!Character.Instance.deathItems.ContainsKey(GUIManager.GUIConversation.activeConversation.myNPC.Archetype()))
            return;

        for (int i = 0; i < allSlots.Count; i++) {
            DestroyImmediate(allSlots[i].gameObject);
        }
        allSlots.Clear();
        slots.Clear();

        List<BaseItem> deathItems = Character.Instance.deathItems[GUIManager.GUIConversation.activeConversation.myNPC.Archetype()];
        for (int i = 0; i < deathItems.Count; i++) {
            Transform trFirst = Instantiate(slotPrefab);
            SlotDeathItemShop sdis = trFirst.GetComponent<SlotDeathItemShop>();
            trFirst.SetParent(elementGrid.transform);
            trFirst.localScale = Vector3.one;
            allSlots.Add(sdis);
            // Fake slots were parented first, so moving each item slot to sibling index Count - 1
            // places the item slots ahead of them in the grid.
            trFirst.SetSiblingIndex(allSlots.Count - 1);
            allSlots[i].Initialize(deathItems[i], (uint)i, this, GUIManager.GUISheet.sellArea, true, SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, true);
            slots.Add(allSlots[i]);
        }

        // The scroll bar's row height is one cell plus spacing, and an empty list uses a fixed
        // height instead.
        if (slots.Count != 0) {
            if (scrollBar != null) {
                scrollBar.Init(rows, elementGrid.cellSize.y + elementGrid.spacing.y, elementGrid.spacing.y);
            }
        } else {
            if (scrollBar != null) {
                scrollBar.Init(rows, 60f, elementGrid.spacing.y);
            }
        }
    }

    private void Update () {
		BaseUpdateElement();
		FixedUpdateScroll();
	}

    #region implemented abstract members of GUISheetBaseAreaWithItems
    
    public override void AddItem(BaseItem _item) {/*DO NOTHING HERE*/}
    
    public override bool DeleteItem(uint _slotID, int _countItem) {
        List<BaseItem> deathItems = Character.Instance.deathItems[GUIManager.GUIConversation.activeConversation.myNPC.Archetype()];        
        // Entries are matched by item id. Gear, sleeping bags and hideout interiors must also be
        // Equals to the slot's item, or the search moves on to the next entry with that id.
        for (int i = 0; i < deathItems.Count; i++) {
            if(slots[(int)_slotID].item.id == deathItems[i].id) {
                bool erase = false;
                bool shouldBeGivenMoney = false;
                switch (deathItems[i].type) {
                    case BaseItem.Type.Gear:
                        if(Gear.Equals((Gear)slots[(int)_slotID].item, (Gear)deathItems[i])) {
                            deathItems.RemoveAt(i);
                            erase = true;
                            shouldBeGivenMoney = true;
                        }
                        break;
                    case BaseItem.Type.SleepingBag:
                        if(SleepingBag.Equals((SleepingBag)slots[(int)_slotID].item, (SleepingBag)deathItems[i])) {
                            deathItems.RemoveAt(i);
                            erase = true;
                            shouldBeGivenMoney = true;
                        }
                        break;
                    case BaseItem.Type.HideoutInterior:
                        if(HideoutInterior.Equals((HideoutInterior)slots[(int)_slotID].item, (HideoutInterior)deathItems[i])) {
                            // Stacked entries lose _countItem units and are removed only when none
                            // remain: with actualStockCount 3, taking 2 leaves 1 and taking 3
                            // removes the entry.
                            deathItems[i].actualStockCount -= _countItem;
                            shouldBeGivenMoney = true;
                            if(deathItems[i].actualStockCount <= 0) {
                                deathItems.RemoveAt(i);
                                erase = true;
                            }
                        }
                        break;
                    case BaseItem.Type.Weapon:
                        // Weapons end the search with false, before any cash change.
                        Debug.LogError("Neimplementovane");
                        return false;
                    default:
                        deathItems[i].actualStockCount -= _countItem;
                        shouldBeGivenMoney = true;
                        if(deathItems[i].actualStockCount <= 0) {
                            deathItems.RemoveAt(i);
                            erase = true;
                        }
                        break;
                }
                // The cash change is negative: a unit's price at 0.5f times the count, as the dialog
                // shows it. Init rebuilds every slot, so slot indices are invalid afterwards, and the
                // method returns before the loop touches the changed list again.
                if(shouldBeGivenMoney) {
                    AudioEffects.instance.PlayUISound(AudioHashDatabase.HashMoney);
                    Character.Instance.numHolder.ChangeNum("cash", -Character.GetPriceOfItem(slots[(int)_slotID].item.price, 0.5f) * _countItem, true);
                    Init();
                    return true;
                }
            }
        }

        // Also reached when no entry with the slot item's id passed its check.
        return false;
	}

	#endregion

	public override void Deselect() {
        // Turning the object off and on runs OnDisable, which clears isInMove, and stops any
        // WaitForDelay that is running.
        gameObject.SetActive(false);
        isSelected = false;

        gameObject.SetActive(true);

        if (selectedSlot != null) {
			selectedSlot.SetSelected(false);
		}

        GUISheetItemDetail.Hide();
        GUISheetSelectableManager.Instance.actualSelectableArea = null;
	}

	#region implemented abstract members of GUISheetBaseAreaWithItems

	public override bool IsFreeSpaceForItem(BaseItem _item) {
		return true;
	}

	public override void LockSlot(uint _slotID) {
		// The slot id is used as a position in slots; Init numbers slots by position, and
		// CheckFilterOnSlot keeps every slot.
		slots[(int)_slotID].Lock (true);
	}
	
	public override void UnlockSlot(uint _slotID) {
		slots[(int)_slotID].Lock (false);
	}

	#endregion

	

	#region implemented abstract members of GUISheetScrollItemTable

	public override void CheckFilterOnSlot(int _indexSlot) {
        // Every slot passes the filter: each is added to slots and activated, so slots mirrors
        // allSlots in order.
        slots.Add(allSlots[_indexSlot]);
        allSlots[_indexSlot].SetActive(true);
	}

	public override Slot GetAllSlots(int index) {
		if (index >= 0 && index < allSlots.Count) {
			return allSlots[index];
		}

		return null;
	}

	public override int CountAllSlots() {
		return allSlots.Count;
	}

	#endregion

	#region implemented abstract members of GUISheetScrollItemTable

	public override void RemoveAtAllSlots(int index) {
		if (index >= 0 && index < allSlots.Count) {
			allSlots.RemoveAt(index);
		}
	}

	public override void InsertAllSlots(int index, Slot _sl) {
		allSlots.Insert(index, (SlotDeathItemShop)_sl);
	}

	#endregion

	#region implemented abstract members of GUISheetScrollItemTable

	/// <summary>
	/// Unlike the int overload, this one has no range check and expects a valid index.
	/// </summary>
	public override Slot GetAllSlots (uint index) {
		return allSlots[(int)index];
	}

	#endregion

	#region IPointerExitHandler implementation

	public override bool CanPointExit () {
		return true;
	}

	#endregion
}
