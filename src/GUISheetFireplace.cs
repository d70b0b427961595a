/*
 * Shows the remaining time of the player's fireplace and controls item dragging while the
 * fireplace sheet is chosen. Choose refreshes the fireplace slots, records the fireplace item
 * count, and blocks dragging of inventory items whose firerate is 0. OnUnchoose clears that block
 * again. Every chosen or unchosen pass also resets slot opacity to full.
 */
using System;
using TMPro;
using UnityEngine;
public class GUISheetFireplace : GUISheetBasePrimaryManagerWithSelectableArea
{
    public GUISheetItemTableFireplace fireplaceArea;
    [SerializeField]
    private TextMeshProUGUI timeValue;
    public int lastCountItems;
    private void Update()
    {
        // Skips the frame while there is no fireplace of the player.
        if (!(NetSyncManagerFireplace.myFireplace == null))
        {
            timeValue.text = TxtFromMinutes(NetSyncManagerFireplace.myFireplace.time);
        }
    }
    private string TxtFromMinutes(float _min)
    {
        // Only the Hours and Minutes parts are used. 125.5 minutes gives "02:05", and 1500 minutes
        // gives "01:00" because whole days are not shown.
        TimeSpan timeSpan = TimeSpan.FromMinutes(_min);
        return timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2");
    }
    public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
    {
        return GUISheetBasePrimaryManager.Category.Fireplace;
    }
    public override IGUISheetSelectableArea GetRightAreaForInventory()
    {
        return fireplaceArea;
    }
    public override void Load()
    {
    }
    public override void OnUnchoose()
    {
        for (int i = 0; i < GUIManager.GUISheet.inventoryArea.allSlots.Count; i++)
        {
            GUIManager.GUISheet.inventoryArea.allSlots[i].SetOpacity(1f);
            // Only items that Choose blocked, those with firerate 0, are made draggable again.
            if (GUIManager.GUISheet.inventoryArea.allSlots[i].item.firerate == 0)
            {
                GUIManager.GUISheet.inventoryArea.allSlots[i].isDragable = true;
            }
        }
    }
    public override void Choose()
    {
        BaseChoose();
        fireplaceArea.ActualizeSlots();
        // myFireplace must be set before Choose, since it is read here without a check.
        lastCountItems = NetSyncManagerFireplace.myFireplace.countItems;
        for (int i = 0; i < GUIManager.GUISheet.inventoryArea.allSlots.Count; i++)
        {
            GUIManager.GUISheet.inventoryArea.allSlots[i].SetOpacity(1f);
            if (GUIManager.GUISheet.inventoryArea.allSlots[i].item.firerate == 0)
            {
                GUIManager.GUISheet.inventoryArea.allSlots[i].isDragable = false;
            }
        }
    }
    public void ActualizeSlots()
    {
        fireplaceArea.ActualizeSlots();
    }
}
