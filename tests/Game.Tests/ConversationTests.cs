using System.Linq;
using UnityEngine;
using Xunit;

// Talking to the street NPCs that walk the line of places north of the spawn, through the host's own
// scene and input lines: the window, the trees' reactions and rewards, the server's own start and end,
// and the refusal bubble.
public class ConversationTests : SceneTest
{
    // Walks 20 m north, to the line of places where the street NPCs come and go.
    static void Walk()
    {
        EnterCity(60);
        Program.Do("axis Vertical 1");
        Program.Do("wait 402");
        Program.Do("axis Vertical 0");
    }

    // Presses Interact until a street NPC's conversation opens.
    static ITalkable Interact()
    {
        for (int i = 0; i < 600 && !GUIManager.isGUIConversationActive; i++) { Program.Do("press Interact"); Program.Do("wait 2"); }
        Assert.True(GUIManager.isGUIConversationActive);
        return GUIManager.GUIConversation.npc;
    }

    static ITalkable Talk()
    {
        Walk();
        return Interact();
    }

    // A window left open is closed as Cancel closes it, so that the next scene starts with none focused.
    public override void Dispose()
    {
        if (GUIManager.Instance != null && GUIManager.isGUIConversationActive) { Program.Do("press Cancel"); Program.Do("wait 3"); }
        base.Dispose();
    }

    // Clicks the option row that shows the text.
    static void Choose(string text)
    {
        var row = Object.FindObjectsOfType<GUIConversationScrollListOptionsElement>().Single(r => r.gameObject.activeInHierarchy && r.txtOptionText.text == text);
        Program.Do("click " + row.name);
        Program.Do("wait 5");
    }

    static string Reaction() { return GUIManager.GUIConversation.reactionManager.txtMessage.text; }

    static string[] Options()
    {
        return GUIManager.GUIConversation.reactionManager.optionManager.elements.Select(e => ((GUIConversationScrollListOptionsElement)e).txtOptionText.text).ToArray();
    }

    [Fact]
    public void InteractWithAStreetNpcOpensItsTreeWithItsNameAndOptions()
    {
        ITalkable npc = Talk();

        Assert.Equal(NPCAttributes.CharType.NPC, npc.GetCharType());
        Assert.Equal(StringsManager.Get("NPCName1_" + npc.Archetype()), GUIManager.GUIConversation.NPCNameTxt.text);
        Assert.Equal(npc.GetActiveConversation().myConversationTree.firstNode.text, Reaction());
        Assert.Equal(new[] { "Any advice for someone living rough?", "Bye.", "Could you spare some change?" }, Options().Take(3));
        Assert.Equal(StringsManager.Get("GUIConversation_Option_Odejit"), Options().Last());
        Assert.Equal("10#", GUIManager.GUIConversation.BTValueTxt.text);
    }

    // In Czech the window shows the tree's texts from _translated_/cs, the games' options and texts too.
    [Fact]
    public void InCzechTheWindowShowsTheCzechTexts()
    {
        Walk();
        Do("key Escape", "click Options", "wait 2", "click ChangeLanguage(1)", "click ButtonBack", "wait 2", "click Continue", "wait 2");
        Interact();
        Assert.Equal(new[] { "Nějaká rada pro někoho, kdo žije na ulici?", "Nashle.", "Nemáte pár drobných?", "[Sáhnout do kapsy]" }, Options().Take(4));
        Choose("Zkusit si ho získat.");
        Assert.Equal("Přemluv ho.", GUIManager.GUIConversation.minigameManager.txtMinigameText.text);
    }

    // The advice gives street knowledge and a global bool, which opens the next option;
    // that one teaches a recipe and gives an item and cash, each with its notification, and hides itself.
    [Fact]
    public void RewardsChangeTheCharacterAndOpenOrHideOptions()
    {
        Talk();
        int items = Character.GetCountOfItemFromInventory(208);
        Choose("Any advice for someone living rough?");
        Assert.Equal(new[] { "Thanks.", StringsManager.Get("GUIConversation_Option_Odejit") }, Options());
        Assert.Single(Character.StreetKnowledges);
        Assert.Equal("8#", GUIManager.GUIConversation.BTValueTxt.text);
        Choose("Thanks.");
        Assert.Equal("Thanks. Anything else?", Options()[0]);
        Assert.DoesNotContain("Any advice for someone living rough?", Options());
        Choose("Thanks. Anything else?");

        Assert.True(Character.HasRecipe(60));
        Assert.Equal(items + 1, Character.GetCountOfItemFromInventory(208));
        Assert.Equal(25, Character.Instance.cash);
        Assert.DoesNotContain("Thanks. Anything else?", Options());
        var notes = Object.FindObjectsOfType<GUINotification>().Where(n => n.gameObject.activeSelf).Select(n => n.txtMain.text).ToList();
        Assert.Contains(StringsManager.Get("GUINotification_Recipe_recieved"), notes);
        Assert.Contains(StringsManager.Get("GUINotification_Cash"), notes);
    }

    // The talk minigame's result shows its reaction over the root's options; Bye closes the window
    // and gives the HUD back.
    [Fact]
    public void AGameResultShowsItsReactionAndByeClosesTheWindow()
    {
        ITalkable npc = Talk();
        Choose("Try to win them over.");
        Program.Do("wait 10");
        Program.Do("press GUIConversationStopMinigame");
        Program.Do("wait 30");

        ConversationNodeOption game = npc.GetActiveConversation().myConversationTree.firstNode.options.Single(o => o.text == "Try to win them over.");
        Assert.Contains(Reaction(), game.reactions.Select(r => r.text));
        Assert.Contains("Bye.", Options());
        Choose("Bye.");
        Assert.False(GUIManager.isGUIConversationActive);
        Assert.True(GUIManager.Instance.hudQuickSlotManager.isActive);
    }

    // A result that the tree has no reaction for (cancelling gives neutral) still leaves a reaction and a way out.
    [Fact]
    public void AGameResultWithoutAReactionLeavesTheLeaveOption()
    {
        ITalkable npc = Talk();
        ConversationNodeOption game = npc.GetActiveConversation().myConversationTree.firstNode.options.Single(o => o.text == "Try to win them over.");
        game.reactions.RemoveAll(r => r.minigameResult == MiniGame.Result.neutral);
        try
        {
            Choose("Try to win them over.");
            Program.Do("press GUIConversationCancel");
            Program.Do("wait 30");
            Assert.Equal("You don't have enough topic, come later.", Reaction());
        }
        finally { ConversationManager.conversations.Clear(); } // the trees are kept across scenes: the next one reads the file again
        Choose("[Leave]");
        Assert.False(GUIManager.isGUIConversationActive);
    }

    // On the server's own player: starting puts the NPC in the conversation with the player as
    // its target, the exit ends it with no patience left, and the next Interact is refused with a bubble
    // over its head.
    [Fact]
    public void TheServerStartsAndEndsTheConversationAndThenRefusesWithABubble()
    {
        Walk();
        TMPro.TextMeshProUGUI bubble = null;
        for (int n = 0; n < 3 && bubble == null; n++) // the NPC may reach its place and go before it is asked again
        {
            ITalkable npc = Interact();
            Assert.True(npc.IsInConversation());
            Program.Do("click option" + (Options().Length - 1));
            Program.Do("wait 1");
            Assert.False(GUIManager.isGUIConversationActive);
            Assert.False(npc.IsInConversation());
            Assert.Equal(0, npc.GetPatiencePoints());
            for (int i = 0; i < 5 && bubble == null && !GUIManager.isGUIConversationActive; i++)
            {
                Program.Do("press Interact");
                bubble = Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().SingleOrDefault(t => t.name.StartsWith("response") && !string.IsNullOrEmpty(t.text));
            }
        }
        Assert.NotNull(bubble);
        Assert.False(GUIManager.isGUIConversationActive);
        Program.Do("wait 30");
        Assert.True(bubble.color.a > 0.5f);
    }
}
