/*
 * Abstract component for item tables: loading a list, adding an item, removing a count from a
 * slot, checking free space, and exposing the area that holds its slots.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUISheetBaseItemTable : MonoBehaviour
{
	public Slot selectedSlot;

	public abstract void Load(List<BaseItem> _items);

	public abstract void AddItem(BaseItem _item);

	public abstract void DeleteItem(int _slotID, int _countItem);

	public abstract bool IsFreeSpaceForItem(BaseItem _item);

	public abstract GUISheetBaseAreaWithItems GetMyArea();
}
