using System.Linq;
using UnityEngine;
using Xunit;

// The places west and south of the spawn in the host's own scene: the fireplace and cooking, the rest and poop places and the
// vending machine, each reached by turning to it and pressing Interact.
public class PlacesTests : SceneTest
{
    public PlacesTests()
    {
        EnterCity(60);
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Do(line);
    }

    // The ticket (paper, so the fire asks first) goes into the fire, which burns for its 10 s once lit, counts the player who
    // comes within 4 m as near it (the cold stops falling), then goes out.
    [Fact]
    public void TheFireBurnsTheTicketAndWarmsThePlayerNearIt()
    {
        FirePlace fire = Props_Manager.GetAllFires()[0];
        Do("look Fireplace", "press Interact", "mouse 10 10", "click SlotInventory(Clone)", "press GUISheetSlotPressA", "wait 2", "press GUIDialogConfirm", "wait 2");
        Assert.Equal(0, Character.HasItem(300));
        Assert.Equal(1, fire.countItems);
        Do("press GUISheetSlotPressX", "press Cancel", "wait 5");
        Assert.True(fire.InFire);
        Assert.DoesNotContain(1u, Character.Instance.nearFires);
        Do("look Fireplace", "axis Vertical 1", "wait 30", "axis Vertical 0", "wait 5");
        Assert.Contains(1u, Character.Instance.nearFires);
        Do("wait 300");
        Assert.False(fire.InFire);
        Assert.Empty(Character.Instance.nearFires);
    }

    // At the fireplace the crafting page's cook tab opens on the toast; with a bread (as a bin gives it) a good minigame result
    // toasts it.
    [Fact]
    public void TheCookTabAtTheFireToastsTheBread()
    {
        Character.AddItemToInventory(ItemDatabase.GetItem(200, 1));
        Do("look Fireplace", "press Interact", "click CategoryCrafting", "click secondary2", "wait 2");
        Assert.Equal("Recipe_31_title", GUIManager.GUISheet.craftingManager.txtTitle.text);
        for (int wait = 1; wait < 40 && Character.HasItem(203) == 0; wait++)
            Do("press GUISheetSlotPressA", "wait " + wait, "press GUIConversationStopMinigame", "wait 30");
        Assert.Equal(1, Character.HasItem(203));
        Assert.Equal(0, Character.HasItem(200));
    }
}
