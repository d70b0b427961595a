/*
 * Static registry of loot tables loaded from MainManager.ItemManagerData. InitTables initializes
 * each bin, shop, steal, locker and sell table and stores it under its upper-cased title. The
 * lookups return the matching table or fall back to the one stored under DEFAULT. Shop and sell
 * tables are found through bindings that map an NPC archetype to a table key. InitTables must run
 * before any lookup, and the two binding maps are not filled here.
 */
using UnityEngine;
using System.Collections.Generic;


public class SpawnItemTableManager : MonoBehaviour {

    /// <summary>
    /// All five table maps are keyed by upper-cased title, so a lookup with any other casing misses
    /// and falls back to DEFAULT.
    /// </summary>
    public static Dictionary<string, SpawnItemTableBin> tablesBin;       // ID
    public static Dictionary<string, SpawnItemTableNPC> tablesSteal;
    public static Dictionary<string, SpawnItemTableShop> tablesShop;
    public static Dictionary<string, SpawnItemTableCoffer> tablesLocker;
    public static Dictionary<string, SpawnItemTableSell> tablesSell;
    /// <summary>
    /// The binding maps must be assigned before GetSpawnTableShop or GetSpawnTableSell is called,
    /// because a null map throws on ContainsKey.
    /// </summary>
    public static Dictionary<NPCAttributes.Archetype, string> SpawntableShopBinding;
    public static Dictionary<NPCAttributes.Archetype, string> SpawntableSellBinding;
    /// <summary>
    /// Fallback key. Because titles are upper-cased, a table titled "default" in any casing fills
    /// it. If no such table exists, a missed lookup throws KeyNotFoundException.
    /// </summary>
    public const string DEFAULTSPAWNTABLEKEY = "DEFAULT";    // Fallback positon


    /// <summary>
    /// Replaces all five maps, so calling this again rebuilds them. A repeated title, including one
    /// that differs only in case, makes Add throw ArgumentException after that table's Init has
    /// already run.
    /// </summary>
    public static void InitTables() {
        tablesBin = new Dictionary<string, SpawnItemTableBin>();
        tablesShop = new Dictionary<string, SpawnItemTableShop>();
        tablesSteal = new Dictionary<string, SpawnItemTableNPC>();
        tablesLocker = new Dictionary<string, SpawnItemTableCoffer>();
        tablesSell = new Dictionary<string, SpawnItemTableSell>();

        for (int i = 0; i < MainManager.ItemManagerData.binTables.Count; i++) {
            MainManager.ItemManagerData.binTables[i].Init();
            tablesBin.Add(MainManager.ItemManagerData.binTables[i].title.ToUpper(), MainManager.ItemManagerData.binTables[i]);
        }
        for (int i = 0; i < MainManager.ItemManagerData.shopTables.Count; i++) {
            MainManager.ItemManagerData.shopTables[i].Init();
            tablesShop.Add(MainManager.ItemManagerData.shopTables[i].title.ToUpper(), MainManager.ItemManagerData.shopTables[i]);
        }
        for (int i = 0; i < MainManager.ItemManagerData.stealTables.Count; i++) {
            MainManager.ItemManagerData.stealTables[i].Init();
            tablesSteal.Add(MainManager.ItemManagerData.stealTables[i].title.ToUpper(), MainManager.ItemManagerData.stealTables[i]);
        }
        for (int i = 0; i < MainManager.ItemManagerData.lockerTables.Count; i++) {
            MainManager.ItemManagerData.lockerTables[i].Init();
            tablesLocker.Add(MainManager.ItemManagerData.lockerTables[i].title.ToUpper(), MainManager.ItemManagerData.lockerTables[i]);
        }
        for (int i = 0; i < MainManager.ItemManagerData.sellTables.Count; i++) {
            MainManager.ItemManagerData.sellTables[i].Init();
            tablesSell.Add(MainManager.ItemManagerData.sellTables[i].title.ToUpper(), MainManager.ItemManagerData.sellTables[i]);
        }
    }

    /// <summary>
    /// The lookup is case-sensitive, so a lower-case id misses its table and returns the DEFAULT
    /// one.
    /// </summary>
    public static SpawnItemTableBin GetSpawnTableBin(string id) {
        if (tablesBin.ContainsKey(id)) {
            return tablesBin[id];
        }
        return tablesBin[DEFAULTSPAWNTABLEKEY];
    }
    /// <summary>
    /// Falls back in two cases: an archetype with no binding, and a binding that names an unknown
    /// key. Both return the DEFAULT shop table.
    /// </summary>
    public static SpawnItemTableShop GetSpawnTableShop(NPCAttributes.Archetype arch) {
        if (SpawntableShopBinding.ContainsKey(arch)) {
            string id = SpawntableShopBinding[arch];
            if (tablesShop.ContainsKey(id)) {
                return tablesShop[id];
            } else {
                return tablesShop[DEFAULTSPAWNTABLEKEY];
            }
        } else {
            return tablesShop[DEFAULTSPAWNTABLEKEY];
        }
    }
    /// <summary>
    /// Same two-step fallback as the shop lookup, using the sell bindings and tables.
    /// </summary>
    public static SpawnItemTableSell GetSpawnTableSell(NPCAttributes.Archetype arch) {
        if (SpawntableSellBinding.ContainsKey(arch)) {
            string id = SpawntableSellBinding[arch];
            if (tablesSell.ContainsKey(id)) {
                return tablesSell[id];
            } else {
                return tablesSell[DEFAULTSPAWNTABLEKEY];
            }
        } else {
            return tablesSell[DEFAULTSPAWNTABLEKEY];
        }
    }
    /// <summary>
    /// Steal tables hold SpawnItemTableNPC entries and are looked up by id.
    /// </summary>
    public static SpawnItemTableNPC GetSpawnTableNPC(string id) {
        if (tablesSteal.ContainsKey(id)) {
            return tablesSteal[id];
        }
        return tablesSteal[DEFAULTSPAWNTABLEKEY];
    }
    public static SpawnItemTableCoffer GetSpawnTableCoffer(string id) {
        if (tablesLocker.ContainsKey(id)) {
            return tablesLocker[id];
        }
        return tablesLocker[DEFAULTSPAWNTABLEKEY];
    }

}
