using System.Linq;
using UnityEngine;


public class SpawnItemTable_ItemInfo {

    public bool isStealable { get; set; }
    public int countItems { get; set; }
    public uint itemID { get; set; }
    /// <summary>
    /// percent from original price. Can be 0%
    /// </summary>
    public int pricePercent { get; set; }

    /// <summary>
    /// Defaults are one item, not stealable, and full price.
    /// </summary>
    public SpawnItemTable_ItemInfo() {
        this.isStealable = false;
        this.countItems = 1;
        this.itemID = 0;
        this.pricePercent = 100;
    }
    public SpawnItemTable_ItemInfo(uint _itemID, int _countItems, bool _isStealable, int _pricePercent) {
        this.isStealable = _isStealable;
        this.countItems = _countItems;
        this.itemID = _itemID;
        this.pricePercent = _pricePercent;
    }
    /// <summary>
    /// VYTVORI DLOUHODOBÝ ITEM S KONKRETNÍM POČTEM KTERÝ TATO TABULKA VYDÁVÁ !
    /// </summary>
    public BaseItem GetItem() {
        var temp = ItemDatabase.GetItem(itemID, countItems);
        temp.isStealable = this.isStealable;
        temp.priceModificator = ((float)pricePercent) / 100f;
        return temp;
    }
}
