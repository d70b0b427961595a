using System.Linq;
using UnityEngine;
using Xunit;

// The shops of the street NPCs north of the spawn (the option marked as a shop in each street tree): buying from the
// NPC's table through the stock slider, selling what its sell table takes, and what was bought from an archetype
// kept for that archetype at a death. The street archetypes sell at 150% and buy at 50% (ConversationKeys/archetypes).
public class ShopTests : SceneTest
{
    public override void Dispose()
    {
        Time.frameLength = 1f / 30f;
        if (GUIManager.Instance != null && GUIManager.isGUIConversationActive) { Program.Do("press Cancel"); Program.Do("wait 3"); }
        base.Dispose();
    }

    // Walks 20 m north to the line of places, presses Interact until a street NPC (of the wanted archetype, others
    // are left) talks and opens its shop.
    static NPCAttributes.Archetype Shop(NPCAttributes.Archetype? wanted = null)
    {
        Do("axis Vertical 1", "wait 402", "axis Vertical 0");
        for (int i = 0; i < 600 && !(GUIManager.isGUIConversationActive && (wanted == null || GUIManager.GUIConversation.npc.Archetype() == wanted)); i++)
        {
            if (GUIManager.isGUIConversationActive) Do("press Cancel", "wait 3");
            Do("press Interact", "wait 2");
        }
        Assert.True(GUIManager.isGUIConversationActive);
        var row = Object.FindObjectsOfType<GUIConversationScrollListOptionsElement>().Single(r => r.gameObject.activeInHierarchy && r.txtOptionText.text == "What have you got to sell?");
        Do("click " + row.name, "wait 5");
        Assert.Equal(GUISheetBasePrimaryManager.Category.Shop, GUIManager.GUISheet.actualManager.GetPrimaryCategory());
        return GUIManager.GUIConversation.npc.Archetype();
    }

    static string Sum() { return GUIManager.GUIDialog.txtStockableMoney.text; }

    // The NPC's whole table (a street NPC keeps the fixed seed); the slider shows what a count costs at 150%:
    // the blanket's 30 is more than the 20 in cash and is refused; two loaves of bread (a stack split off the shop's 20) cost 12;
    // two pins take what the slider shows, a pin's price times two. A question asked after it (the crafting minigame's
    // Escape) shows none of the slider's texts.
    [Fact]
    public void BuyingTakesThePriceTimesTheShopModificatorAndTooLittleCashRefuses()
    {
        EnterCity(60);
        Shop();
        Assert.Equal(new uint[] { 200, 201, 202, 206, 209, 300, 301, 230, 231, 208, 338 }, GUIManager.GUISheet.shopArea.slots.Select(s => s.item.id));
        Do("mouse SlotShop(Clone)#7", "press GUISheetSlotPressA", "wait 3");
        Assert.Equal("= " + SpriteDatabase.GetRedText("30"), Sum());
        Do("press GUIDialogConfirm", "wait 3");
        Assert.True(GUIManager.isGUIDialogActive);
        Assert.Equal(20, Character.Instance.cash);
        Do("press GUIDialogCancel", "wait 3", "mouse SlotShop(Clone)#0", "press GUISheetSlotPressA", "wait 3");
        Assert.Equal("= 6", Sum());
        Do("axis GUIScrollListHorizontal0 1", "axis GUIScrollListHorizontal0 0", "wait 1");
        Assert.Equal("x 2", GUIManager.GUIDialog.txtStockableActualCount.text);
        Assert.Equal("= 12", Sum());
        Do("press GUIDialogConfirm", "wait 3");
        Assert.False(GUIManager.isGUIDialogActive);
        Assert.Equal(8, Character.Instance.cash);
        Assert.Equal(2, Character.GetCountOfItemFromInventory(200));
        Do("mouse SlotShop(Clone)#9", "press GUISheetSlotPressA", "wait 3", "axis GUIScrollListHorizontal0 1", "axis GUIScrollListHorizontal0 0", "wait 1");
        Assert.Equal("= 2", Sum());
        Do("press GUIDialogConfirm", "wait 3");
        Assert.Equal(6, Character.Instance.cash);
        Do("press Cancel", "wait 5", "press Cancel", "wait 5", "press Inventory", "wait 2", "click CategoryCrafting", "wait 2", "press GUISheetSlotPressA", "wait 2", "press GUIConversationCancel", "wait 2");
        Assert.True(GUIManager.isGUIDialogActive);
        Assert.DoesNotContain("txtStockable", Screen());
    }

    // The sell table lists what it takes from the inventory (the scratch ticket 300); selling one pays its price at 50%.
    [Fact]
    public void SellingPaysThePriceTimesTheSellModificator()
    {
        EnterCity(60);
        Shop();
        Assert.Equal(new uint[] { 300 }, GUIManager.GUISheet.sellArea.slots.Select(s => s.item.id));
        int price = Character.Inventory.Single(i => i.id == 300).price;
        Do("mouse SlotSell(Clone)", "press GUISheetSlotPressA", "wait 3");
        Assert.Equal(20 + price / 2, Character.Instance.cash);
        Assert.Equal(0, Character.GetCountOfItemFromInventory(300));
        Assert.Empty(GUIManager.GUISheet.sellArea.slots);
    }

    // Two beers bought from a street archetype are lost at death and wait with that archetype: after the respawn
    // an NPC of it lists them in its shop's second tab and sells them back at half a beer's price each, as the slider
    // shows (the inventory takes them only while the cash covers their whole base price, 10: the test gives it).
    [Fact]
    public void ItemsLostAtDeathWaitWithTheArchetypeTheyCameFrom()
    {
        EnterCity(60);
        NPCAttributes.Archetype archetype = Shop();
        Do("mouse SlotShop(Clone)#2", "press GUISheetSlotPressA", "wait 3", "axis GUIScrollListHorizontal0 1", "axis GUIScrollListHorizontal0 0", "wait 1",
            "press GUIDialogConfirm", "wait 3", "press Cancel", "wait 5", "press Cancel", "wait 5");
        Assert.Equal(2, Character.GetCountOfItemFromInventory(202));
        Assert.Equal(6, Character.Instance.cash);
        Time.frameLength = 1f / 3f; // the hours of hunger in fewer frames, as in CharacterStatusTests
        Do("wait 9600");
        Time.frameLength = 1f / 30f;
        Do("click Respawn", "wait 30");
        Assert.Equal(0, Character.GetCountOfItemFromInventory(202));
        Assert.Equal(new uint[] { 202 }, Character.Instance.deathItems[archetype].Select(i => i.id));

        Character.Instance.cash = 10;
        Shop(archetype);
        Do("click secondary1", "wait 2", "click SlotDeathItemShop(Clone)", "wait 3", "axis GUIScrollListHorizontal0 1", "axis GUIScrollListHorizontal0 0", "wait 1");
        Assert.Equal("= 4", Sum());
        Do("press GUIDialogConfirm", "wait 3");
        Assert.Equal(2, Character.GetCountOfItemFromInventory(202));
        Assert.Equal(6, Character.Instance.cash);
        Assert.Empty(Character.Instance.deathItems[archetype]);
    }
}
