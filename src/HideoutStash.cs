/*
 * Stores a hideout's items in content, grouped by type in the order of
 * Character.Instance.InventoryTypeOrder and sorted by id within each group, with
 * countItemsInCategories holding each group's size so the insertion point can be computed. A
 * non-stockable item takes one entry per unit, while stockable units share one entry whose stock
 * count grows. lockedInteriors counts locked units per item id, and lockedSlots holds locked
 * content indices that must be shifted when entries move. GetData and LoadData pass these
 * collections by reference, and UI refreshes can be queued onto a sync queue for another thread to
 * run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HideoutStash
{
	public struct Data
	{
		public List<BaseItem> content;

		public Dictionary<uint, int> lockedInteriors;

		public List<uint> lockedSlots;

		public uint myHideoutID;

		public Dictionary<BaseItem.Type, int> countItemsInCategories;
	}

	public enum ChangeAction
	{
		Update,
		Add,
		Remove,
		Load,
		ChangeLock = 5
	}

	public Hideout myHideout;

	public float capacityWeight;

	public Dictionary<uint, int> lockedInteriors;

	/// <summary>
	/// Every type that can enter the stash needs a key here, or InsertToStashAndClassify throws
	/// KeyNotFoundException. OnRestart seeds seven types with 0.
	/// </summary>
	public Dictionary<BaseItem.Type, int> countItemsInCategories = new Dictionary<BaseItem.Type, int>();

	public List<BaseItem> content = new List<BaseItem>();

	public List<uint> lockedSlots = new List<uint>();

	/// <summary>
	/// The getter returns the number of entries in content, so a stockable stack counts as one and
	/// each non-stockable unit counts as one.
	/// </summary>
	public float actualWeight
	{
		get
		{
			return (float)this.content.Count;
		}
		set
		{
		}
	}

	public HideoutStash(Hideout _hideout)
	{
		this.myHideout = _hideout;
		this.content = new List<BaseItem>();
		this.OnRestart();
	}

	public void OnRestart()
	{
		this.actualWeight = 0f;
		this.lockedInteriors = new Dictionary<uint, int>();
		this.lockedSlots.Clear();
		this.countItemsInCategories = new Dictionary<BaseItem.Type, int>();
		this.countItemsInCategories.Add(BaseItem.Type.Gear, 0);
		this.countItemsInCategories.Add(BaseItem.Type.Bag, 0);
		this.countItemsInCategories.Add(BaseItem.Type.Consumable, 0);
		this.countItemsInCategories.Add(BaseItem.Type.HideoutInterior, 0);
		this.countItemsInCategories.Add(BaseItem.Type.Scrap, 0);
		this.countItemsInCategories.Add(BaseItem.Type.LockKey, 0);
		this.countItemsInCategories.Add(BaseItem.Type.SleepingBag, 0);
		this.content.Clear();
	}

	/// <summary>
	/// Capacity is the hideout's stash bonus plus the configured default, for example 20 + 10 = 30.
	/// </summary>
	public void ActualizeCapacityWeight()
	{
		this.capacityWeight = this.myHideout.behaviour_Stash + GameConfiguration.goldenConfig.hideout.defaultStash;
	}

	public void AddItem(BaseItem item, bool mainThread)
	{
		if (!item.isStockable)
		{
			// Each unit is cloned with a stock of 1 so that it gets its own sorted entry. The
			// passed item itself is never stored.
			for (int i = 0; i < (int)item.actualStockCount; i++)
			{
				BaseItem baseItem = item.Clone(true);
				baseItem.actualStockCount = 1;
				this.InsertToStashAndClassify(baseItem);
			}
		}
		else
		{
			int itemIndexFromStashById = this.GetItemIndexFromStashById(item.id);
			if (itemIndexFromStashById == -1)
			{
				// A new stockable item is stored as the same object, so later changes to its stock
				// count through the caller's reference show up in the stash.
				this.InsertToStashAndClassify(item);
			}
			else
			{
				this.content[itemIndexFromStashById].actualStockCount += item.actualStockCount;
			}
		}
		this.actualWeight += item.weight * (float)item.actualStockCount;
	}

	public bool RemoveItem(BaseItem item, int slotID = -1)
	{
		if (item == null)
		{
			return false;
		}
		for (int i = 0; i < this.content.Count; i++)
		{
			BaseItem baseItem = this.content[i];
			if (baseItem.id == item.id)
			{
				// A non-stockable item must match on id and on its type-specific Equals. If it
				// does not, the search continues to the next entry with the same id, so the exact
				// unit is removed.
				if (!item.isStockable)
				{
					bool flag = false;
					switch (item.type)
					{
					case BaseItem.Type.Gear:
						if (!Gear.Equals((Gear)baseItem, (Gear)item))
						{
							flag = true;
						}
						break;
					case BaseItem.Type.HideoutInterior:
						if (!HideoutInterior.Equals((HideoutInterior)baseItem, (HideoutInterior)item))
						{
							flag = true;
						}
						break;
					case BaseItem.Type.SleepingBag:
						if (!SleepingBag.Equals((SleepingBag)baseItem, (SleepingBag)item))
						{
							flag = true;
						}
						break;
					default:
						UnityEngine.Debug.LogError("neni stockable a nejedna se o gear, hideoutinterior, sleepingbag itemid= " + item.id);
						flag = true;
						break;
					}
					if (flag)
					{
						continue;
					}
					Dictionary<BaseItem.Type, int> dictionary = this.countItemsInCategories;
					BaseItem.Type type;
					BaseItem.Type key = type = item.type;
					int num = dictionary[type];
					dictionary[key] = num - 1;
					this.content.RemoveAt(i);
					this.actualWeight -= item.weight;
				}
				else
				{
					baseItem.actualStockCount -= item.actualStockCount;
					this.actualWeight -= baseItem.weight * (float)item.actualStockCount;
					// The entry and its category count are removed only once the stock drops to
					// zero or below. Otherwise the reduced stack stays in place.
					if ((int)baseItem.actualStockCount <= 0)
					{
						this.content.RemoveAt(i);
						Dictionary<BaseItem.Type, int> dictionary2 = this.countItemsInCategories;
						BaseItem.Type type;
						BaseItem.Type key2 = type = baseItem.type;
						int num = dictionary2[type];
						dictionary2[key2] = num - 1;
					}
				}
				return true;
			}
		}
		return false;
	}

	internal int GetItemIndexFromStashById(uint itemID)
	{
		for (int i = 0; i < this.content.Count; i++)
		{
			if (this.content[i].id == itemID)
			{
				return i;
			}
		}
		return -1;
	}

	public BaseItem GetItemFromStash(uint ItemID)
	{
		int itemIndexFromStashById = this.GetItemIndexFromStashById(ItemID);
		if (itemIndexFromStashById == -1)
		{
			return null;
		}
		return this.content[itemIndexFromStashById];
	}

	public bool IsEnoughPlaceForItem(BaseItem item)
	{
		this.ActualizeCapacityWeight();
		// A stockable item already in the stash always fits, because merging adds no new entry.
		if (!item.isStockable)
		{
			return this.actualWeight + item.weight <= this.capacityWeight;
		}
		return this.GetItemIndexFromStashById(item.id) != -1 || this.actualWeight + item.weight <= this.capacityWeight;
	}

	/// <summary>
	/// stockCount only scales the check for non-stockable items, which take one entry per unit. For
	/// example, 8 + 1 * 3 = 11 against a capacity of 10 returns false.
	/// </summary>
	public bool IsEnoughPlaceForItem(BaseItem item, int stockCount)
	{
		this.ActualizeCapacityWeight();
		if (!item.isStockable)
		{
			return this.actualWeight + item.weight * stockCount <= this.capacityWeight;
		}
		return this.GetItemIndexFromStashById(item.id) != -1 || this.actualWeight + item.weight <= this.capacityWeight;
	}

	private uint InsertToStashAndClassify(BaseItem item)
	{
		// The type's position in InventoryTypeOrder must exist; a type missing from it gives -1,
		// and the indexing below then throws.
		int num = Character.Instance.InventoryTypeOrder.IndexOf(item.type);
		int num2 = 0;
		// num2 is the start of the type's group, found by adding up the sizes of every group
		// before it. For example, with Gear 2 and Bag 1 ahead of Consumables, the group starts at
		// 3, and with 3 Consumables the new item goes in at index 6, the end of its group.
		for (int i = 0; i < num; i++)
		{
			num2 += this.countItemsInCategories[Character.Instance.InventoryTypeOrder[i]];
		}
		int num3 = num2 + this.countItemsInCategories[Character.Instance.InventoryTypeOrder[num]];
		// The count is raised before sorting, so the group now spans num2 through num3 inclusive.
		this.countItemsInCategories[Character.Instance.InventoryTypeOrder[num]]++;
		if (num3 >= this.content.Count)
		{
			this.content.Add(item);
		}
		else
		{
			this.content.Insert(num3, item);
		}
		this.BubbleSort(num2, num3);
		uint result;
		if (!item.isStockable)
		{
			int num4 = this.content.IndexOf(item);
			if (num4 == -1)
			{
				UnityEngine.Debug.LogError("InsertToStashAndClassify zarazen do stashe, ale indexof/item) vratil -1 jedna se o " + item.titleKey + " s id:" + item.id);
				result = 0u;
			}
			else
			{
				result = (uint)num4;
			}
		}
		else
		{
			result = (uint)this.GetItemIndexFromStashById(item.id);
		}
		return result;
	}

	/// <summary>
	/// Sorts content[from..to] inclusive by ascending id, which keeps ids in order within the type
	/// group just extended.
	/// </summary>
	private void BubbleSort(int from, int to)
	{
		if (to - from == 0)
		{
			return;
		}
		int num = to - from;
		for (int i = 0; i < num; i++)
		{
			for (int j = 0; j < num - i; j++)
			{
				if (this.content[from + j + 1].id < this.content[from + j].id)
				{
					BaseItem value = this.content[from + j + 1];
					this.content[from + j + 1] = this.content[from + j];
					this.content[from + j] = value;
				}
			}
		}
	}

	/// <summary>
	/// When both an added and a removed item are given, only the added interior updates the
	/// decorate table.
	/// </summary>
	private void InternalActualizeSlots(Hideout hideout, BaseItem addedItem = null, BaseItem removedItem = null)
	{
		if (addedItem != null && addedItem.type == BaseItem.Type.HideoutInterior)
		{
			GUIManager.GUIDecorate.itemTable.ActualizeStashItems(HideoutStash.ChangeAction.Add, hideout, (HideoutInterior)addedItem);
		}
		else if (removedItem != null && removedItem.type == BaseItem.Type.HideoutInterior)
		{
			GUIManager.GUIDecorate.itemTable.ActualizeStashItems(HideoutStash.ChangeAction.Remove, hideout, (HideoutInterior)removedItem);
		}
		GUIManager.GUISheet.stashArea.ActualizeSlots(HideoutStash.ChangeAction.Add);
	}

	public void ActualizeSlots(bool mainThread, Hideout hideout, BaseItem addedItem = null, BaseItem removedItem = null)
	{
		if (mainThread)
		{
			this.InternalActualizeSlots(hideout, addedItem, removedItem);
		}
		else
		{
			// The queue is locked while enqueuing, so a call from another thread defers the
			// refresh until the queue is drained.
			lock (Steamworks.SteamP2PManager.activeManager.SyncOperationsQueue)
			{
				Steamworks.SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
				{
					this.InternalActualizeSlots(hideout, addedItem, removedItem);
				});
			}
		}
	}

	public bool IsItemUnlockAndAvailable(uint indexItem)
	{
		// indexItem is a content index, so it must be within range. An item is unavailable if its
		// slot is locked or any of its units is locked.
		return !this.lockedSlots.Contains(indexItem) && !this.lockedInteriors.ContainsKey(this.content[(int)indexItem].id);
	}

	/// <summary>
	/// The item must be in the stash, because the stock count is read from it without a null check.
	/// Locked units are subtracted, for example 5 in stock with 2 locked gives 3.
	/// </summary>
	public int CountAvailableInteriors(uint itemID)
	{
		if (this.lockedSlots.Contains((uint)this.GetItemIndexFromStashById(itemID)))
		{
			return 0;
		}
		if (this.lockedInteriors.ContainsKey(itemID))
		{
			return this.GetItemFromStash(itemID).actualStockCount - this.lockedInteriors[itemID];
		}
		return this.GetItemFromStash(itemID).actualStockCount;
	}

	/// <summary>
	/// Gear always counts as 1, and an id with any locked units reports 0 even if some units remain
	/// unlocked.
	/// </summary>
	internal int HasItem(uint itemID)
	{
		BaseItem itemFromStash = this.GetItemFromStash(itemID);
		if (itemFromStash == null)
		{
			return 0;
		}
		if (itemFromStash.type == BaseItem.Type.Gear)
		{
			return 1;
		}
		if (this.lockedInteriors.ContainsKey(itemID))
		{
			return 0;
		}
		return itemFromStash.actualStockCount;
	}

	/// <summary>
	/// The id's lock entry is dropped only when its count reaches exactly 0.
	/// </summary>
	public void UnlockItem(uint _itemID, int countItems)
	{
		if (!this.lockedInteriors.ContainsKey(_itemID))
		{
			UnityEngine.Debug.LogError("chces unlocknout item, ktery neni lockly jedna se o item s id " + _itemID);
			return;
		}
		Dictionary<uint, int> dictionary;
		uint key;
		(dictionary = this.lockedInteriors)[key = _itemID] = dictionary[key] - countItems;
		if (this.lockedInteriors[_itemID] == 0)
		{
			this.lockedInteriors.Remove(_itemID);
		}
	}

	public void LockItem(uint _itemID)
	{
		if (this.lockedInteriors.ContainsKey(_itemID))
		{
			Dictionary<uint, int> dictionary;
			uint key;
			(dictionary = this.lockedInteriors)[key = _itemID] = dictionary[key] + 1;
		}
		else
		{
			this.lockedInteriors.Add(_itemID, 1);
		}
	}

	public void UnlockSlot(uint _slotID)
	{
		if (!this.lockedSlots.Contains(_slotID))
		{
			return;
		}
		this.lockedSlots.Remove(_slotID);
	}

	/// <summary>
	/// When an entry is removed, locked indices at or above the removed index move down by one, and
	/// when one is inserted they move up. For example, slots [2, 5] with a removal at 3 become [2,
	/// 4].
	/// </summary>
	public void RecountAllLockSlots(int _deletedIndex, bool becauseOfRemove)
	{
		for (int i = 0; i < this.lockedSlots.Count; i++)
		{
			if ((long)(ulong)this.lockedSlots[i] >= (long)_deletedIndex)
			{
				if (becauseOfRemove)
				{
					this.lockedSlots[i]--;
				}
				else
				{
					this.lockedSlots[i]++;
				}
			}
		}
	}

	/// <summary>
	/// A value of -1 for either index means there is nothing to shift, and the slot is returned
	/// unchanged.
	/// </summary>
	public int GetRecountLockSlot(int _deletedIndex, int lockSlotID, bool becauseOfRemove)
	{
		if (lockSlotID == -1)
		{
			return lockSlotID;
		}
		if (_deletedIndex == -1)
		{
			return lockSlotID;
		}
		if (_deletedIndex <= lockSlotID)
		{
			if (becauseOfRemove)
			{
				return lockSlotID - 1;
			}
			return lockSlotID + 1;
		}
		else
		{
			return lockSlotID;
		}
	}

	/// <summary>
	/// The returned struct shares the stash's lists and dictionaries, so any change to it also
	/// changes this stash.
	/// </summary>
	public HideoutStash.Data GetData()
	{
		return new HideoutStash.Data
		{
			myHideoutID = this.myHideout.hideoutID,
			content = this.content,
			countItemsInCategories = this.countItemsInCategories,
			lockedInteriors = this.lockedInteriors,
			lockedSlots = this.lockedSlots
		};
	}

	/// <summary>
	/// Takes over the received collections directly and finds the owning hideout again by its id.
	/// </summary>
	public void LoadData(HideoutStash.Data recieveData)
	{
		this.myHideout = NetSyncManagerHideout.Get(recieveData.myHideoutID);
		this.lockedSlots = recieveData.lockedSlots;
		this.lockedInteriors = recieveData.lockedInteriors;
		this.actualWeight = 0f;
		this.content = recieveData.content;
		this.countItemsInCategories = recieveData.countItemsInCategories;
	}
}
