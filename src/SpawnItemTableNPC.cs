/*
 * NPC steal table whose GetItems draws distinct items from weighted buckets using
 * UnityEngine.Random. Before drawing, it counts the unique id and stock pairs in buckets that can
 * actually be chosen, so it refuses a request that the table could never fill. Each pick starts a
 * new bucket scan with a fresh roll. A repeat is rejected and rolled again until enough items are
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[System.Serializable]
public class SpawnItemTableNPC : SpawnItemTableWithChances {

    /// <summary>
    /// Picks count items that differ in id or stock count, weighted, with UnityEngine.Random, and
    /// obj is unused. Returns null when the weighted buckets hold fewer than count distinct entries.
    /// </summary>
    public override List<BaseItem> GetItems(uint count, object obj) {

        List<BaseItem> items = new List<BaseItem>();

        HashSet<string> distinctItems = new HashSet<string>();
        for (int i = 0; i < this.items.Count && i < cumulativeProbabilities.Count; i++) {
            // A bucket whose running total does not exceed the one before it has no weight and can
            // never be chosen, so its items are not counted.
            if (cumulativeProbabilities[i] <= (i > 0 ? cumulativeProbabilities[i - 1] : 0)) continue;
            for (int k = 0; k < this.items[i].Count; k++) {
                // Items are keyed as id|stock, for example "7|3" for id 7 with stock 3. This
                // matches the duplicate test used while drawing.
                distinctItems.Add(this.items[i][k].id + "|" + this.items[i][k].actualStockCount);
            }
        }
        int sum = distinctItems.Count;
        if (sum < count) {
            Debug.LogError("ERROR chces z tabulky " + this.title + " vybrat " + count + " itemu.. nejde to protoze tato tabulka obsahuje " + sum + " itemu.");
            return null;
        }
        float randomNumber = UnityEngine.Random.Range(0, maxPropability);
        for (int j = 0; j < cumulativeProbabilities.Count; j++) {
            if (randomNumber < cumulativeProbabilities[j]) {
                int rand = UnityEngine.Random.Range(0, this.items[j].Count);
                BaseItem item = this.items[j][rand];
                bool alreadyInHave = false;
                foreach (BaseItem coin in items) {
                    if (coin.id == item.id && coin.actualStockCount == item.actualStockCount) {
                        alreadyInHave = true;
                        break;
                    }
                }

                if (!alreadyInHave) {
                    items.Add(ItemDatabase.GetItem(item.id, item.actualStockCount));

                    randomNumber = UnityEngine.Random.Range(0, maxPropability);
                    // Setting j to -1 lets the loop's increment restart the scan at bucket 0 for
                    // the new roll.
                    j = -1;
                    // The draw exits only once count distinct items are held; the distinct count
                    // checked above guarantees there are enough choices.
                    if (items.Count >= count) break;
                } else {
                    // Duplicate pick: roll again and rescan without adding anything.
                    randomNumber = UnityEngine.Random.Range(0, maxPropability);
                    j = -1;
                    continue;
                }
            }
        }
        return items;
    }
    public override string GetTitle() {
        return title.ToUpper();
    }
}
