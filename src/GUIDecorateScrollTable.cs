/*
 * Runs the hideout decoration picker: a scrollable grid of slots for interior items held in the
 * inventory or in the current hideout's stash. Every slot ever created lives in allSlots, kept
 * sorted by item id and then stage, while the inherited slots list holds only the slots that pass
 * the current filter, in the same order. Filter rebuilds that list through CheckFilterOnSlot,
 * shows placeholder cells after the real ones, resizes the scrollbar and highlights the selected
 * slot. Each frame, Update moves selectedSlotIndex by one cell or one row and shows the chosen
 * item in the decoration panel. Inventory and stash change handlers either add to a matching
 * slot's stock count or create, sort and remove slots, then filter again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIDecorateScrollTable : GUISheetBaseAreaWithItems, IPointerExitHandler, IPointerEnterHandler
{
    /// <summary>
    /// Gates Update: input is polled only while this is true.
    /// </summary>
    public bool isShowed = false;
    public bool inAnimation;

    /// <summary>
    /// Every created slot, whatever the filter; ids are rewritten to list positions during removals
    /// and merges.
    /// </summary>
    public List<GUIDecorateScrollTableSlot> allSlots;

    [Header("SelectableArea")]
    public GUIDecorateManager.FilterType myFType;
    /// <summary>
    /// Only slots whose source equals this value pass the filter.
    /// </summary>
    public Character.TypeOfRepository mySource;
    public HideoutInterior.BuildType myAvailableBuildType;
    /// <summary>
    /// Set by Select and SelectOnEnter and cleared by Deselect; it gates input handling and whether
    /// Filter highlights a slot again.
    /// </summary>
    public bool isSelected;

    [Header("ScrollArea")]
    public GUIScrollbar scrollBar;
    public GridLayoutGroup elementGrid;
    public Transform slotPrefab;
    public Transform fakeSlotPrefab;
    public int defaultSlotIndex;
    /// <summary>
    /// The scroll row is worked out as selectedSlotIndex / columns, while up and down steps use
    /// elementGrid.constraintCount, so the two need to agree for the scrolled row to match the
    /// highlighted cell.
    /// </summary>
    public int columns = 6;
    public int rows = 4;

    // Actual Values
    [Header("ActualValues")]
    public List<Transform> fakeSlots;

    /// <summary>
    /// Index into the filtered slots list, not into allSlots.
    /// </summary>
    public int selectedSlotIndex = 0;
    /// <summary>
    /// True while the pointer is over the table; only then does the mouse wheel scroll.
    /// </summary>
    public bool isOnEnter;
    /// <summary>
    /// Count of moves made while the stick stays tilted; it is the exponent of the repeat delay and
    /// drops back to 0 when both axes return inside the dead zone.
    /// </summary>
    public int stepHolding;
    /// <summary>
    /// True while a WaitForDelay coroutine is waiting; stick moves are ignored until it clears.
    /// </summary>
    public bool isInMove;

    public override bool GetSelected()
    {
        return isSelected;
    }

    public override void Select(int _index)
    {
        gameObject.SetActive(true);
        isSelected = true;

        // Checks the list left by the last filter, before filtering again.
        if (IsEmpty())
        {
            return;
        }

        // GUI
        selectedSlotIndex = 0;
        // Filter already calls ChooseElement when isSelected is true; the call below highlights
        // the slot again after the index was reset to 0.
        Filter(myFType, mySource);

        if (IsEmpty())
        {
            return;
        }

        ChooseElement();
        if (!GUISheetSelectableManager.wantShowSelectableSlot)
            PointerExit();
    }

    public override void SelectOnEnter(Slot _slot)
    {
        isSelected = true;
        // A slot not in the filtered list gives -1 here, which ChooseElement clamps to 0.
        selectedSlotIndex = slots.IndexOf(_slot);
        ChooseElement();
    }

    public bool IsEmpty()
    {
        return slots.Count == 0;
    }

    /// <summary>
    /// Called from Update every frame despite its name, and only when isShowed is true.
    /// </summary>
    protected override void FixedUpdateScroll()
    {
        if (isSelected && Character.hideoutMode == Hideout.Mode.GUIChoosing && !IsEmpty())
        {	
            if(isOnEnter && scrollBar.isScrollable)
            {
                // The axis is truncated to int, so only full wheel notches of +1 or -1 scroll.
                // Wheel up asks for the row above the first visible one and wheel down for the row
                // below the last one; with rows 2 to 5 visible, these are rows 1 and 6.
                int axisWheel = (int)KeyManager.GetAxis("GUISheetScrollWheel");
                if (axisWheel == 1)
                    scrollBar.CheckViewedRows(scrollBar.viewedRows[0] - axisWheel);
                else if (axisWheel == -1)
                    scrollBar.CheckViewedRows(scrollBar.viewedRows[scrollBar.viewedRows.Count - 1] - axisWheel);
            }
            
            // The wheel check above runs before this, so wheel scrolling is never held back by the
            // move delay.
            if (isInMove)
                return;

            float axisY = KeyManager.GetMultipleAxis("GUIScrollListVertical", XboxController.XInput2.Controlers.Number.First);
            float axisX = KeyManager.GetMultipleAxis("GUIScrollListHorizontal", XboxController.XInput2.Controlers.Number.First);

            // Both axes resting resets the hold counter, so the next tilt starts again with the
            // first-step delay.
            if ((Mathf.Abs(axisY) < GUIManager.MovingSensitivity) & (Mathf.Abs(axisX) < GUIManager.MovingSensitivity))
            {
                stepHolding = 0;
                return;
            }

            // Vertical input takes precedence over horizontal; a positive Y moves up, which is a
            // step of minus one row.
            if (axisY > GUIManager.MovingSensitivity)
            {
                ChooseUpElement();
            }
            else if (axisY < -GUIManager.MovingSensitivity)
            {
                ChooseDownElement();
            }
            else if (axisX < -GUIManager.MovingSensitivity)
            {
                ChooseLeftElement();
            }
            else if (axisX > GUIManager.MovingSensitivity)
            {
                ChooseRightElement();
            }
            return;        
        }
    }

    public void ChooseRightElement()
    {
        ChooseElement(1);
        stepHolding++;
        // The delay is DefaultMoveDelay raised to the number of moves in the current hold; with a
        // base below 1 it shrinks each step, so 0.5 would give 0.5 s, then 0.25 s. Once it drops
        // to one frame's length or less, no coroutine starts and the cursor may move again on the
        // next frame.
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }

    public void ChooseLeftElement()
    {
        ChooseElement(-1);
        stepHolding++;
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }


    public void ChooseUpElement()
    {
        // Minus one row: ChooseElement treats a step equal to -constraintCount as up.
        ChooseElement(-elementGrid.constraintCount);
        stepHolding++;
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }

    public void ChooseDownElement()
    {
        ChooseElement(elementGrid.constraintCount);
        stepHolding++;
        float waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, stepHolding);
        if (waitTime > Time.deltaTime)
            StartCoroutine(WaitForDelay(waitTime));
    }

    /// <summary>
    /// Sets isInMove for the wait, which blocks FixedUpdateScroll's stick handling until the time
    /// has passed.
    /// </summary>
    private System.Collections.IEnumerator WaitForDelay(float waitTime)
    {
        isInMove = true;
        yield return new WaitForSeconds(waitTime);
        isInMove = false;
    }

    /// <summary>
    /// Deactivating the object stops its running coroutines, so the flag is cleared here; otherwise
    /// a stopped WaitForDelay would leave stick input blocked.
    /// </summary>
    private void OnDisable()
    {
        isInMove = false;
    }

    /// <summary>
    /// Returns false only for a step of 0. The step value picks the direction: +constraintCount is
    /// down, -constraintCount is up, -1 is left, and any other value is treated as right.
    /// </summary>
    public bool ChooseElement(int sign)
    {
        if (sign == 0)
        {
            return false;
        }

        // With nothing filtered, the selection and scrollbar are hidden and the preview is
        // cleared, yet the call still reports true.
        if (IsEmpty())
        {
            selectedSlot = null;
            if (scrollBar != null)
            {
                scrollBar.gameObject.SetActive(false);
            }
            GUIManager.GUIDecorate.ShowItem(null, true);
            return true;
        }

        // Choose Element
        if (sign == elementGrid.constraintCount) // DOWN
        {
            // Moves down only if a slot exists there: with 6 per row and 14 slots, index 9 would
            // go to 15, which is out of range, so it stays at 9.
            if (selectedSlotIndex + sign < slots.Count)
                selectedSlotIndex = selectedSlotIndex + sign;
        }
        else if (sign == (-elementGrid.constraintCount))  // UP
        {
            // In the top row, a step up would go negative, so the index stays.
            if (selectedSlotIndex + sign >= 0)
                selectedSlotIndex = selectedSlotIndex + sign;
        }
        else if (sign == (-1))  // LEFT
        {
            // Blocked in the first column: index 6 % 6 is 0, so it doesn't wrap back to the
            // previous row.
            if ((selectedSlotIndex % elementGrid.constraintCount) != 0)
                selectedSlotIndex = selectedSlotIndex + sign;
        }
        else    // RIGHT
        {
            // Blocked in the last column and on the last slot: with 14 slots, index 13 is in
            // column 1 but is the last slot, so it stays.
            if ((selectedSlotIndex % elementGrid.constraintCount != (elementGrid.constraintCount - 1)) & (selectedSlotIndex != slots.Count - 1))
                selectedSlotIndex = selectedSlotIndex + sign;
        }

        if (scrollBar != null)
        {
            // Row of the selection, for example 13 / 6 = row 2, which the scrollbar brings into
            // view.
            scrollBar.CheckViewedRows(selectedSlotIndex / columns);
        }

        ChooseElement();
        return true;
    }

    /// <summary>
    /// Moves the highlight to slots[selectedSlotIndex] and shows its item in the decoration panel.
    /// </summary>
    private void ChooseElement()
    {
        if (IsEmpty())
        {
            if (selectedSlot != null)
            {
                selectedSlot.SetSelected(false);
            }
            selectedSlot = null;
            return;
        }

        if (selectedSlot != null)
        {
            selectedSlot.SetSelected(false);
        }

        // The clamp covers indexes left past the end by removals: index 7 with 5 slots becomes 4.
        selectedSlotIndex = Mathf.Clamp(selectedSlotIndex, 0, slots.Count - 1);
        selectedSlot = slots[selectedSlotIndex];
        selectedSlot.SetSelected(true);
        GUIManager.GUIDecorate.ShowItem((HideoutInterior)selectedSlot.item, true);
    }

    /// <summary>
    /// Maps the three filter categories to build types; any other value falls back to Decorable.
    /// </summary>
    public HideoutInterior.BuildType GetFilterType(GUIDecorateManager.FilterType _fType)
    {
        switch (_fType)
        {
            case GUIDecorateManager.FilterType.Structure:
                return HideoutInterior.BuildType.Structure;
            case GUIDecorateManager.FilterType.Usable:
                return HideoutInterior.BuildType.Usable;
            case GUIDecorateManager.FilterType.Decorable:
                return HideoutInterior.BuildType.Decorable;
        }

        return HideoutInterior.BuildType.Decorable;
    }

    public override void OnDrag(Slot _slot)
    {
    }

    /// <summary>
    /// Slots here are not dragged, so the table is no drop target.
    /// </summary>
    public override GUISheetDropableArea.Type GetDropableType()
    {
        return GUISheetDropableArea.Type.NOTHING;
    }
    
    public void RemoveSlotByIndex(int index)
    {
        // DestroyImmediate takes the cell out of the grid at once rather than at the end of the
        // frame.
        DestroyImmediate(allSlots[index].gameObject);
        allSlots.RemoveAt(index);

        // Ids are renumbered to match their list positions after the removal.
        for (int i=0; i<allSlots.Count; i++)
        {
            allSlots[i].id = (uint)i;
        }

        // The removal flag keeps selectedSlotIndex, which ChooseElement then clamps to the shorter
        // list.
        Filter(myFType, mySource, isFilterBecauseOfRemoveSlot: true);
    }

    /// <summary>
    /// Lowers the stock of slots that match on source, item and hideout by the removed count, and
    /// destroys any slot whose stock would fall below 1.
    /// </summary>
    public void RemoveSlotByItem(HideoutInterior item, Character.TypeOfRepository source, uint hideoutID)
    {
        bool deleteSlot = true;
        for (int i = 0; i < allSlots.Count; i++)
        {
            GUIDecorateScrollTableSlot actualSlot = allSlots[i];
            if (actualSlot.source == source &&
                HideoutInterior.Equals((HideoutInterior)actualSlot.item, item) &&
                actualSlot.hideoutID == hideoutID)
            {
                // Remaining stock: a slot holding 5 with 2 removed keeps 3 and stops the search;
                // removing 5 leaves 0, so the slot is destroyed.
                int count = actualSlot.item.actualStockCount - item.actualStockCount;
                if (count >= 1)
                {
                    deleteSlot = false;
                    actualSlot.item.actualStockCount = count;
                    actualSlot.IsDirty();
                    break;
                }
                else
                {
                    DestroyImmediate(actualSlot.gameObject);
                    allSlots.RemoveAt(i);
                    // Stepping back makes the next pass check the slot that shifted into this
                    // index.
                    i--;
                }
            }
            else
            {
                // Slots that don't match take their current list position as id, up to the point
                // where a partial decrement stops the loop.
                actualSlot.id = (uint)i;
            }
        }

        // deleteSlot stays true both when a slot was destroyed and when nothing matched; in both
        // cases the selection index is kept, while a partial decrement filters with the index
        // reset to 0.
        if (deleteSlot)
        {
            Filter(myFType, mySource, isFilterBecauseOfRemoveSlot: true);
        }
        else
        {
            Filter(myFType, mySource);
        }
    }

    /// <summary>
    /// Appends a slot to the filtered list and shows it, or hides it. To pass, the item must be a
    /// hideout interior of the current build type and come from the current source, and a stash
    /// slot must also belong to the player's current hideout.
    /// </summary>
    public void CheckFilterOnSlot(GUIDecorateScrollTableSlot sl)
    {
        if (sl.item.type == BaseItem.Type.HideoutInterior && myAvailableBuildType == ((HideoutInterior)sl.item).buildType && sl.source == mySource)
        {
            if (sl.source == Character.TypeOfRepository.Inventory)
            {
                slots.Add(sl);
                sl.SetActive(true);
            }
            else if (sl.source == Character.TypeOfRepository.Stash && sl.hideoutID == Character.myHideout.hideoutID)
            {
                slots.Add(sl);
                sl.SetActive(true);
            }
            else
            {
                sl.SetActive(false);
            }
        }
        else
        {
            sl.SetActive(false);
        }
    }

    public void CheckFilterOnSlot(int _indexSlot)
    {
        CheckFilterOnSlot(allSlots[_indexSlot]);
    }

    public override void Load()
    {
        // Sets up the scrollbar with the visible row count and the cell height and spacing of the
        // grid.
        scrollBar.Init((int)rows, elementGrid.cellSize.y, elementGrid.spacing.y);
	    if (slots != null)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                // Slots destroyed through one list are also in the other; Unity's overloaded null
                // check treats destroyed objects as null, so they are skipped rather than
                // destroyed twice.
                if (slots[i] != null)
                {
                    if (slots[i].gameObject != null)
                        DestroyImmediate(slots[i].gameObject);
                }
            }
            slots.Clear();
        }
        else
        {
            slots = new List<Slot>();
        }

        if (fakeSlots != null)
        {
            for (int i = 0; i < fakeSlots.Count; i++)
            {
                DestroyImmediate(fakeSlots[i].gameObject);
            }
            fakeSlots.Clear();
        }
        else
        {
            fakeSlots = new List<Transform>();
        }

        
        if (allSlots != null)
        {
            for (int i = 0; i < allSlots.Count; i++)
            {
                if (allSlots[i] != null)
                {
                    if (allSlots[i].gameObject != null)
                        DestroyImmediate(allSlots[i].gameObject);
                }
            }
            allSlots.Clear();
        }
        else
        {
            allSlots = new List<GUIDecorateScrollTableSlot>();
        }

        // Creates one placeholder per visible cell, for example 4 * 6 = 24, appended after any
        // slots already in the grid.
        for (int i = 0; i < rows * columns; i++)
        {
            Transform palet = Instantiate(fakeSlotPrefab);
            palet.SetParent(elementGrid.transform);
            palet.localScale = Vector3.one;
            fakeSlots.Add(palet);
        }

        if (slots.Count == 0)
        {
            if (scrollBar != null)
                scrollBar.Init((int)rows, elementGrid.cellSize.y, elementGrid.spacing.y);
        }
        else
        {
            if (scrollBar != null)
                scrollBar.Init((int)rows, elementGrid.cellSize.y + elementGrid.spacing.y, elementGrid.spacing.y);
        }
    }

    /// <summary>
    /// Stores the filter and its build type even when there is no hideout, but rebuilds slots only
    /// when there is one, following allSlots order so that the id sort holds.
    /// </summary>
    public void OnlyFilter(GUIDecorateManager.FilterType _fType, Character.TypeOfRepository _source)
    {
        myFType = _fType;
        mySource = _source;
        myAvailableBuildType = GetFilterType(myFType);

        if (Character.myHideout == null)
            return;

        slots.Clear();

        for (int i = 0; i < allSlots.Count; i++)
        {
            CheckFilterOnSlot(i);
        }
    }

    /// <summary>
    /// Returns true when there is no hideout, in which case nothing changes, and when the filtered
    /// list is not empty; it returns false when the list is empty, after resetting the scrollbar to
    /// no rows.
    /// </summary>
    public bool Filter(GUIDecorateManager.FilterType _fType, Character.TypeOfRepository _source, bool isFilterBecauseOfRemoveSlot=false)
    {
        if (Character.myHideout == null)
            return true;

        OnlyFilter(_fType, _source);

        // With 24 placeholders and 10 slots, placeholders 10 to 23 are shown, so the grid still
        // shows 24 cells; with 24 or more slots, all placeholders are hidden.
        for (int i = 0; i < fakeSlots.Count; i++)
        {
            if (i >= slots.Count)
                fakeSlots[i].gameObject.SetActive(true);
            else
                fakeSlots[i].gameObject.SetActive(false);
        }

        if (IsEmpty())
        {
            if (scrollBar != null)
            {
                scrollBar.Actualize(0, 0);
            }
            return false;
        }

        // A normal filter starts the selection at the first slot, while a removal keeps the
        // current index so the cursor stays nearby.
        if (!isFilterBecauseOfRemoveSlot)
        {
            selectedSlotIndex = 0;
        }

        if (scrollBar != null)
        {
            // Total rows round up, so 13 slots in 6 columns give 3 rows; the first visible row is
            // kept as the scroll position.
            scrollBar.Actualize(Mathf.CeilToInt((float)slots.Count / (float)columns), scrollBar.viewedRows.Count >= 1 ? scrollBar.viewedRows[0] : 0);
            if (scrollBar.isScrollable)
            {
                scrollBar.CheckViewedRows((int)((float)selectedSlotIndex / (float)columns));
            }
        }

        // GUI
        if (selectedSlot != null)
        {
            // The old highlight is always cleared, but a new one is set only while the table is
            // selected.
            selectedSlot.SetSelected(false);
        }

        if (isSelected)
        {
            ChooseElement();
        }
        if (!GUISheetSelectableManager.wantShowSelectableSlot)
            PointerExit();
        return true;
    }

    /// <summary>
    /// Recomputes the lock state of the stash slots that belong to the given hideout; inventory
    /// slots are left alone.
    /// </summary>
    public void ActualizeLockStatusOfItems(Hideout _hide)
    {
        for (int i = 0; i < allSlots.Count; i++)
        {
            if (allSlots[i].source == Character.TypeOfRepository.Stash && allSlots[i].hideoutID == _hide.hideoutID)
            {
                allSlots[i].CheckLocked();
            }
        }
    }

    /// <summary>
    /// On Add, the count goes onto a matching stash slot of the same hideout or a new slot is
    /// created; lock states are then refreshed, which can reset the stock of locked interiors, and
    /// the table is filtered again. On Remove, RemoveSlotByItem filters on its own.
    /// </summary>
    public void ActualizeStashItems(HideoutStash.ChangeAction action, Hideout hideout, HideoutInterior item)
    {
        if (action == HideoutStash.ChangeAction.Add)
        {
            bool shouldCreateNewSlot = true;
            for (int i = 0; i < allSlots.Count; i++)
            {
                GUIDecorateScrollTableSlot actualSlot = allSlots[i];
                if (actualSlot.source == Character.TypeOfRepository.Stash &&
                    actualSlot.hideoutID == hideout.hideoutID &&
                    HideoutInterior.Equals((HideoutInterior)actualSlot.item, item))
                {
                    actualSlot.item.actualStockCount = actualSlot.item.actualStockCount + item.actualStockCount;
                    actualSlot.IsDirty();
                    shouldCreateNewSlot = false;
                    break;
                }
                else
                {
                    // Slots checked before a match get their list position as id.
                    actualSlot.id = (uint)i;
                }
            }
            if (shouldCreateNewSlot)
            {
                CreateSlot(item, Character.TypeOfRepository.Stash, hideout.hideoutID);
            }

            ActualizeLockStatusOfItems(hideout);
            Filter(myFType, mySource, isFilterBecauseOfRemoveSlot: false);
        }
        else if (action == HideoutStash.ChangeAction.Remove)
        {
            RemoveSlotByItem(item, Character.TypeOfRepository.Stash, hideout.hideoutID);
            ActualizeLockStatusOfItems(hideout);
        }
    }

    /// <summary>
    /// Same merge as for the stash, matching on source and item only and using hideout id 0 for
    /// inventory slots; the Update action changes nothing.
    /// </summary>
    internal void ActualizeInventoryItems(Character.InventoryChangeAction action, HideoutInterior item)
    {
        if (action == Character.InventoryChangeAction.Add)
        {
            bool shouldCreateNewSlot = true;
            for (int i = 0; i < allSlots.Count; i++)
            {
                GUIDecorateScrollTableSlot actualSlot = allSlots[i];
                if (actualSlot.source == Character.TypeOfRepository.Inventory &&
                    HideoutInterior.Equals((HideoutInterior)actualSlot.item, item))
                {
                    actualSlot.item.actualStockCount = actualSlot.item.actualStockCount + item.actualStockCount;
                    actualSlot.IsDirty();
                    shouldCreateNewSlot = false;
                    break;
                }
                else
                {
                    actualSlot.id = (uint)i;
                }
            }
            if (shouldCreateNewSlot)
            {
                CreateSlot(item, Character.TypeOfRepository.Inventory, 0 );
            }
            Filter(myFType, mySource, isFilterBecauseOfRemoveSlot: false);
        }
        else if (action == Character.InventoryChangeAction.Remove)
        {
            // RemoveSlotByItem filters already; the second pass keeps the current selection index.
            RemoveSlotByItem(item, Character.TypeOfRepository.Inventory, 0);
            Filter(myFType, mySource, isFilterBecauseOfRemoveSlot: true);
        }
        else if (action == Character.InventoryChangeAction.Update)
        {

        }
    }

    public override int GetSelectedIndex()
    {
        return selectedSlotIndex;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOnEnter = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOnEnter = true;
    }

    public override bool CanPointExit()
    {
        return true;
    }

    /// <summary>
    /// While the table is shown and selected, the highlighted slot checks its confirm button before
    /// navigation is handled.
    /// </summary>
    void Update()
    {
        if (isShowed == true)
        {
            if (selectedSlot != null && GetSelected() == true)
            {
                selectedSlot.OnButtonDown();
            }
            FixedUpdateScroll();
        }
    }

    /// <summary>
    /// Returns an insertion position in the filtered slots for an item id, relying on the id order
    /// that SortSlots and filtering keep.
    /// </summary>
    public int GetIDSlotFromIndexItem(int indexItem, int itemID, Character.TypeOfRepository repository)
    {
        if (slots.Count == 0)
            return 0;

        bool existInventory = false;
        bool existStash = false;
        int indexExistSlot = 0;
        int justBeforeIndex = 0;
        bool notFoundJustBefore = false;
        if (repository == Character.TypeOfRepository.Stash)
        {
            if (itemID == 20)
            {
                Debug.Log("st");
            }
        }

        // Records the last slot with the same id and its source, and the first slot whose id is
        // larger.
        for (int i = 0; i < slots.Count; i++)
        {
            GUIDecorateScrollTableSlot sl = (GUIDecorateScrollTableSlot)slots[i];
            if (itemID == sl.item.id)
            {
                if (sl.source == Character.TypeOfRepository.Inventory)
                {
                    indexExistSlot = i;
                    existInventory = true;
                }
                else
                {
                    indexExistSlot = i;
                    existStash = true;
                }
            }
            else if (itemID < sl.item.id && notFoundJustBefore == false)
            {
                justBeforeIndex = i;
                notFoundJustBefore = true;
            }
        }

        // When a copy exists, an inventory request goes at the found index and a stash request one
        // past it.
        if (existInventory && existStash)
        {
            Debug.LogError("FUCK IT ");
            if (repository == Character.TypeOfRepository.Inventory)
            {
                return indexExistSlot;
            }
            else
            {
                return indexExistSlot + 1;
            }
        }
        else if (existInventory)
        {
            if (repository == Character.TypeOfRepository.Stash)
            {
                return indexExistSlot + 1;
            }
            else
            {
                Debug.LogError("KKT1");
                return 0;
            }

        }
        else if (existStash)
        {
            if (repository == Character.TypeOfRepository.Inventory)
            {
                return indexExistSlot;
            }
            else
            {
                Debug.LogError("KKT2");
                return 0;
            }

        }
        else if (itemID < slots[0].item.id)
        {
            return 0;
        }
        else if (itemID > slots[slots.Count - 1].item.id)
        {
            return slots.Count;
        }
        else
        {
            return justBeforeIndex;
        }
    }

    public override void Deselect()
    {
        isSelected = false;
        // Clears the selection flag and shows NetSyncManagerHideout.myComponent in the decoration
        // panel.
        GUIManager.GUIDecorate.ShowItem(NetSyncManagerHideout.myComponent, true);
    }

    /// <summary>
    /// Bubble sort of allSlots by item id, with equal ids ordered by actualStage; each swap also
    /// reorders the grid children so the layout follows the list.
    /// </summary>
    public void SortSlots()
    {
        int positionStart = 0;
        int num = allSlots.Count;

        // positionStart is 0, so the whole list is sorted. Example: ids 5, 3 become 3, 5 after one
        // swap.
        for (int i = 0; i < num - 1; i++)
        {
            for (int j = 0; j < num - i - 1; j++)
            {
                if (allSlots[positionStart + j + 1].item.id < allSlots[positionStart + j].item.id )
                {
                    SwapSlots(positionStart + j + 1, positionStart + j);
                }
                else if (allSlots[positionStart + j + 1].item.id == allSlots[positionStart + j].item.id &&
                    ((HideoutInterior)allSlots[positionStart + j + 1].item).actualStage < ((HideoutInterior)allSlots[positionStart + j].item).actualStage)
                {
                    SwapSlots(positionStart + j + 1, positionStart + j);
                }
            }
        }
    }

    private void SwapSlots(int ind1, int ind2)
    {
        // Called with ind1 = ind2 + 1, so the lower slot's transform moves one place down in the
        // hierarchy, which puts the two grid children in the same order as the swapped list
        // entries.
        allSlots[ind2].transform.SetSiblingIndex(ind1);
        GUIDecorateScrollTableSlot temp = allSlots[ind2];
        allSlots[ind2] = allSlots[ind1];
        allSlots[ind1] = temp;
    }

    /// <summary>
    /// New slots start with id 0 and are sorted into place by item id and stage; later removals and
    /// merges rewrite the ids.
    /// </summary>
    public void CreateSlot(HideoutInterior item, Character.TypeOfRepository repository, uint hideoutID)
    {
        Transform prefab = Instantiate(slotPrefab);
        GUIDecorateScrollTableSlot sl = prefab.GetComponent<GUIDecorateScrollTableSlot>();

        if (repository == Character.TypeOfRepository.Inventory)
        {
            sl.SetInventorySlot(item, 0);
        }
        else
        {
            sl.SetStashSlot(item, 0, hideoutID);
        }

        prefab.SetParent(elementGrid.transform);
        // Placed after the existing slots, matching its list position, and ahead of the placeholders that Load appended to the grid.
        prefab.SetSiblingIndex(allSlots.Count);
        prefab.localScale = Vector3.one;
        allSlots.Add(sl);

        SortSlots();
    }

    public override void AddItem(BaseItem _item)
    {

    }

    public override bool DeleteItem(uint _slotID, int _countItem)
    {
        return false;
    }

    public override void LockSlot(uint _slotID)
    {

    }

    public override void UnlockSlot(uint _slotID)
    {

    }

    /// <summary>
    /// Always reports room; AddItem on this table does nothing.
    /// </summary>
    public override bool IsFreeSpaceForItem(BaseItem _item)
    {
        return true;
    }
}
