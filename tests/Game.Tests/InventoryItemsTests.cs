using System.Linq;
using Xunit;

// The item jobs through the host's scene: the item database the start loads, and using an item from
// the inventory sheet.
public class InventoryItemsTests : SceneTest
{
    // Every item id the code names is in the database MainManager.LoadItemManagerData loaded.
    [Fact]
    public void DatabaseHoldsEveryIdTheCodeNames()
    {
        EnterCity(10);
        uint[] named = new uint[] { 296, 297, 298, 300, 208, 330, 338, 17, 63, 288 }
            .Concat(GUIRestplaceManager.SLEEPING_BAG_IDS).Concat(GUIPoopplaceManager.USABLE_ITEM_IDS)
            .Concat(GUIDraretroRentierManager.SAZKARENTIER_WIN_IDS).Concat(Character.restoreItems.Keys)
            .Concat(BaseItem.itemInclusion.Values).Concat(new uint[] { 352, 353, 369, 371 }).ToArray();
        Assert.DoesNotContain(named, id => ItemDatabase.GetItem(id, 1) == null);
        Assert.All(GUIRestplaceManager.SLEEPING_BAG_IDS, id => Assert.IsType<SleepingBag>(ItemDatabase.GetItem(id, 1)));
        Assert.All(Character.restoreItems.Keys, id => Assert.IsType<Consumable>(ItemDatabase.GetItem(id, 1)));
    }

    // A beer in the inventory (as a bin or shop gives it), used from the sheet by the use input:
    // one fewer, morale (99.9) and inebriety raised, one use counted on the alcohol addiction.
    [Fact]
    public void UsingAnItemFromTheSheetAppliesItsWholeEffect()
    {
        EnterCity(60);
        Character.AddItemToInventory(ItemDatabase.GetItem(202, 2));
        float alcohol = Character.GetParameter(BaseParameter.Type.Alcohol).GetValue();
        int uses = Character.Instance.GetAddiciton(CharacterAddiction.TypeAddiction.Alcohol).actualUses;
        Do("press Inventory", "wait 5", "press GUISheetSlotPressA", "wait 10");
        Assert.Equal(1, Character.HasItem(202));
        Assert.Equal(alcohol + 10, Character.GetParameter(BaseParameter.Type.Alcohol).GetValue());
        Assert.Equal(100, Character.GetParameter(BaseParameter.Type.Morale).GetValue());
        Assert.Equal(uses + 1, Character.Instance.GetAddiciton(CharacterAddiction.TypeAddiction.Alcohol).actualUses);
    }

    // 80 sticks (0.2 each) weigh 16.0, over the capacity: the sheet shows it in red.
    [Fact]
    public void OverweightShowsInTheSheet()
    {
        EnterCity(60);
        Character.AddItemToInventory(ItemDatabase.GetItem(214, 80));
        Do("press Inventory", "wait 5");
        var text = UnityEngine.Object.FindObjectOfType<GUISheetScrollItemTableInventory>().txtCapacityValue;
        Assert.True(Character.Instance.isOverWeighted);
        Assert.Equal("16.0 / " + Character.Instance.capacity.GetValue().ToString("#0.0"), text.text);
        Assert.Equal(SpriteDatabase.ColorParameterRed, text.color);
    }
}
