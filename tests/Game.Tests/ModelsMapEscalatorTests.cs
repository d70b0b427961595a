using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The NPCs' models, the map and the escalator through the host's own scene.
public class ModelsMapEscalatorTests : SceneTest
{
    [Fact]
    public void NpcModelsFadeByDistanceCarryTheirUmbrellaAndTurnTheHeadToTheTalker()
    {
        EnterCity(60);
        // The street NPC near the places north of the spawn, 8 to 42 m away: faded in at LOD1 or LOD2, its umbrella shown.
        NPCModel walker = Object.FindObjectsOfType<BehaviorServer>().Where(npc => npc.GetModel().Value != null && npc.GetCharType() == NPCAttributes.CharType.NPC).First().GetModel().Value;
        SkinnedMeshRenderer body = walker.GetComponentInChildren<SkinnedMeshRenderer>();
        MeshRenderer umbrella = walker.GetComponentInChildren<MeshRenderer>();
        Assert.True(body.enabled && umbrella.enabled);
        Assert.Contains(body.quality, new[] { SkinQuality.Bone1, SkinQuality.Bone2 }); // LOD2 or LOD1
        // The player runs south, over 42 m (a squared distance of 1770) from every place: the models there fade out, umbrellas too.
        Do("axis Vertical -1", "axis Run 1", "wait 420", "axis Run 0", "axis Vertical 0");
        NPCModel[] street = Object.FindObjectsOfType<BehaviorServer>().Where(npc => npc.GetCharType() == NPCAttributes.CharType.NPC && npc.GetModel().Value != null).Select(npc => npc.GetModel().Value).ToArray();
        Assert.NotEmpty(street);
        Assert.All(street, model => Assert.DoesNotContain(model.GetComponentsInChildren<Renderer>(), renderer => renderer.enabled));

        // A sitting hobo talking to the player turns its head to them, and stops when the talk ends.
        BehaviorServer hobo = Object.FindObjectsOfType<BehaviorServer>().Single(npc => npc.Archetype() == NPCAttributes.Archetype.Hobo_Rejsek);
        SteamNetworkPlayer player = SteamP2PManager.activeManager.LocalPlayer;
        Assert.Equal(ConversationState.ready, AIManagerServer.instance.StartConversation(hobo, player));
        Do("wait 5");
        Assert.Same(player.mTransform, hobo.GetModel().Value.GetComponent<NPCHeadLook>().target.Value);
        AIManagerServer.instance.EndConversation(hobo, player);
        Do("wait 5");
        Assert.Null(hobo.GetModel().Value.GetComponent<NPCHeadLook>());
    }

    [Fact]
    public void TheMapOpensWithTheMapItemAndItsPointFollowsThePlayer()
    {
        EnterCity(60);
        Do("press Map");
        Assert.False(GUIManager.isGUIMapActive);
        Assert.Equal(StringsManager.Get("BigNotif_youMustHaveAMap"), Object.FindObjectOfType<BigNotificationManager>().tmp_Text.text);
        // With a map (item 338, found or bought elsewhere) in the inventory, Map opens it with the player's point in the middle.
        Character.AddItemToInventory(ItemDatabase.GetItem(338, 1));
        Do("press Map");
        Assert.True(GUIManager.isGUIMapActive);
        RectTransform point = GUIManager.GUIMap.playerPoints[0].rectRransform;
        Assert.Equal(Vector3.zero, point.localPosition);
        // Walking two seconds north moves the point about 3 up (a pixel a metre); Map closes it again.
        Do("axis Vertical 1", "wait 60", "axis Vertical 0", "wait 10");
        Assert.InRange(point.localPosition.y, 2.5f, 3.5f);
        Do("press Map");
        Assert.False(GUIManager.isGUIMapActive);
    }

    [Fact]
    public void TheEscalatorCarriesThePlayerUpToItsLanding()
    {
        EnterCity(60);
        // Six metres north, then left (west) until the escalator's steps take over.
        Do("axis Vertical 1", "wait 120", "axis Vertical 0", "wait 10", "axis Horizontal -1", "wait 170", "axis Horizontal 0", "wait 10");
        Transform player = SteamP2PManager.activeManager.LocalPlayer.transform;
        Assert.NotNull(player.GetComponent<PlayerEscalator>());
        Do("wait 40");
        Assert.InRange(player.position.x, -11.5f, -10.5f);
        Assert.Equal(1f, player.position.y, 2);
    }
}
