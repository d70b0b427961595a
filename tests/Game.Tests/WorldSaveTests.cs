using System.Linq;
using Xunit;

// H6: the world's save keeps the bins and fireplaces (the vending machine: PlacesTests); quitting to the menu and resuming
// the listed world restores them.
public class WorldSaveTests : SceneTest
{
    public WorldSaveTests()
    {
        EnterCity(60);
    }

    // A lit fireplace with the ticket in it and a bin opened with a slot uncovered: after quitting to the menu (which resets
    // them) and resuming, both are as they were.
    [Fact]
    public void ResumingRestoresABinAndAFireplace()
    {
        FirePlace fire = Props_Manager.GetAllFires()[0];
        Do("look Fireplace", "press Interact", "mouse 10 10", "click SlotInventory(Clone)", "press GUISheetSlotPressA", "wait 2", "press GUIDialogConfirm", "wait 2", "press GUISheetSlotPressX", "press Cancel", "wait 5");
        Assert.True(fire.InFire);
        Do("look Bin", "axis Vertical 1", "wait 60", "axis Vertical 0", "wait 10", "look Bin", "press Interact", "wait 2");
        Assert.True(GUIManager.isGUIRubBinActive);
        RubbishBin bin = NetSyncManagerLocker.myRubbin;
        Do("axis RubbinChooseHorizontal0 1", "wait 2", "axis RubbinChooseHorizontal0 0", "wait 2", "press Cancel", "wait 5");
        bool[] hidden = bin.hideMap.ToArray();
        var items = bin.ItemsPosition.Select(i => i?.id).ToArray();
        Do("key Escape", "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.True(fire.InFire);
        Assert.Equal(1, fire.countItems);
        Assert.True(bin.isGenerated);
        Assert.Equal(hidden, bin.hideMap);
        Assert.Equal(items, bin.ItemsPosition.Select(i => i?.id).ToArray());
    }
}
