/*
 * A cell of the decoration picker that holds one hideout interior item, taken either from the
 * inventory or from one hideout's stash. SetInventorySlot and SetStashSlot record the source and
 * hideout, initialise the base slot with a clone of the item, and then run CheckLocked. For stash
 * slots, CheckLocked derives isLocked, and sometimes the stock count, from that hideout's stash
 * lock tables. Pressing confirm asks the network manager to start building when the slot is
 * unlocked, has stock, the hideout is in choosing mode and the hideout has space left.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDecorateScrollTableSlot : Slot
{
    /// <summary>
    /// Only CheckLocked changes this, and only for stash slots.
    /// </summary>
    public bool isLocked;
    public Character.TypeOfRepository source;
    public uint hideoutID;
    /// <summary>
    /// Hideout that owns the stash, looked up by id; it is null for inventory slots.
    /// </summary>
    public Hideout myHideout;

    public void SetInventorySlot(HideoutInterior item, uint _id)
    {
        source = Character.TypeOfRepository.Inventory;
        id = _id;
        hideoutID = 0;
        myHideout = null;
        Initialize(item.Clone(true), _id, GUIManager.GUIDecorate.itemTable, null, false, SpriteDatabase.Instance.decorateSlotNormal, SpriteDatabase.Instance.decorateSlotSelected, true);
        CheckLocked();
    }

    public void SetStashSlot(HideoutInterior item, uint _id, uint _hideoutID)
    {
        source = Character.TypeOfRepository.Stash;
        id = _id;
        hideoutID = _hideoutID;
        myHideout = NetSyncManagerHideout.Get(hideoutID);
        Initialize(item.Clone(true), _id, GUIManager.GUIDecorate.itemTable, null, false, SpriteDatabase.Instance.decorateSlotNormal, SpriteDatabase.Instance.decorateSlotSelected, true);
        CheckLocked();
    }

    public override void ActionAfterPressA()
    {
        if (item != null && IsInteractiveWithPressA())
        {
            // One more piece must fit: 9 of 10 used allows building, while 10 of 10 shows a
            // full-hideout notification.
            if (Character.myHideout.actualSpace + 1 <= Character.myHideout.maxSpace)
            {
                NetSyncManagerHideout.Instance.Action_WantStartBuilding((HideoutInterior)item, source);
            }
            else
            {
                BigNotificationManager.ShowText("BigNotif_HO_Building_HideoutIsFull", StringsManager.Get("BigNotif_HO_Building_HideoutIsFull"));
            }
        }
    }

    /// <summary>
    /// A locked stash slot index takes priority; then a locked interior is locked only when no
    /// copies remain available, and its stock is set to that available count; otherwise the slot is
    /// unlocked. If the item isn't found in the stash, the method returns and isLocked keeps its
    /// old value.
    /// </summary>
    public void CheckLocked()
    {
        if (source == Character.TypeOfRepository.Stash)
        {
            bool isInLockedInteriors = myHideout.stash.lockedInteriors.ContainsKey(item.id);
            int indexInStash = myHideout.stash.GetItemIndexFromStashById(item.id);
            bool isInLockedSlots = false;
            if (indexInStash == -1)
                return;

            isInLockedSlots = myHideout.stash.lockedSlots.Contains((uint)indexInStash);
            if (isInLockedSlots)
            {
                isLocked = true;
            }
            else if (isInLockedInteriors)
            {
                item.actualStockCount = myHideout.stash.CountAvailableInteriors(item.id);
                if (item.actualStockCount > 0)
                {
                    isLocked = false;
                }
                else
                {
                    isLocked = true;
                }
            }
            else
            {
                isLocked = false;
            }
        }
        else // Seulement pour Stash Actuellement
        {
        }
    }

    public override void ActionAfterPressX()
    {

    }

    public override void ActionAfterPressY()
    {
    }
    

    public override bool IsInteractiveWithPressA()
    {
        // A stock of 0 makes the slot inert even when it is unlocked.
        return !isLocked && item.actualStockCount > 0 && Character.hideoutMode == Hideout.Mode.GUIChoosing;
    }

    public override void OnButtonDown()
    {
        // The callback is passed along with the button name, and the same action runs when the
        // button is pressed this frame.
        if (IsInteractiveWithPressA() &&
            KeyManager.GetButtonDown("GUISheetSlotPressA", "Decorate_ChooseItem", WantInteractWithSlotA))
        {
            WantInteractWithSlotA();
        }
    }

    public override void OnChangeItem()
    {
    }
}
