using System.Linq;
using Xunit;

// The lockers in a row south-east of the spawn (host/Scene.cs Lockers): the bin, the closet, the locked bin and the
// coffer that opens with a key. The player walks back and then right to stand before one, facing it.
public class LockerTests : SceneTest
{
    public LockerTests()
    {
        EnterCity(60);
    }

    static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Do(line);
    }

    // Back 5.5 m, then right by the given frames (x 3.5 for the bin at 70, 1.5 m for each 30 more).
    static void WalkTo(int right)
    {
        Do("axis Vertical -1", "wait 110", "axis Vertical 0", "axis Horizontal 1", "wait " + right, "axis Horizontal 0", "wait 10");
    }

    static void Step(string axis, int direction)
    {
        Do("axis " + axis + " " + direction, "wait 2", "axis " + axis + " 0", "wait 2");
    }

    // W1: walking the bin's grid uncovers its slots (experience), a shrapnel soils the clothes or hurts with its
    // notification, a picked item goes into the inventory with a notification, and after its 10 s the bin is full again.
    [Fact]
    public void ABinGivesItsItemsHurtsWithShrapnelAndFillsAgain()
    {
        WalkTo(70);
        Do("press Interact", "wait 2");
        Assert.True(GUIManager.isGUIRubBinActive);
        RubbishBin bin = NetSyncManagerLocker.myRubbin;
        float smell = Character.Instance.smell.baseValue, health = Character.Instance.health.baseValue;
        int items = Character.Inventory.Sum(i => i.actualStockCount), picked = -1;
        bool shrapnel = false;
        // From the middle to the top left corner, then row by row.
        var path = new[] { ("RubbinChooseHorizontal0", -1), ("RubbinChooseHorizontal0", -1), ("RubbinChooseVertical0", -1), ("RubbinChooseVertical0", -1) }.ToList();
        for (int row = 0; row < 4; row++)
        {
            path.AddRange(Enumerable.Repeat(("RubbinChooseHorizontal0", row % 2 == 0 ? 1 : -1), 4));
            path.Add(("RubbinChooseVertical0", 1));
        }
        foreach ((string axis, int direction) in path)
        {
            uint at = Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex;
            for (int tries = 0; tries < 2 && at == Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex; tries++) Step(axis, direction);
            shrapnel |= GUIManager.GUIRubBin.shrapnelNotification.Any(n => n.gameObject.activeSelf);
            GUIRubbinSlot slot = GUIManager.GUIRubBin.slots[(int)Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex];
            if (picked < 0 && slot.item != null && !slot.isGarbage)
            {
                picked = slot.slotID;
                Do("press RubbinPickItem", "wait 10");
                Assert.Null(bin.ItemsPosition[picked]);
                Assert.Equal("GUINotification_Item_recieved", GUIManager.Instance.notifManager.GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.name == "txtMain").text);
            }
        }
        Assert.True(picked >= 0);
        Assert.Equal(items + 1, Character.Inventory.Sum(i => i.actualStockCount));
        Assert.True(shrapnel);
        Assert.True(Character.Instance.smell.baseValue > smell || Character.Instance.health.baseValue < health);
        Assert.True(GUIManager.recievedExperiences[Skill.Type.Bufeting] > 0);
        Do("press Cancel", "wait 330", "press Interact", "wait 2");
        Assert.True(GUIManager.isGUIRubBinActive);
        Assert.NotNull(bin.ItemsPosition[picked]);
    }
}
