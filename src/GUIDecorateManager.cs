/*
 * Drives the hideout decorating screen. Each frame, Update branches on Character.hideoutMode
 * (neutral, relocating, building, or otherwise the item-choosing table) to read input, set the
 * interaction icon and forward actions to the hideout and network sync managers. Every mode change
 * made by this class goes through SetHideoutMode, which shows or hides the item table and
 * refreshes the HUD opacity, blockade, stash weight and cursor. The inventory or stash source,
 * together with the category menu's current slot, decides what SetCategory filters the table to.
 * Most entry points do nothing while the table is animating.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIDecorateManager : BaseGUIManager
{
    /// <summary>
    /// The "open" and "close" triggers on this animator show and hide the item table.
    /// </summary>
    public Animator animChoosing;
    /// <summary>
    /// This is the repository the table lists. Load resets it to Inventory, and SwitchSource
    /// toggles it between Inventory and Stash.
    /// </summary>
    public Character.TypeOfRepository mySource;
    public GUIDecorateScrollTable itemTable;
    public GUIDecorateCategoryMenu categoryMenu;

    [Header("SourceShow")]
    public Image btnInventoryImg;
    public Image btnStashImg;
    public Sprite sprBtnInvActive, sprBtnInvPassive;
    public Sprite sprBtnStashActive, sprBtnStashPassive;
    public TextMeshProUGUI tmp_ItemName;

    /// <summary>
    /// Passed to the item table as its filter, both through myFType in Load and through Filter in
    /// SetCategory.
    /// </summary>
    public enum FilterType
    {
        Structure,
        Usable,
        Decorable,
    }

    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    /// <summary>
    /// The menu and table load first, then the source and filter are reset to Inventory and
    /// Structure. The button sprites are only updated later, when SetCategory runs.
    /// </summary>
    public void Load()
    {
        categoryMenu.LoadMenu();
        itemTable.Load();
        mySource = Character.TypeOfRepository.Inventory;
        itemTable.myFType = FilterType.Structure;
    }

    /// <summary>
    /// SetNeutralMode returns early if the table is animating, so the mode is left as it was in
    /// that case.
    /// </summary>
    public void InitDecorate()
    {
        Init();
        SetNeutralMode();
        ShowItem(null, true);
    }
    /// <summary>
    /// Besides the name, this refreshes the stash capacity weight whenever the hideout and stash
    /// exist. Neutral-mode Update reaches this on most frames.
    /// </summary>
    internal void ShowItem(HideoutInterior interior, bool wantPlusProperty)
    {
        if (interior != null)
        {
            tmp_ItemName.text = interior.title;
        }
        else
        {
            tmp_ItemName.text = string.Empty;
        }
        if (Character.myHideout != null && Character.myHideout.stash != null)
        {
            Character.myHideout.stash.ActualizeCapacityWeight();
        }
    }

    /// <summary>
    /// All input handling is skipped unless this GUI is focused and the table is not animating.
    /// </summary>
    private void Update()
    {
        BaseUpdate();
        if (isFocused && !itemTable.inAnimation)
        {
            if (Character.hideoutMode == Hideout.Mode.NeutralDecorating)
            {
                // The raycast is refreshed before its target is read below.
                KeyManager.Instance.RaycastManag.MyUpdate();
                if (KeyManager.GetButtonDown("Cancel", "stopeditinghideout", WantCloseGUI) ||
                    KeyManager.GetButtonDown("StartDecorate") )
                {
                    WantCloseGUI();
                }
                else
                {
                    if (KeyManager.Instance.RaycastManag.target != null)
                    {
                        HideoutInteriorModel interior = KeyManager.Instance.RaycastManag.target.GetComponent<HideoutInteriorModel>();
                        RestplaceNormal rest = null;

                        if (interior != null && interior.myUseType == HideoutInteriorModel.UseType.Restplace)
                        {
                            // The rest is looked up only for restplaces, and it is then required
                            // to be found and Free.
                            rest = NetSyncManagerRest.Get(true, interior.myRestSetter.restID);
                        }

                        // A piece can be acted on only when it is not moving. A restplace also
                        // needs its rest found with status Free. Anything else counts as nothing
                        // in focus.
                        if (interior != null && !interior.isMoving && ((interior.myUseType == HideoutInteriorModel.UseType.Nothing) || (interior.myUseType == HideoutInteriorModel.UseType.Restplace && rest != null && rest.GetRestStatus() == NetSyncManagerRest.RestStatus.Free)))
                        {
                            HUDInteractiveIcon.SetType(HUDInteractiveIcon.IconType.HideoutRelocateRemoveComponent, KeyManager.Instance.RaycastManag.target, "DecorateInteractRelocate", "DecorateInteractRemove", "DecorateInteractInspect");
                            // Only one action is taken per frame, checked in the order remove,
                            // relocate, inspect. If no key is pressed, the focused piece's name is
                            // shown.
                            if (KeyManager.GetButtonDown("DecorateInteractRemove"))
                            {
                                Character.myHideout.ChooseItemToRemove(interior);
                            }
                            else if (KeyManager.GetButtonDown("DecorateInteractRelocate"))
                            {
                                Character.myHideout.ChooseItemToRelocate(interior);
                            }
                            else if (KeyManager.GetButtonDown("DecorateInteractInspect"))
                            {
                                Character.myHideout.ChooseItemToInspect(interior);
                            }
                            else
                            {
                                ShowItem(interior.myInterior, false);
                            }
                        }
                        else
                        {
                            NoItemInFocus();
                        }
                    }
                    else
                    {
                        NoItemInFocus();
                    }
                }
            }
            else if (Character.hideoutMode == Hideout.Mode.Relocating)
            {
                // Cancel is checked first. The build prompt appears only when the placed model
                // reports it can be built; otherwise the icon falls back to a plain pointer.
                if (KeyManager.GetButtonDown("Cancel", "returnitem", NetSyncManagerHideout.Instance.Action_WantCancelRelocating))
                {
                    NetSyncManagerHideout.Instance.Action_WantCancelRelocating();
                }
                else
                {
                    if (NetSyncManagerHideout.myComponent.GetModel().YouCanBuild())
                    {
                        HUDInteractiveIcon.SetType(HUDInteractiveIcon.IconType.HideoutModeRelocate, null, "DecorateBuildItem", "", "");
                        if (KeyManager.GetButtonDown("DecorateBuildItem"))
                        {
                            NetSyncManagerHideout.Instance.Action_WantFinishRelocating();
                        }
                    }
                    else
                    {
                        HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
                    }
                }
            }
            else if (Character.hideoutMode == Hideout.Mode.Building)
            {
                if (KeyManager.GetButtonDown("Cancel", "returnitem", NetSyncManagerHideout.Instance.Action_WantCancelBuilding))
                {
                    NetSyncManagerHideout.Instance.Action_WantCancelBuilding();
                }
                else
                {
                    if (NetSyncManagerHideout.myComponent.GetModel().YouCanBuild())
                    {
                        HUDInteractiveIcon.SetType(HUDInteractiveIcon.IconType.HideoutBuildItem, null, "DecorateBuildItem", "", "");
                        if (KeyManager.GetButtonDown("DecorateBuildItem"))
                        {
                            NetSyncManagerHideout.Instance.Action_WantBuildItem();
                        }
                    }
                    else
                    {
                        // When building is refused because the hideout is full, pressing build
                        // shows a notification instead of doing nothing.
                        if(NetSyncManagerHideout.myComponent.GetModel().isHideoutFull && KeyManager.GetButtonDown("DecorateBuildItem")) {
                            BigNotificationManager.ShowText("BigNotif_HO_Building_HideoutIsFull", StringsManager.Get("BigNotif_HO_Building_HideoutIsFull"));
                        }
                        HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
                    }
                }
            }
            else
            {
                // Any other mode, GUIChoosing included, only handles table input, and only once
                // the table is fully shown.
                if (itemTable.inAnimation)
                {
                    return;
                }
                if (!itemTable.isShowed)
                {
                    return;
                }

                if (KeyManager.GetButtonDown("GUISheetSlotPressX", "Decorate_switchSource", SwitchSource))
                {
                    SwitchSource();
                }
                else
                {
                    // Switching source takes priority over cancel in the same frame. Cancel
                    // returns to neutral mode, which hides the table.
                    if (itemTable.isShowed && KeyManager.GetButtonDown("Cancel", "close", SetNeutralMode))
                    {
                        SetNeutralMode();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Clears the icon and the shown name. The hold-to-choose key opens the item table from here.
    /// </summary>
    void NoItemInFocus()
    {
        HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
        ShowItem(null, true);
        if (KeyManager.GetButtonDown("DecorateHoldToChoose", "showlistofitems", SetChoosingMode))
        {
            SetChoosingMode();
        }
    }
    /// <summary>
    /// The mode is stored before the table is shown or hidden, and before the refresh calls.
    /// GUIChoosing shows the table, Relocating clears the shown name, and every other mode hides
    /// the table.
    /// </summary>
    void SetHideoutMode(Hideout.Mode mod)
    {
        Character.hideoutMode = mod;
        switch (Character.hideoutMode)
        {
            case Hideout.Mode.GUIChoosing:
                ShowTable();
                break;
            case Hideout.Mode.Relocating:
                ShowItem(null, true);
                break;
            default:
                HideTable();
                break;
        }
        HUD_HideoutBehaviourTree.ActualizeOpacity();
        Character.myHideout.ActualizeBlockade();
        // Unlike ShowItem, this assumes Character.myHideout and its stash exist.
        Character.myHideout.stash.ActualizeCapacityWeight();
        // Passing -1 and null clears the current interaction target.
        InteractoGlobalManager.Instance.SetInteracto(-1, null);
        GUIManager.CheckCursor();
    }

    /// <summary>
    /// Mode requests are ignored while the table animates, so the mode cannot change mid-animation.
    /// </summary>
    public void SetRelocateMode()
    {
        if (itemTable.inAnimation)
        {
            return;
        }
        SetHideoutMode(Hideout.Mode.Relocating);
    }

    /// <summary>
    /// The icon is cleared and FPS control is turned off before the table opens.
    /// </summary>
    public void SetChoosingMode()
    {
        if (itemTable.inAnimation)
        {
            return;
        }
        HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.NoneWithPointer);
        GUIManager.SetFPS(false);
        SetHideoutMode(Hideout.Mode.GUIChoosing);
    }
    public void SetNeutralMode()
    {
        if (itemTable.inAnimation)
        {
            return;
        }
        SetHideoutMode(Hideout.Mode.NeutralDecorating);
    }
    /// <summary>
    /// Unlike the other mode setters, this has no animation guard, and it turns FPS control back
    /// on.
    /// </summary>
    public void SetBuildingMode()
    {
        GUIManager.SetFPS(true);
        SetHideoutMode(Hideout.Mode.Building);
    }

    public override void CloseGUI()
    {
        GUIManager.CloseGUIDecorate();
        BaseCloseGUI();
        GUIManager.SetFPS(true);
    }

    /// <summary>
    /// A pending relocation or build is cancelled through the sync manager before closing. Any
    /// other mode is first set back to neutral, which hides the table unless it is animating.
    /// </summary>
    public override void PermanentCloseGUI()
    {
        if (Character.hideoutMode == Hideout.Mode.NeutralDecorating)
        {
            CloseGUI();
        }
        else if (Character.hideoutMode == Hideout.Mode.Relocating)
        {
            NetSyncManagerHideout.Instance.Action_WantCancelRelocating();
            CloseGUI();
        }
        else if (Character.hideoutMode == Hideout.Mode.Building)
        {
            NetSyncManagerHideout.Instance.Action_WantCancelBuilding();
            CloseGUI();
        }
        else
        {
            SetHideoutMode(Hideout.Mode.NeutralDecorating);
            CloseGUI();
        }
    }

    /// <summary>
    /// The button sprites mirror mySource. The table is then refiltered by the current menu slot's
    /// filter type and that source.
    /// </summary>
    public void SetCategory()
    {
        if (mySource == Character.TypeOfRepository.Inventory)
        {
            btnInventoryImg.sprite = sprBtnInvActive;
            btnStashImg.sprite = sprBtnStashPassive;
        }
        else
        {
            btnInventoryImg.sprite = sprBtnInvPassive;
            btnStashImg.sprite = sprBtnStashActive;
        }

        ShowItem(null, true);
        itemTable.Filter(categoryMenu.actualSlot.fType, mySource);
    }

    /// <summary>
    /// Toggles between the two sources, then refilters through SetCategory.
    /// </summary>
    public void SwitchSource()
    {
        if (mySource == Character.TypeOfRepository.Inventory)
        {
            mySource = Character.TypeOfRepository.Stash;
        }
        else
        {
            mySource = Character.TypeOfRepository.Inventory;
        }
        SetCategory();
    }
    /// <summary>
    /// Does nothing when Inventory is already the source; otherwise the toggle switches from Stash
    /// to Inventory.
    /// </summary>
    public void SetInventorySource()
    {
        if (mySource == Character.TypeOfRepository.Inventory)
        {
            return;
        }
        SwitchSource();
    }

    /// <summary>
    /// Does nothing when Stash is already the source; otherwise the toggle switches from Inventory
    /// to Stash.
    /// </summary>
    public void SetStashSource()
    {
        if (mySource == Character.TypeOfRepository.Stash)
        {
            return;
        }
        SwitchSource();
    }

    /// <summary>
    /// The opposite trigger is reset first so that a pending "close" cannot fire after "open".
    /// </summary>
    public void ShowTable()
    {
        if (itemTable.inAnimation)
        {
            return;
        }

        if (!itemTable.isShowed)
        {
            animChoosing.ResetTrigger("close");
            animChoosing.SetTrigger("open");
            GUISheetSelectableManager.ChangeSelectedArea(null, 0);
            // Decrementing first and then moving by one aims at the category the menu was already
            // on. For example, index 2 becomes 1, and a move of +1 aims at 2 again, so opening
            // re-applies the current category.
            categoryMenu.actualCatIndex--;
            categoryMenu.MoveCategory(1);

            itemTable.isSelected = true;
        }
    }
    /// <summary>
    /// The table is deselected and the selectable area is changed before the close animation
    /// starts.
    /// </summary>
    public void HideTable()
    {
        if (itemTable.inAnimation)
        {
            return;
        }
        if (itemTable.isShowed)
        {
            itemTable.Deselect();
            GUISheetSelectableManager.ChangeSelectedArea(null, -50);
            
            animChoosing.ResetTrigger("open");
            animChoosing.SetTrigger("close");
        }
    }


    /// <summary>
    /// Returns the help placement set in the inspector.
    /// </summary>
    public override HelpPosition GetHelpPosition() { return helpPosition; }
}
