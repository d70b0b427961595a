/*
 * Locker loot table that groups dropChances into weighted buckets at Init and draws items from
 * them with a System.Random supplied by the caller. RecountProbabilities skips chances with no
 * items, keeps one bucket per remaining chance and stores running sums of their percents, so the
 * weights need not add up to 100. GetItems compares a scaled roll to those sums to pick a bucket,
 * picks a random entry in it, and returns a new database item that carries the entry's stealable
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SpawnItemTableCoffer : BaseSpawnItemTable {
    public string title { get; set; }
    public List<SpawnItemTableChance> dropChances { get; set; }
    public List<SpawnItemTable_ItemInfo> sureItems { get; set; }

    protected float maxPropability;
    protected List<float> cumulativeProbabilities;
    // seznam předmětů nahamaný do bacetu podle stejnéh pravděpodobnosti
    protected List<List<BaseItem>> items;
    protected List<float> defaultProbabilities;


    public override string GetTitle() {
        return title.ToUpper();
    }
    /// <summary>
    /// Must run before GetItems. Each call rebuilds the lists, replacing any earlier buckets.
    /// </summary>
    public void RecountProbabilities() {
        this.cumulativeProbabilities = new List<float>();
        this.defaultProbabilities = new List<float>();
        this.items = new List<List<BaseItem>>();
        List<float> percents = new List<float>();
        foreach (SpawnItemTableChance c in this.dropChances) {
            if (c.items == null || c.items.Count == 0)
                continue;
            float i = c.percent;
            percents.Add(i);
            List<BaseItem> lstBaseItem = new List<BaseItem>();
            foreach (SpawnItemTable_ItemInfo st in c.items) {
                lstBaseItem.Add(st.GetItem());
            }
            this.items.Add(lstBaseItem);

        }
        // For example, percents 10, 20 and 70 give totals 10, 30 and 100, and a maximum of 100.
        float sumPropability = 0;
        foreach (float d in percents) {
            sumPropability += d;
            this.cumulativeProbabilities.Add(sumPropability);
        }
        this.maxPropability = sumPropability;
    }

    public override List<BaseItem> GetItems(uint count, object obj) {
        System.Random r = (System.Random)obj;
        List<BaseItem> items = new List<BaseItem>();

        for (int i = 0; i < count; i++) {
            // NextDouble is below 1, so a positive total always lands in some bucket. If every
            // percent is 0, no bucket matches and that draw adds nothing.
            float randomNumber = (float)r.NextDouble() * maxPropability;
            for (int j = 0; j < cumulativeProbabilities.Count; j++) {
                if (randomNumber < cumulativeProbabilities[j]) {
                    BaseItem item = this.items[j][r.Next(this.items[j].Count)];
                    BaseItem i1 = ItemDatabase.GetItem(item.id, item.actualStockCount);
                    // The database lookup gets only the id and stock count, so isStealable is
                    // copied over from the template entry.
                    i1.isStealable = item.isStealable;
                    items.Add(i1);
                    break;
                }
            }
        }
        return items;
    }

    public override void Init() {
        RecountProbabilities();
    }
}
