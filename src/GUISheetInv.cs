/*
 * Runs the inventory sheet. Load gathers every character parameter child, starts each one and
 * loads the quick slot area. Update then ticks those same parameters every frame, so it relies on
 * Load having filled charParameters. Choose positions the item detail and loads the gear area,
 * which is also the inventory's counterpart area.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
public class GUISheetInv : GUISheetBasePrimaryManagerWithSelectableArea
{
    [Header("GUISheetInv")]
    public GUISheetInventoryGearTable inventoryGearArea;
    public GUISheetInv_CharParameter[] charParameters;
    public GUISheetInventoryQuickSlotTable quickSlotArea;
    public override void Choose()
    {
        BaseChoose();
        GUISheetItemDetail.SetPosition(GUIManager.GUISheet.itemDetail);
        inventoryGearArea.Load();
    }
    public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
    {
        return GUISheetBasePrimaryManager.Category.Inv;
    }
    public override IGUISheetSelectableArea GetRightAreaForInventory()
    {
        return inventoryGearArea;
    }
    public override void Load()
    {
        charParameters = GetComponentsInChildren<GUISheetInv_CharParameter>(includeInactive: true);
        for (int i = 0; i < charParameters.Length; i++)
        {
            charParameters[i].OnStart();
        }
        quickSlotArea.Load();
    }
    private void Update()
    {
        for (int i = 0; i < charParameters.Length; i++)
        {
            charParameters[i].OnUpdate();
        }
    }
    public override void OnUnchoose()
    {
    }
    internal void ShowGear(Gear gear)
    {
        // Without gear, every resistance value in the gear area is set to 0 instead of showing
        // gear.
        if (gear == null)
        {
            foreach (KeyValuePair<BaseParameter.Type, GUISheetInv_CharResistance> dictionaryResistanceParameter in inventoryGearArea.dictionaryResistanceParameters)
            {
                dictionaryResistanceParameter.Value.SetValue(0);
            }
        }
        else
        {
            inventoryGearArea.ShowGear(gear);
        }
    }
    internal void StartChooseQuickSlot(SlotInventory slotInventory)
    {
        bool alreadyInQuickSlot = Character.Instance.IsSlotAlreadyInQuickSlot(slotInventory, out var type, out var index);
        // Items with no quick slot type cannot be put into a quick slot, so nothing happens.
        if (type == QuickSlot.Type.NOTHING)
        {
            return;
        }
        // A new item lets the player pick a quick slot. An item already assigned is equipped
        // directly at the index found above.
        if (!alreadyInQuickSlot)
        {
            quickSlotArea.StartChooseQuickSlot(type, slotInventory);
        }
        else
        {
            Character.Instance.QuickSlot_Equipe(slotInventory, type, index);
        }
    }
}
