/*
 * Item table for the opportunity panel, listing the items that can be stolen or handled. Load
 * discards old placeholder slots, collects the SlotOpportunity children as a reusable pool, hides
 * them, and lays out rows times columns placeholders. Init then fills the pool with the given
 * items, growing it when needed, and selects the first slot. Update forwards button presses to the
 * selected slot while the table is selected. The add, delete, lock and filter overrides do nothing
 * or return fixed values.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GUIConversationOpportunityScrollItemTable : GUISheetScrollItemTable
{
  public List<SlotOpportunity> allSlots;

  public TextMeshProUGUI tmp_GameText;

  public override void Load()
  {
    // Placeholders from an earlier Load are destroyed immediately, so repeated loads don't stack
    // them.
    for (int i = 0; i < fakeSlots.Count; i++)
    {
      DestroyImmediate(fakeSlots[i].gameObject);
    }
    fakeSlots.Clear();

    slots = new List<Slot>();
    allSlots = new List<SlotOpportunity>();
    allSlots.AddRange(GetComponentsInChildren<SlotOpportunity>());
    for (var index = 0; index < allSlots.Count; ++index)
      allSlots[index].SetActive(false);

    // Creates one placeholder per grid cell; for example, 3 rows and 4 columns give 12.
    for (var index = 0; index < this.rows * this.columns; ++index)
    {

      var transform = Instantiate(this.fakeSlotPrefab);
      transform.SetParent(this.elementGrid.transform);
      transform.localScale = Vector3.one;
      fakeSlots.Add(transform);

    }
  }

  public void Init(List<BaseItem> items, string _text)
  {
    tmp_GameText.text = _text;
    // The pool only grows. Extra slots are created for the shortfall and kept for later calls; for
    // example, 5 pooled slots and 8 items create 3 more.
    if (allSlots.Count < items.Count)
    {
      var num = items.Count - allSlots.Count;
      for (int i = 0; i < num; i++)
      {
        var transform = Instantiate(slotPrefab);
        var an = transform.GetComponent<SlotOpportunity>();
        transform.SetParent(elementGrid.transform);
        transform.localScale = Vector3.one;
        allSlots.Add(an);
        transform.SetSiblingIndex(allSlots.Count - 1);
      }
    }
 
    // slots holds only the filled slots, and pooled slots past the item count are hidden.
    slots.Clear();
    for (int i = 0; i < allSlots.Count; i++)
      if (i < items.Count)
      {
        allSlots[i].Initialize(items[i], (uint) i, this, null,false,SpriteDatabase.SlotActive, SpriteDatabase.SpriteSelectedSlot, true);
        slots.Add(allSlots[i]);
      }
      else
      {
      allSlots[i].SetActive(false);
      }

    // With no items, the scrollbar gets a fixed row height of 60 instead of the grid cell height
    // plus spacing.
    if (items.Count != 0)
    {
      if (scrollBar != null)
        scrollBar.Init(rows, elementGrid.cellSize.y + elementGrid.spacing.y, elementGrid.spacing.y);
    }
    else
    {
      if (scrollBar != null)
        scrollBar.Init(rows, 60f, elementGrid.spacing.y);
    }
    // The row count rounds up: 7 items in 3 columns give (7 + 2) / 3 = 3 rows.
    if (scrollBar != null)
      scrollBar.Actualize((items.Count + columns - 1) / columns, 0, null);

    this.Select(0);
  }

  void Update()
  {
    if (!isSelected)
      return;
    FixedUpdateScroll();
    if (selectedSlot != null && GetSelected())
    {
      selectedSlot.OnButtonDown();
    }
  }

  public override void Deselect()
  {
    // Hides the whole table, not just the selection, and releases the shared selectable area.
    base.gameObject.SetActive(false);
    isSelected = false;
    GUISheetItemDetail.Hide();
    GUISheetSelectableManager.Instance.actualSelectableArea = null;
  }

  public override void AddItem(BaseItem _item)
  {
  }

  public override bool DeleteItem(uint _slotID, int _countItem)
  {
    return false;
  }

  public override bool IsFreeSpaceForItem(BaseItem _item)
  {
    return true;
  }

  public override void LockSlot(uint _slotID)
  {
  }

  public override void UnlockSlot(uint _slotID)
  {
  }

  public override void CheckFilterOnSlot(int _indexSlot)
  {
  }

  public override Slot GetAllSlots(int index)
  {
    // Out-of-range indexes return null here, while the uint overload indexes the list directly and
    // throws instead.
    if (index >= 0 && index < allSlots.Count)
      return allSlots[index];
    return null;
  }

  public override Slot GetAllSlots(uint index)
  {
    return allSlots[(int)index];
  }

  public override int CountAllSlots()
  {
    return allSlots.Count;
  }

  public override void RemoveAtAllSlots(int index)
  {
    if (index >= 0 && index < allSlots.Count)
      allSlots.RemoveAt(index);
  }

  public override void InsertAllSlots(int index, Slot _sl)
  {
    // The slot must be a SlotOpportunity, or the cast throws.
    allSlots.Insert(index, (SlotOpportunity)_sl);
  }

  public override bool CanPointExit()
  {
    return false;
  }

}
