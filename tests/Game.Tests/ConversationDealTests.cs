using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Begging, stealing and handling with a street NPC on the line of places north of the spawn, and the
// bar minigame under them, through the host's own scene and input lines: each game stops where the
// test sees the pointer over a bar of the result it wants.
public class ConversationDealTests : SceneTest
{
    // Walks 20 m north and presses Interact until a street NPC's conversation opens (as ConversationTests does).
    static void Talk()
    {
        EnterCity(60);
        Program.Do("axis Vertical 1");
        Program.Do("wait 402");
        Program.Do("axis Vertical 0");
        for (int i = 0; i < 600 && !GUIManager.isGUIConversationActive; i++) { Program.Do("press Interact"); Program.Do("wait 2"); }
        Assert.True(GUIManager.isGUIConversationActive);
    }

    public override void Dispose()
    {
        if (GUIManager.Instance != null && GUIManager.isGUIConversationActive) { Program.Do("press Cancel"); Program.Do("wait 3"); }
        ConversationManager.conversations.Clear();
        base.Dispose();
    }

    static void Choose(string text)
    {
        var row = Object.FindObjectsOfType<GUIConversationScrollListOptionsElement>().Single(r => r.gameObject.activeInHierarchy && r.txtOptionText.text == text);
        Program.Do("click " + row.name);
        Program.Do("wait 5");
    }

    static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }

    static MiniGame Game { get { return GUIManager.GUIConversation.minigameManager; } }

    // The bar under the pointer, as PohybUkazatele.getPointerPosition computes it.
    static int Bar()
    {
        PohybUkazatele p = Game.pointer;
        return Mathf.Clamp((int)((p.transform.position.x - (float)Field(p, "leftX")) / (float)Field(p, "widthBar")), 0, 40);
    }

    static MiniGame.Result[] Bars() { return (MiniGame.Result[])Field(Game.field, "miniGameField"); }

    // Lets the pointer move until it is over a bar of the result, stops it there and waits for the listener.
    static void StopAt(MiniGame.Result result)
    {
        float start = Game.pointer.transform.position.x;
        bool moved = false;
        for (int i = 0; i < 300 && !(moved && Game.pointer.isInMove && Bars()[Bar()] == result); i++)
        {
            Program.Do("wait 1");
            moved |= Game.pointer.transform.position.x != start;
        }
        Assert.True(moved);
        Assert.Equal(result, Bars()[Bar()]);
        Program.Do("press GUIConversationStopMinigame");
        Assert.Equal(StringsManager.Get("GUIConversation_Minigame_result" + result), Game.resultText.text);
        Program.Do("wait 30");
    }

    static string Reaction() { return GUIManager.GUIConversation.reactionManager.txtMessage.text; }

    static string[] Notes() { return Object.FindObjectsOfType<GUINotification>().Where(n => n.gameObject.activeSelf).Select(n => n.txtMain.text + " " + n.txtValue.text).ToArray(); }

    // A good begging gives the tree's cash (its notification) and the listener's experience.
    [Fact]
    public void BeggingStoppedOnAGoodBarGivesCashAndExperience()
    {
        Talk();
        int exp = Character.GetSkill(Skill.Type.Begging).actualExp;
        Choose("Could you spare some change?");
        StopAt(MiniGame.Result.good);

        Assert.Equal("Here, a little something.", Reaction());
        Assert.Equal(23, Character.Instance.cash);
        Assert.Contains(Notes(), n => n.StartsWith(StringsManager.Get("GUINotification_Cash")));
        Assert.Equal(exp + GameConfiguration.goldenConfig.skill.reward_Begging.expForGood, Character.GetSkill(Skill.Type.Begging).actualExp);
    }

    // A caught theft takes nothing and costs reputation, with its notification (the tree's anger counts with hobos only).
    [Fact]
    public void StealingStoppedOnABadBarCostsReputation()
    {
        Talk();
        int items = Character.Inventory.Count;
        Choose("[Reach for the pocket]");
        Assert.NotEmpty(GUIManager.GUIConversation.opportunityManager.possibleItems);
        Program.Do("press GUISheetSlotPressA");
        Program.Do("wait 2");
        StopAt(MiniGame.Result.bad);

        Assert.Equal("Hey! Thief!", Reaction());
        Assert.Equal(items, Character.Inventory.Count);
        Assert.Contains(Notes(), n => n.StartsWith(StringsManager.Get("GUINotification_Reputation")));
    }

    // A good deal sells the chosen item for its price (the option's profit 10 over 10) and pays it with a notification.
    [Fact]
    public void HandlingStoppedOnAGoodBarSellsTheItem()
    {
        Talk();
        Choose("Want to buy something from me?");
        BaseItem item = GUIManager.GUIConversation.opportunityManager.possibleItems[0];
        int count = Character.GetCountOfItemFromInventory(item.id);
        Program.Do("press GUISheetSlotPressA");
        Program.Do("wait 2");
        StopAt(MiniGame.Result.good);

        Assert.Equal("All right, I'll take it.", Reaction());
        Assert.Equal(count - 1, Character.GetCountOfItemFromInventory(item.id));
        Assert.Equal(20 + item.price, Character.Instance.cash);
        Assert.Contains(Notes(), n => n.StartsWith(StringsManager.Get("GUINotification_Item_spent")));
    }

    // The bar minigame (the trading game's too): the result is the bar the pointer stops on: a bad bar ends the talk
    // game badly, a good one the haggling well (its cash and trading experience); the field has all four
    // kinds (neutral ones too, as the conversations ask).
    [Fact]
    public void TheBarUnderTheStoppedPointerIsTheResult()
    {
        Talk();
        Choose("Try to win them over.");
        Assert.Equal(41, Bars().Length);
        Assert.Subset(Bars().ToHashSet(), new[] { MiniGame.Result.bad, MiniGame.Result.neutral, MiniGame.Result.good, MiniGame.Result.excellent }.ToHashSet());
        StopAt(MiniGame.Result.bad);
        Assert.Equal("That's enough.", Reaction());

        int exp = Character.GetSkill(Skill.Type.Trading).actualExp;
        Choose("Let's talk about a better price.");
        StopAt(MiniGame.Result.good);
        Assert.Equal("Fine, have a couple back.", Reaction());
        Assert.Equal(22, Character.Instance.cash);
        Assert.Equal(exp + GameConfiguration.goldenConfig.skill.reward_Trading.expForGood, Character.GetSkill(Skill.Type.Trading).actualExp);
    }
}
