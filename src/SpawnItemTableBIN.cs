/*
 * Weighted bin loot table that draws from the buckets and running totals built by
 * SpawnItemTableWithChances, using the System.Random passed in as obj.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class SpawnItemTableBin : SpawnItemTableWithChances {
    public override string GetTitle() {
        return title.ToUpper();
    }
    public override List<BaseItem> GetItems(uint count, object obj) {


        System.Random r = (System.Random)obj;
        List<BaseItem> items = new List<BaseItem>();


        for (int i = 0; i < count; i++) {
            // The roll is a 0..1 value scaled by the weight total, and the first bucket whose
            // running total exceeds it wins. For example, weights 30 and 70 give totals 30 and
            // 100, so a roll of 45 picks the second bucket. A random entry from that bucket is
            // then rebuilt from its id and stock count.
            float randomNumber = (float)r.NextDouble() * maxPropability;
            for (int j = 0; j < cumulativeProbabilities.Count; j++) {
                if (randomNumber < cumulativeProbabilities[j]) {
                    BaseItem item = this.items[j][r.Next(this.items[j].Count)];
                    BaseItem i1 = ItemDatabase.GetItem(item.id, item.actualStockCount);
                    items.Add(i1);
                    break;
                }
            }
        }
        return items;
    }
}
