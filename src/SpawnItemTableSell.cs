/*
 * Sell table that keeps only its entries' item ids in finalItemIDs when Init runs. GetItems always
 * returns null, so the table's result is finalItemIDs.
 */
using System;
using System.Collections.Generic;


public class SpawnItemTableSell : BaseSpawnItemTable {
    public string title { get; set; }
    public List<SpawnItemTable_ItemInfo> items { get; set; }
    public List<uint> finalItemIDs;

    public override List<BaseItem> GetItems(uint count, object obj) {
        return null;
    }

    public override void Init() {
        this.finalItemIDs = new List<uint>();

        for (int i = 0; i < items.Count; i++)
            this.finalItemIDs.Add(this.items[i].itemID);

    }
    public override string GetTitle() {
        return title.ToUpper();
    }
}
