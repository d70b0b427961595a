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
        Assert.Equal(StringsManager.GetItemText("Recipe_31_title"), GUIManager.GUISheet.craftingManager.txtTitle.text);
        for (int wait = 1; wait < 40 && Character.HasItem(203) == 0; wait++)
            Do("press GUISheetSlotPressA", "wait " + wait, "press GUIConversationStopMinigame", "wait 30");
        Assert.Equal(1, Character.HasItem(203));
        Assert.Equal(0, Character.HasItem(200));
    }

    // The bench's window lists resting without a bag and the four sleeping bags (none held); resting lays the player on the
    // bench, the rest's first level fills, and Cancel ends it before that level with no buff, the player back on his feet.
    [Fact]
    public void RestingOnTheBench()
    {
        Do("look Restplace", "press Interact", "wait 2");
        Assert.Equal(new[] { true, false, false, false, false }, GUIRestplaceManager.hasSleepingBag);
        Do("press GUISheetSlotPressA", "wait 60");
        Assert.True(Character.Instance.inSleep);
        Assert.Equal(0.25f, GUIManager.fpsScript.transform.position.y, 2);
        Assert.InRange(GUIManager.GUIRestplace.imgSliderLvl1.fillAmount, 0.03f, 0.05f); // 2 s of the level's 50
        Do("press Cancel", "wait 5");
        Assert.False(Character.Instance.inSleep);
        Assert.False(GUIManager.isGUIRestplaceActive);
        Assert.Equal(0f, GUIManager.fpsScript.transform.position.y, 2);
        Assert.Empty(Character.GetBuff(CharacterBuff.BuffType.Healing).effects);
        Assert.Equal(NetSyncManagerRest.RestStatus.Free, Props_Manager.GetAllRests()[0].GetRestStatus());
    }

    // The toilet's window offers no item or items 376 and 377 (none held); with no great need the character can't go.
    [Fact]
    public void ThePoopPlaceNeedsAGreatNeed()
    {
        Do("look Poopplace", "press Interact", "wait 2");
        Assert.Equal(new[] { true, false, false }, GUIPoopplaceManager.hasUsedItem);
        Do("press GUISheetSlotPressA", "wait 2");
        Assert.False(Character.Instance.inPoop);
        Assert.Equal(StringsManager.Get("BigNotif_CantPoop_YouAreAlreadyEmpty"), GUIManager.Instance.bigNotifManager.tmp_Text.text);
        Do("press Cancel", "wait 2");
        Assert.False(GUIManager.isGUIPoopplaceActive);
        Assert.Equal(NetSyncManagerPoop.PoopStatus.Free, Props_Manager.GetAllPoops()[0].GetPoopStatus());
    }

    // Searching the machine gives 0 (nothing found), 2 to 5, 20 or 40 crowns once; the world's save keeps it searched.
    [Fact]
    public void TheVendingMachineGivesCashOnceAndTheSaveKeepsIt()
    {
        VendingMachine machine = Props_Manager.Instance.allVendingMachines[0];
        int cash = Character.Instance.cash;
        Do("look VendingMachine", "press Interact", "wait 2");
        int found = Character.Instance.cash - cash;
        Assert.Contains(found, new[] { 0, 2, 3, 4, 5, 20, 40 });
        Assert.True(machine.isGenerated);
        Do("press Interact", "wait 2");
        Assert.Equal(cash + found, Character.Instance.cash);
        Do("key Escape", "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.Contains(machine, Props_Manager.Instance.generatedVendingMachine);
    }
}
