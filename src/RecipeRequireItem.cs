/*
 * Recipe requirement for itemCount of one item, checked against the count that Character.HasItem
 * returns.
 */
using UnityEngine;


public class RecipeRequireItem : IRecipeRequired {
    public uint itemID { get; set; }
    public int itemCount { get; set; }

    public bool IsAvailable() {
        return Character.HasItem(this.itemID) >= this.itemCount;
    }

    public string GetTitle() {
        int has = Character.HasItem(itemID);
        // The needed count is green when enough is held and red otherwise, and it follows the held
        // count. For example, holding 2 of 3 gives "2/", a red "3", then the item title.
        string needString = has >= itemCount ? SpriteDatabase.GetGreenText(itemCount.ToString()) : SpriteDatabase.GetRedText(itemCount.ToString());
        return has + "/" + needString + "    " + ItemDatabase.GetItem(this.itemID).title;
    }

    public Sprite GetSprite() {
        return ItemDatabase.GetItem(this.itemID).icon;
    }
}
