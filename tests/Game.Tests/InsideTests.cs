using System.Linq;
using Xunit;

// West of the spawn (host/Scene.cs Insides): the shop's inside 10 with its two insiders, the coffer 11 and the
// closed shop 12. The player walks left, then back to stand before one, facing it.
public class InsideTests : SceneTest
{
    public InsideTests()
    {
        EnterCity(60);
    }

    // Left by the given frames (x -13 at 260), then back 5.5 m: the objects at z -3.5 come into view only then,
    // near enough to be picked.
    static void WalkTo(int left)
    {
        Do("axis Horizontal -1", "wait " + left, "axis Horizontal 0", "axis Vertical -1", "wait 110", "axis Vertical 0", "wait 10");
    }

    // The open shop lists its two insiders; A talks to the first through the inside's view (its own tree,
    // Conversations/Inside/Inside_Prodavac1); the shopkeeper keeps a fixed shop seed, the newsagent a random one.
    [Fact]
    public void TheShopListsItsInsidersAndOneTalks()
    {
        WalkTo(260);
        Do("press Interact", "wait 10");
        Assert.True(GUIManager.isGUIInsideActive);
        Assert.Equal(2, GUIManager.GUIInside.insidersScroll.elements.Count);
        Do("press GUISheetSlotPressA", "wait 15");
        Assert.True(GUIManager.isGUIConversationActive);
        var insider = (InsiderNPC)GUIManager.GUIConversation.npc;
        Assert.Equal("10_0", insider.insiderCode);
        Assert.Equal("P_R0", insider.myActiveConversation.currentReaction.nodeID);
        Assert.Equal(new[] { -2, -1 }, NetSyncManagerLocker.myInside.insiders.Select(i => i.myActiveConversation.lastShopSeed));
    }

    // Back first, then left: the shop comes into view from beyond the show distance and stays in view as the player walks up
    // to it; it still gets its canvas when near, so Interact opens it.
    [Fact]
    public void TheShopSeenFromAfarOpensWhenWalkedUpTo()
    {
        Do("axis Vertical -1", "wait 110", "axis Vertical 0", "axis Horizontal -1", "wait 260", "axis Horizontal 0", "wait 10", "press Interact", "wait 10");
        Assert.True(GUIManager.isGUIInsideActive);
        Assert.Equal(10u, NetSyncManagerLocker.myInside.lockerID);
    }

    // The shopkeeper's reaction puts his key into the coffer 11, which opens on the forced item: A takes it;
    // the key opens the closed shop 12, which lists nobody and offers stealing its goods (the closet view).
    [Fact]
    public void AReactionForcesAKeyThatOpensTheClosedShopToSteal()
    {
        NetSyncManagerLocker.rnd = new System.Random(1); // the closed shop's goods: keys and stealable ones
        WalkTo(260);
        Do("press Interact", "wait 10", "press GUISheetSlotPressA", "wait 15", "press GUIConversationChoseOption", "wait 30");
        Assert.Single(NetSyncManagerLocker.Instance.allLockers[11].forcedItems);
        Do("click option1", "wait 30", "click option2", "wait 30", "press Cancel", "wait 10");
        Do("axis Horizontal -1", "wait 60", "axis Horizontal 0", "wait 10", "press Interact", "wait 10");
        Assert.True(GUIManager.isGUIForcemActive);
        Do("press GUISheetSlotPressA", "wait 10");
        Assert.Equal(1, Character.HasItem(220));
        Assert.Empty(NetSyncManagerLocker.myLocker.forcedItems);
        Do("press Cancel", "wait 10", "axis Horizontal -1", "wait 60", "axis Horizontal 0", "wait 10", "press Interact", "wait 10");
        Assert.True(GUIManager.isGUIInsideActive);
        Assert.Equal(12u, NetSyncManagerLocker.myInside.lockerID);
        Assert.Empty(GUIManager.GUIInside.insidersScroll.elements);
        Do("press GUISheetSlotPressX", "wait 10", "press GUISheetSlotPressX", "wait 10");
        int index = System.Array.FindIndex(NetSyncManagerLocker.myInside.ItemsPosition, i => i != null);
        Assert.True(NetSyncManagerLocker.myInside.ItemsPosition[index].isStealable);
        Do("mouse closetSlot" + index, "press GUISheetSlotPressA", "wait 5");
        Assert.Equal(GUIClosetManager.ClosetPhase.Stealing, GUIManager.GUICloset.actualPhase);
    }
}
