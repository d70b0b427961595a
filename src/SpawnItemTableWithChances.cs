/*
 * Base for weighted loot tables. Init turns dropChances into item buckets plus running weight
 * totals, and the subclasses' GetItems methods roll against those totals. Chances with a null or
 * empty item list are skipped for both lists, so bucket j always pairs with
 * cumulativeProbabilities[j].
 */
using System.Collections.Generic;

public abstract class SpawnItemTableWithChances : BaseSpawnItemTable {
    public string title { get; set; }
    public List<SpawnItemTableChance> dropChances { get; set; }

    protected float maxPropability;
    protected List<float> cumulativeProbabilities;
    protected List<List<BaseItem>> items;
    protected List<float> defaultProbabilities;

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
                // Each entry is turned into a database item once here, and draws are later rebuilt
                // from these template items.
                lstBaseItem.Add(st.GetItem());
            }
            this.items.Add(lstBaseItem);

        }
        // For example, percents 25, 25 and 50 give totals 25, 50 and 100 and a maxPropability of
        // 100. Percents need not sum to 100.
        float sumPropability = 0;
        foreach (float d in percents) {
            sumPropability += d;
            this.cumulativeProbabilities.Add(sumPropability);
        }
        this.maxPropability = sumPropability;
    }

    public override void Init() {
        RecountProbabilities();
    }
}
