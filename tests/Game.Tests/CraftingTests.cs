using System.Linq;
using UnityEngine;
using Xunit;

// Crafting in the city of the host's own scene: the default recipes and the minigame.
public class CraftingTests : SceneTest
{
    public CraftingTests()
    {
        EnterCity(60);
    }

    [Fact]
    public void TheDefaultRecipesAreKnownInTheCity()
    {
        Assert.Contains(Character.Recipes, r => r.id == 3);
        Program.Do("press Inventory");
        Program.Do("click CategoryCrafting");
        Assert.Equal(StringsManager.GetItemText("Recipe_3_title"), GUIManager.GUISheet.craftingManager.txtTitle.text);
    }

    // The pointer stops at a different bar for each wait: a bad result spends nothing, a good one spends a pin for a torch.
    [Fact]
    public void AGoodResultSpendsThePinAndGivesTheTorch()
    {
        Program.Do("press Inventory");
        Program.Do("click CategoryCrafting");
        // Escape asks; yes ends the game as bad.
        Do("press GUISheetSlotPressA", "wait 2", "press GUIConversationCancel");
        Assert.True(GUIManager.GUIDialog.gameObject.activeSelf);
        Do("press GUIDialogConfirm", "wait 30");
        Assert.False(GUIManager.GUIMinigame.gameObject.activeSelf);
        for (int wait = 1; wait < 40 && Character.HasItem(50) == 0; wait++)
        {
            Assert.Equal(2, Character.HasItem(208));
            Do("press GUISheetSlotPressA", "wait " + wait, "press GUIConversationStopMinigame", "wait 30");
            Assert.False(GUIManager.GUIMinigame.gameObject.activeSelf);
        }
        Assert.Equal(1, Character.HasItem(50));
        Assert.Equal(1, Character.HasItem(208));
    }

    // Using the scratch ticket opens the card with its 15 numbers and 3 winning numbers.
    [Fact]
    public void UsingTheScratchTicketOpensTheCardWithItsFields()
    {
        Do("press Inventory", "click SlotInventory(Clone)", "press GUISheetSlotPressA", "wait 2");
        Assert.Equal(0, Character.HasItem(300));
        Assert.True(GUIManager.GUIDraretroRentier.gameObject.activeSelf);
        Assert.Equal(18, GUIManager.GUIDraretroRentier.GetComponentsInChildren<GUIDraretroRentierTicketField>().Count(f => f.txtNumber.text != ""));
    }
}
