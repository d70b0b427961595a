/*
 * One entry in the rest list. Pressing A starts a rest with this slot's bag, which is allowed only
 * when hasSleepingBag at the slot's id is true. A badge shows how many sleeps the player's copies
 * of this bag have left.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class GUIRestplace_Slot : Slot
{
	public Image imgCross;
	public Image img_Count;
	public TextMeshProUGUI tmp_Count;

	public override void OnButtonDown()
	{
		if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Rest_startRest", this.WantInteractWithSlotA))
		{
			this.WantInteractWithSlotA();
		}
	}

	public override void ActionAfterPressA()
	{
		Character.Instance.StartRest((SleepingBag)this.item);
	}

	public override void ActionAfterPressY()
	{
	}

	public override void ActionAfterPressX()
	{
	}

	public override bool IsInteractiveWithPressA()
	{
		return GUIRestplaceManager.hasSleepingBag[id];
	}

	/// <summary>
	/// Sums maxSleepCount minus actualUsedCount over every inventory slot with this item id. For
	/// example, bags at 2 of 5 and 5 of 5 used give 3. The badge is hidden at zero or below, and
	/// for a null or unowned item.
	/// </summary>
	public override void OnChangeItem()
	{
		if (this.item != null && Character.HasItem(this.item.id) > 0)
		{
			List<int> inventoryIndexes = Character.GetItemIndexFromInventoryById(this.item.id);
			int remainingSleeps = 0;
			for (int i = 0; i < inventoryIndexes.Count; i++)
			{
				SleepingBag sleepBag = (SleepingBag)Character.Inventory[inventoryIndexes[i]];
				remainingSleeps += sleepBag.maxSleepCount - sleepBag.actualUsedCount;
			}

			if (remainingSleeps <= 0)
			{
				img_Count.gameObject.SetActive(false);
			}
			else
			{
				tmp_Count.text = remainingSleeps.ToString();
				img_Count.gameObject.SetActive(true);
			}
			return;
		}

		img_Count.gameObject.SetActive(false);
	}
}
