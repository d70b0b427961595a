/*
 * Inventory slot whose A, X and Y actions depend on the primary category of the open sheet: use or
 * equip in the inventory view, burning in the fireplace view, moving items into the stash.
 * OnButtonDown reads input only while the sheet is focused and not closing. It offers each action
 * through KeyManager with a help label, and in the inventory view it also maps quick-slot keys or
 * stick directions to equip and unequip calls on Character. The slot also shows a smell icon for
 * gear and a quick-slot badge that is set from outside through SetQuickSlot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotInventory : Slot
{
    /// <summary>
    /// Odor indicator, shown only when the slot holds Gear; OnChangeItem picks its sprite.
    /// </summary>
    public Image imgSmell;

    #region Protected
    /// <summary>
    /// Filled as out parameters by Character.Instance.IsSlotAlreadyInQuickSlot; OnButtonDown and
    /// ActionAfterPressX use the values from the call they have just made.
    /// </summary>
    QuickSlot.Type privateQSType;
    int privateQuickSlotID;
    #endregion

    #region Public

    /// <summary>
    /// Stick latches. Once a quick-slot direction fires, its flag blocks repeats until that axis
    /// falls back below GUIManager.MovingSensitivity, so holding the stick acts only once. Y covers
    /// the vertical axis and X the horizontal.
    /// </summary>
    bool xboxAlreadyButtonDownY = false;
    bool xboxAlreadyButtonDownX = false;
    /// <summary>
    /// Badge for the quick slot this item is assigned to; SetQuickSlot sets its sprite and
    /// QuickSlot_SetVisibility shows or hides it.
    /// </summary>
    public Image quickSlotImg;
    public bool isQuickSlot = false;

    #endregion

    #region Public

    /// <summary>
    /// Empty slots do nothing. In the inventory view the type checks run before isForHotSlot, so a
    /// Gear, Bag, Consumable or HideoutInterior item takes its type action even when it could also
    /// go in a hot slot. Gear is equipped by slot id, while bags and consumables are passed by item
    /// id.
    /// </summary>
    public override void ActionAfterPressA()
    {
        if (this.item != null)
        {
            switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
            {
                case GUISheetBasePrimaryManager.Category.Inv:
                    if (this.item.type == BaseItem.Type.Gear)
                    {
                        Character.SetGear(this.id);
                        return;
                    }
                    else if (this.item.type == BaseItem.Type.Bag)
                    {
                        Character.AddBag(this.item.id, false, -1);
                        return;
                    }
                    else if (this.item.type == BaseItem.Type.Consumable)    // consumable across net
                    {
                        Character.ConsumeItem(this.item.id);
                        return;
                    }
                    else if (this.item.type == BaseItem.Type.HideoutInterior)
                    {
                        HideoutInterior interior = (HideoutInterior)this.item;
                        GUIManager.CreateGUIUpgradeInterior(interior, this.id);
                        return;
                    }
                    else if (this.item.isForHotSlot)
                    {
                        ItemDatabase.QuickSlotUseItem(this);
                        return;
                    }
                    break;
                case GUISheetBasePrimaryManager.Category.Hideout:
                    break;
                case GUISheetBasePrimaryManager.Category.Exchange:
                    break;
                case GUISheetBasePrimaryManager.Category.Fireplace:

                    // Burns one unit: a clone with stock 1 is sent along with the slot id. Items
                    // flagged notForFire first open a yes/no dialog, whose StokeItemListener
                    // receives the same clone and id.
                    if (IsInteractiveWithPressA())
                    {
                        BaseItem fireItem = this.item.Clone(true);
                        fireItem.actualStockCount = 1;
                        if (fireItem.notForFire)
                        {
                            GUIManager.CreateGUIDialogYesNo(StringsManager.Get("GUIDialog_AreYouSureToBurnItem"), new StokeItemListener(fireItem, this.id));
                        }
                        else
                        {
                            NetSyncManagerFireplace.Instance.Action_AddItem(fireItem, this.id, true);
                        }
                    }
                    break;
                case GUISheetBasePrimaryManager.Category.Crafting:
                    break;
                case GUISheetBasePrimaryManager.Category.Stash:

                    // A stack of 5 or more opens the amount slider toward the stash area. Smaller
                    // stacks move one unit per press, so a stack of 3 takes three presses.
                    if (IsInteractiveWithPressA())
                    {
                        if (item.actualStockCount >= 5)
                        {
                            DDManager.ShowSlider(this, GUIManager.GUISheet.stashArea);
                        }
                        else
                        {
                            BaseItem stashItem = this.item.Clone(true);
                            stashItem.actualStockCount = 1;
                            NetSyncManagerHideout.Instance.Action_Stash_AddItem(stashItem, false, true, this.id);
                        }
                    }
                    break;
                case GUISheetBasePrimaryManager.Category.Shop:
                    break;
            }
        }
    }

    /// <summary>
    /// In the inventory view, removes one unit from this slot index; every other category ignores
    /// Y.
    /// </summary>
    public override void ActionAfterPressY()
    {
        if (this.item == null)
        {
            return;
        }
        switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
        {
            case GUISheetBasePrimaryManager.Category.Inv:
                Character.RemoveItemByIndex(this.id, 1, true);
                break;
            case GUISheetBasePrimaryManager.Category.Hideout:
                break;
            case GUISheetBasePrimaryManager.Category.Exchange:
                break;
            case GUISheetBasePrimaryManager.Category.Fireplace:
                break;
            case GUISheetBasePrimaryManager.Category.Crafting:
                break;
            case GUISheetBasePrimaryManager.Category.Stash:
                break;
        }
    }

    /// <summary>
    /// Toggles the quick-slot assignment of a hot-slot item. If the item is already assigned,
    /// equipping null at the found type and index clears it; otherwise the inventory manager starts
    /// choosing a quick slot for it.
    /// </summary>
    public override void ActionAfterPressX()
    {
        switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
        {
            case GUISheetBasePrimaryManager.Category.Inv:

                if (this.item != null)
                {
                    if (this.item.isForHotSlot)
                    {
                        if (Character.Instance.IsSlotAlreadyInQuickSlot(this, out privateQSType, out privateQuickSlotID))
                        {
                            Character.Instance.QuickSlot_Equipe(null, privateQSType, privateQuickSlotID);
                        }
                        else
                        {
                            GUIManager.GUISheet.invmanager.StartChooseQuickSlot(this);
                        }
                    }
                }
                break;
            case GUISheetBasePrimaryManager.Category.Hideout:
                break;
            case GUISheetBasePrimaryManager.Category.Exchange:
                break;
            case GUISheetBasePrimaryManager.Category.Fireplace:
                break;
            case GUISheetBasePrimaryManager.Category.Crafting:
                break;
            case GUISheetBasePrimaryManager.Category.Stash:
                break;
        }
    }

    /// <summary>
    /// Skipped during a drag, for an empty slot, and while the sheet is unfocused or playing its
    /// end animation. Each KeyManager.GetButtonDown call also registers a help label and a
    /// callback, and a true result starts the animated press.
    /// </summary>
    public override void OnButtonDown()
    {
        if (DDManager.inDrag) return;

        if (this.item == null)
            return;

        if(GUIManager.GUISheet.isFocused && !GUIManager.GUISheet.inEndAnimation)
        switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
        {
            case GUISheetBasePrimaryManager.Category.Inv:

                // a - Use / Upgrade
                if (IsInteractiveWithPressA())
                {
                    // Upgradable interiors are labelled Inventory_Upgrade and everything else
                    // Inventory_use; both run the same A action.
                    if (this.item.type == BaseItem.Type.HideoutInterior)
                    {
                        if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Inventory_Upgrade", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
                        {
                            this.WantInteractWithSlotA();
                        }
                    }
                    else if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Inventory_use", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
                    {
                        this.WantInteractWithSlotA();
                    }
                }


                // y - Remove item
                if (KeyManager.GetButtonDown("GUISheetSlotPressY", "Inventory_remove", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotY)))
                {
                    this.WantInteractWithSlotY();
                }
                
                // The quick-slot lookup runs on every call and refreshes privateQSType and
                // privateQuickSlotID. The X label and the direct keys below depend on these
                // values.
                if (this.item.isForHotSlot)
                {
                    bool isAlreadyEquip = Character.Instance.IsSlotAlreadyInQuickSlot(this, out privateQSType, out privateQuickSlotID);

                    if (isAlreadyEquip)
                    {
                        if (KeyManager.GetButtonDown("GUISheetSlotPressX", "Inventory_QuickSlot_unequipe", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotX)))
                        {
                            this.WantInteractWithSlotX();
                        }

                    }
                    else
                    {
                        if (KeyManager.GetButtonDown("GUISheetSlotPressX", "Inventory_QuickSlot_equipe", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotX)))
                        {
                            this.WantInteractWithSlotX();
                        }
                    }

                    // rapid keys
                    if (TeamUtility.IO.InputAdapter.inputDevice == TeamUtility.IO.InputDevice.Keyboard)
                    {
                        // type and id comparsion
                        switch (privateQSType)
                        {
                            // Keyboard: QuickSlot1 toggles weapon slot 0. QuickSlot4 clears the
                            // consumable's current slot or starts choosing one. QuickSlot2 and
                            // QuickSlot3 target usable slots 0 and 1.
                            case QuickSlot.Type.Weapon:
                                if (KeyManager.GetButtonDown("QuickSlot1"))
                                {
                                    if (isAlreadyEquip)
                                    {
                                        Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Weapon, 0);
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Weapon, 0);
                                    }
                                }
                                break;
                            case QuickSlot.Type.Consumable:
                                if (KeyManager.GetButtonDown("QuickSlot4"))
                                {
                                    if (isAlreadyEquip)
                                    {
                                        Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Consumable, privateQuickSlotID);
                                    }
                                    else
                                    {
                                        GUIManager.GUISheet.invmanager.quickSlotArea.StartChooseQuickSlot(QuickSlot.Type.Consumable, this);
                                    }
                                }
                                break;
                            case QuickSlot.Type.Usable:

                                if (KeyManager.GetButtonDown("QuickSlot2"))
                                {
                                    if (isAlreadyEquip)
                                    {
                                        // An assigned usable item is cleared only by the key of
                                        // its own slot; pressing QuickSlot2 for an item in slot 1
                                        // does nothing.
                                        if (privateQuickSlotID == 0)
                                        {
                                            Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 0);
                                        }
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Usable, 0);
                                    }
                                }
                                else if (KeyManager.GetButtonDown("QuickSlot3"))
                                {
                                    if (isAlreadyEquip)
                                    {
                                        if (privateQuickSlotID == 1)
                                        {
                                            Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 1);
                                        }
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Usable, 1);
                                    }
                                }
                                break;
                        }
                    }
                    else if (TeamUtility.IO.InputAdapter.inputDevice == TeamUtility.IO.InputDevice.Joystick)
                    {
                        // Joystick: the QuickSlot1 axis is vertical (up for the weapon, down for
                        // the consumable) and the QuickSlot2 axis is horizontal (left for usable
                        // 0, right for usable 1). Each counts only beyond
                        // GUIManager.MovingSensitivity.
                        float axisVertical = KeyManager.GetAxis("QuickSlot1");
                        float axisHorizontal = KeyManager.GetAxis("QuickSlot2");

                        // Latches are released before the direction checks, so a later push can
                        // fire again. With a sensitivity of 0.5, for example, a stick held at 0.8
                        // to the right fires once, and fires again only after the axis drops below
                        // 0.5 and is pushed out again.
                        if (Mathf.Abs(axisVertical) < GUIManager.MovingSensitivity && xboxAlreadyButtonDownY)
                        {
                            xboxAlreadyButtonDownY = false;
                        }

                        if (Mathf.Abs(axisHorizontal) < GUIManager.MovingSensitivity && xboxAlreadyButtonDownX)
                        {
                            xboxAlreadyButtonDownX = false;
                        }

                        switch (privateQSType)
                        {
                            case QuickSlot.Type.Weapon:
                                if (axisVertical > GUIManager.MovingSensitivity && !xboxAlreadyButtonDownY)
                                {
                                    if (isAlreadyEquip)
                                    {
                                        Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Weapon, 0);
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Weapon, 0);
                                    }
                                    // Latch after acting, so later calls with the stick still held
                                    // do nothing.
                                    xboxAlreadyButtonDownY = true;
                                }
                                break;
                            case QuickSlot.Type.Consumable:
                                if (axisVertical < -GUIManager.MovingSensitivity && !xboxAlreadyButtonDownY)
                                {
                                    if (isAlreadyEquip)
                                    {
                                        Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Consumable, privateQuickSlotID);
                                    }
                                    else
                                    {
                                        GUIManager.GUISheet.invmanager.quickSlotArea.StartChooseQuickSlot(QuickSlot.Type.Consumable, this);
                                    }
                                    xboxAlreadyButtonDownY = true;
                                }
                                break;
                            case QuickSlot.Type.Usable:

                                if (axisHorizontal < -GUIManager.MovingSensitivity && !xboxAlreadyButtonDownX)
                                {
                                    if (isAlreadyEquip)
                                    {
                                        if (privateQuickSlotID == 0)
                                        {
                                            Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 0);
                                        }
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Usable, 0);
                                    }
                                    xboxAlreadyButtonDownX = true;
                                }
                                else if (axisHorizontal > GUIManager.MovingSensitivity && !xboxAlreadyButtonDownX)
                                {
                                    if (isAlreadyEquip)
                                    {
                                        if (privateQuickSlotID == 1)
                                        {
                                            Character.Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 1);
                                        }
                                    }
                                    else
                                    {
                                        Character.Instance.QuickSlot_Equipe(this, QuickSlot.Type.Usable, 1);
                                    }
                                    xboxAlreadyButtonDownX = true;
                                }
                                break;
                        }
                    }
                }
                break;
            case GUISheetBasePrimaryManager.Category.Hideout:
                break;
            case GUISheetBasePrimaryManager.Category.Exchange:
                break;
            case GUISheetBasePrimaryManager.Category.Fireplace:
                // The fireplace and stash views offer press A with their own labels, only when
                // IsInteractiveWithPressA allows it.
                if (IsInteractiveWithPressA())
                {
                    if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Inventory_stoke", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
                    {
                        this.WantInteractWithSlotA();
                    }
                }
                break;
            case GUISheetBasePrimaryManager.Category.Crafting:
                break;
            case GUISheetBasePrimaryManager.Category.Stash:
                if (IsInteractiveWithPressA())
                {
                    if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Inventory_stashmove", new HelpManager.ActionOnClickHelp(this.WantInteractWithSlotA)))
                    {
                        this.WantInteractWithSlotA();
                    }
                }
                break;
            case GUISheetBasePrimaryManager.Category.Shop:
                break;
        }
    }

    /// <summary>
    /// Empty slots never interact. The inventory view allows Gear, Bag, Consumable and hot-slot
    /// items, and interiors only when CanBeUpgraded is true, so an interior that cannot be upgraded
    /// gets no A action.
    /// </summary>
    public override bool IsInteractiveWithPressA()
    {
        if (this.item != null)
        {
            switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
            {
                case GUISheetBasePrimaryManager.Category.Inv:
                    if (this.item.type == BaseItem.Type.Gear)
                    {
                        return true;
                    }
                    else if (this.item.type == BaseItem.Type.Bag)
                    {
                        return true;
                    }
                    else if (this.item.type == BaseItem.Type.Consumable)
                    {
                        return true;
                    }
                    else if (this.item.isForHotSlot)
                    {
                        return true;
                    }
                    else if (this.item.type == BaseItem.Type.HideoutInterior && ((HideoutInterior)this.item).CanBeUpgraded())
                    {
                        return true;
                    }
                    return false;
                case GUISheetBasePrimaryManager.Category.Hideout:
                    return false;
                case GUISheetBasePrimaryManager.Category.Exchange:
                    return false;
                case GUISheetBasePrimaryManager.Category.Fireplace:
                    // Burning is allowed only when the firerate is non-zero and the player's
                    // fireplace is not full.
                    return (item.firerate != 0 && !NetSyncManagerFireplace.myFireplace.isFull);
                case GUISheetBasePrimaryManager.Category.Crafting:
                    return false;
                case GUISheetBasePrimaryManager.Category.Stash:

                    // A stack of 5 or more is always allowed because the slider picks the amount;
                    // smaller stacks need stash room for one unit.
                    if (item.actualStockCount >= 5)
                    {
                        return true;
                    }
                    return Character.myHideout.stash.IsEnoughPlaceForItem(item, 1);

                case GUISheetBasePrimaryManager.Category.Shop:
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Smell is the odor as a percentage of Gear.SMELL_POTENTIAL. Up to 20 shows nothing, up to 60
    /// the small icon, up to 90 the medium one, and above that the large one; an odor at 70% of the
    /// potential gives 70 and the medium icon. Non-gear items and empty slots hide the icon.
    /// </summary>
    public override void OnChangeItem()
    {
        Gear itemGear;
        if (this.item != null)
        {
            if (item.type == BaseItem.Type.Gear)
            {
                Gear gear = (Gear)item;
                itemGear = gear;
            }
            else
            {
                itemGear = null;
            }
        }
        else
        {
            itemGear = null;
        }
        this.imgSmell.gameObject.SetActive(itemGear != null);
        if (itemGear != null)
        {
            float smell = itemGear.actualOdor * 100f / Gear.SMELL_POTENTIAL;
            if (smell <= 20)
            {
                this.imgSmell.sprite = SpriteDatabase.Empty;
            }
            else if (smell <= 60)
            {
                this.imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_S;
            }
            else if (smell <= 90)
            {
                this.imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_M;
            }
            else
            {
                this.imgSmell.sprite = SpriteDatabase.Instance.gearSmellIcon_L;
            }
        }
    }

    /// <summary>
    /// An empty slot, or an item not meant for a hot slot, always clears the badge, whatever is
    /// requested. Otherwise the badge sprite is looked up by quick-slot type name and index.
    /// </summary>
    public void SetQuickSlot(bool _isQuickSlot, QuickSlot.Type _quickSlotType, int ID)
    {
        if (this.item == null || !this.item.isForHotSlot)
        {
            this.isQuickSlot = false;
            this.quickSlotImg.sprite = SpriteDatabase.Empty;
            return;
        }
        this.isQuickSlot = _isQuickSlot;
        if (this.isQuickSlot == true)
        {
             
            this.quickSlotImg.sprite = SpriteDatabase.GetQuickInventorySlotSprite(_quickSlotType.ToString(), ID);

        }
        else
        {
            this.quickSlotImg.sprite = SpriteDatabase.Empty;
        }
    }

    /// <summary>
    /// Only toggles the badge object; its sprite stays as SetQuickSlot left it.
    /// </summary>
    public void QuickSlot_SetVisibility(bool _visible)
    {
        this.quickSlotImg.gameObject.SetActive(_visible);
    }

    /// <summary>
    /// Chooses by the open category instead of the serialized field: the fireplace area in the
    /// fireplace view, the stash area in the stash view, and null for the listed categories, any
    /// other category, or when no manager is active.
    /// </summary>
    public override GUISheetBaseAreaWithItems GetDefaultAreaForDrop()
    {
        if (GUIManager.GUISheet.actualManager == null)
        {
            return null;
        }
        switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
        {
            case GUISheetBasePrimaryManager.Category.Inv:
            case GUISheetBasePrimaryManager.Category.Statuses:
            case GUISheetBasePrimaryManager.Category.Char:
            case GUISheetBasePrimaryManager.Category.Diary:
            case GUISheetBasePrimaryManager.Category.Exchange:
            case GUISheetBasePrimaryManager.Category.Crafting:
            case GUISheetBasePrimaryManager.Category.Shop:
            case GUISheetBasePrimaryManager.Category.Hideout:
                break;
            case GUISheetBasePrimaryManager.Category.Fireplace:
                return GUIManager.GUISheet.fireplaceManager.fireplaceArea;
            case GUISheetBasePrimaryManager.Category.Stash:
                return GUIManager.GUISheet.stashArea;
        }
        return null;
    }

    #endregion
}
