/*
 * Shop table that builds finalItems from its entries at Init, resetting gear to its default state.
 * GetItems returns either all of finalItems or a seeded random subset of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnItemTableShop : BaseSpawnItemTable {

    public string title { get; set; }
    public List<SpawnItemTable_ItemInfo> items { get; set; }
    public List<BaseItem> finalItems;

    public override List<BaseItem> GetItems(uint count, object obj) {

        // obj must be a boxed int seed. A seed of -2 returns the finalItems list itself, not a
        // copy.
        int seed = (int)obj;
        if (seed == -2) {
            return finalItems;
        }

        System.Random r = new System.Random(seed);
        // The count passed in is ignored and replaced by a random value from the configured
        // minimum up to, but not including, the maximum.
        count = (uint)r.Next(GameConfiguration.goldenConfig.shop_MinCountOfitems, GameConfiguration.goldenConfig.shop_MaxCountOfitems);

        List<BaseItem> items = new List<BaseItem>();

        List<int> chceckList = new List<int>();

        // Capping at the list size makes sure the loop can finish. Indices already taken are drawn
        // again, so each result entry is a different finalItems object, and the same seed always
        // gives the same selection.
        count = (uint)Mathf.Min(count, finalItems.Count);
        while (items.Count < count) {

            int randomNumber = r.Next(0, finalItems.Count);
            if (chceckList.Contains(randomNumber)) continue;

            chceckList.Add(randomNumber);
            items.Add(finalItems[randomNumber]);
        }
        return items;
    }
    public override void Init() {
        this.finalItems = new List<BaseItem>();

        for (int i = 0; i < items.Count; i++) {
            BaseItem item = items[i].GetItem();
            if (item.type == BaseItem.Type.Gear) {
                // Gear entries are run through Gear.GetDefaultItem before being stored, so shop
                // gear starts from its default state.
                item = Gear.GetDefaultItem((Gear)item);
            }
            this.finalItems.Add(item);
        }
    }
    public override string GetTitle() {
        return title.ToUpper();
    }
}
