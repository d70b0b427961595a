using System.IO;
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

    // Back 5.5 m, then right by the given frames (x 3.5 for the bin at 70, 1.5 m for each 30 more).
    static void WalkTo(int right)
    {
        Do("axis Vertical -1", "wait 110", "axis Vertical 0", "axis Horizontal 1", "wait " + right, "axis Horizontal 0", "wait 10");
    }

    static void Step(string axis, int direction)
    {
        Do("axis " + axis + " " + direction, "wait 2", "axis " + axis + " 0", "wait 2");
    }

    // Walking the bin's grid uncovers its slots (experience), a shrapnel soils the clothes or hurts with its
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
                Assert.Equal(StringsManager.Get("GUINotification_Item_recieved"), GUIManager.Instance.notifManager.GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.name == "txtMain").text);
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

    // The closet shows its 8 items; take all moves the key 220 (not stealable) into the inventory and leaves the
    // stealable goods; stealing one is a minigame (a bad result closes the closet, which opens again), a good one takes it.
    [Fact]
    public void TakeAllLeavesTheStealableGoodsAndAGoodStealTakesOne()
    {
        NetSyncManagerLocker.rnd = new System.Random(1); // the closet's content: keys and stealable goods
        WalkTo(100);
        Do("press Interact", "wait 2");
        Assert.True(GUIManager.isGUICofferActive);
        Coffer coffer = NetSyncManagerLocker.myCoffer;
        Assert.Equal(8, GUIManager.GUICloset.allSlots.Count(s => s.gameObject.activeSelf));
        Do("press GUISheetSlotPressX", "wait 5");
        Assert.True(Character.HasItem(220) > 0);
        Assert.All(coffer.ItemsPosition.Where(i => i != null), i => Assert.True(i.isStealable));
        int index = System.Array.FindIndex(coffer.ItemsPosition, i => i != null);
        uint id = coffer.ItemsPosition[index].id;
        int had = Character.HasItem(id);
        for (int wait = 1; wait < 40 && coffer.ItemsPosition[index] != null; wait++)
        {
            if (!GUIManager.isGUICofferActive) Do("press Interact", "wait 2");
            Do("mouse closetSlot" + index, "press GUISheetSlotPressA", "wait 5");
            Assert.Equal(GUIClosetManager.ClosetPhase.Stealing, GUIManager.GUICloset.actualPhase);
            Do("wait " + wait, "press GUIConversationStopMinigame", "wait 30");
        }
        Assert.Null(coffer.ItemsPosition[index]);
        Assert.Equal(had + 1, Character.HasItem(id));
    }

    // The coffer 1 takes no lockpick and stays shut without its key; with the key 220 from the closet it opens.
    // The locked bin starts the lock: a wrong direction spends a pin and starts over, the right ones open the bin.
    [Fact]
    public void AKeyOpensItsCofferAndTheLockOpensWithThePinsLeft()
    {
        NetSyncManagerLocker.rnd = new System.Random(1); // the closet holds keys
        WalkTo(160);
        Do("press Interact", "wait 2");
        Assert.False(GUIManager.isGUICofferActive);
        Do("axis Horizontal -1", "wait 60", "axis Horizontal 0", "wait 10", "press Interact", "wait 2", "press GUISheetSlotPressX", "wait 5", "press Cancel", "wait 5");
        Assert.True(Character.HasItem(220) > 0);
        Do("axis Horizontal 1", "wait 60", "axis Horizontal 0", "wait 10", "press Interact", "wait 2");
        Assert.True(GUIManager.isGUICofferActive);
        Assert.Equal(1u, NetSyncManagerLocker.myCoffer.lockerID);
        Do("press Cancel", "wait 5", "axis Horizontal -1", "wait 30", "axis Horizontal 0", "wait 10", "press Interact", "wait 2");
        Assert.True(GUIManager.isGUILockActive);
        int[] combination = NetSyncManagerLock.Instance.myLock.combination;
        Assert.Equal(3, combination.Length);
        // A positive axis tries direction 0, a negative one direction 1.
        // At lockpicking level 1 a bad try keeps its pin one time in ten (a retry): tried again then.
        for (int i = 0; i < 5 && Character.GetCountPins() == 2; i++)
        {
            Step("RubbinChooseHorizontal0", combination[0] == 0 ? -1 : 1);
            Do("wait 40");
        }
        Assert.Equal(1, Character.GetCountPins());
        foreach (int direction in combination)
        {
            Step("RubbinChooseHorizontal0", direction == 0 ? 1 : -1);
            Do("wait 20");
        }
        Assert.False(GUIManager.isGUILockActive);
        Assert.True(GUIManager.isGUIRubBinActive);
        Assert.Equal(4u, NetSyncManagerLocker.myRubbin.lockerID);
        Assert.Equal(1, Character.GetCountPins());
    }

    // The spawn table, read as the scene starts (so built again here), gives the closet 3, which has no lock, a lock
    // type: it is skipped and the lockers after it keep their settings, the coffer 1 still stays shut without its key.
    [Fact]
    public void ALockTypeOnALocklessLockerLeavesTheLockersAfterItSet()
    {
        string config = Path.Combine(assets, "Resources", "Config", "spawntableConfig.txt");
        File.WriteAllText(config, File.ReadAllText(config).Replace("3:TABLE=CLOSET", "3:TABLE=CLOSET,LOCKTYPE=M"));
        Steamworks.SteamGameManager.Instance.Leave();
        DestroyScene();
        EnterCity(60);
        WalkTo(160);
        Do("press Interact", "wait 2");
        Assert.False(GUIManager.isGUICofferActive);
    }
}
