using System.Collections.Generic;

public class SpawnItemTableChance {
    /// <summary>
    /// NA 100 PERCENT TO MUZE NEMUSÍ BÝT 100
    /// </summary>
    public float percent { get; set; }
    /// <summary>
    /// Chances with a null or empty item list are skipped when tables build their buckets.
    /// </summary>
    public List<SpawnItemTable_ItemInfo> items { get; set; }
}
