using System.Collections.Generic;

/// <summary>
/// The item database as MainManager reads it with SharpSerializer: the item templates, the
/// recipes and the spawn tables of every kind. Every list starts empty, so a list missing from
/// the file is empty rather than null.
/// </summary>
public class ItemManagerData
{
    public List<BaseItem> items { get; set; }
    public List<Recipe> recipes { get; set; }
    public List<SpawnItemTableBin> binTables { get; set; }
    public List<SpawnItemTableShop> shopTables { get; set; }
    public List<SpawnItemTableNPC> stealTables { get; set; }
    public List<SpawnItemTableCoffer> lockerTables { get; set; }
    public List<SpawnItemTableSell> sellTables { get; set; }

    public ItemManagerData()
    {
        items = new List<BaseItem>();
        recipes = new List<Recipe>();
        binTables = new List<SpawnItemTableBin>();
        shopTables = new List<SpawnItemTableShop>();
        stealTables = new List<SpawnItemTableNPC>();
        lockerTables = new List<SpawnItemTableCoffer>();
        sellTables = new List<SpawnItemTableSell>();
    }
}
