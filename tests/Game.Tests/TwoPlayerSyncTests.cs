using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// What two players share in the city: this process plays the server (Host) or the client (Join) through
// the host's own scene; the other player is a host process of its own (TwoPlayerTest).
public class TwoPlayerSyncTests : TwoPlayerTest
{
    // This test process's lobby is found by its name among any others here.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void OwnName()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STEAM_USER_NAME")))
            Environment.SetEnvironmentVariable("STEAM_USER_NAME", "Player" + Environment.ProcessId);
    }

    // This process hosts a new world; the other process joins its lobby and enters the city.
    SteamNetworkPlayer Host()
    {
        EnterCity(60);
        server = new Other(name, assets + "-client");
        string[] rows = server.Do("click ButtonStartGame", "click ButtonJoin", "wait 5", "screen").Split('\n').Where(l => l.Contains("tmp_PlayerNameLobby:")).ToArray();
        server.Do("click LobbyRow(Clone)#" + Array.FindIndex(rows, r => r.Contains(SteamFriends.GetPersonaName() + " (")), "click JoinGame");
        Together(() => SteamP2PManager.activeManager.NonLocalPlayers.Count == 1);
        server.Do("wait 60");
        return SteamP2PManager.activeManager.NonLocalPlayers[0];
    }

    // The client stands before the locked bin (back 5.5 m, right to x 6.5): the server counts it at the bin.
    [Fact]
    public void AClientAtALockerIsInItsAreaOnTheServer()
    {
        SteamNetworkPlayer client = Host();
        BaseLocker bin = NetSyncManagerLocker.Instance.allLockers[4]; // LockedBin
        server.Send("axis Vertical -1", "wait 110", "axis Vertical 0", "axis Horizontal 1", "wait 130", "axis Horizontal 0", "wait 10");
        Together(() => bin.inAreaPlayers.Contains(client));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    // From the client: at the locked bin the server's Areas answer (the bin's lock state) reads as a locker entry,
    // not as a fireplace one (which threw).
    [Fact]
    public void AClientAtALockerReadsTheServersAnswer()
    {
        Join();
        Do("axis Vertical -1", "wait 110", "axis Vertical 0", "axis Horizontal 1", "wait 130", "axis Horizontal 0", "wait 10");
        int end = Time.frameCount + 150; // the area's batch goes every 0.75 s; then the server answers
        Together(() => Time.frameCount >= end || errors.Count > 0);
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    // The client's NPCs: the street NPCs its snapshots placed (not parked at the pool's far point).
    static BehaviorClient[] ClientNpcs() => UnityEngine.Object.FindObjectsOfType<BehaviorClient>().Where(b => b.transform.position.y > -50f).ToArray();

    // The server's street NPCs reach the client and walk there as the server's snapshots move them.
    [Fact]
    public void TheServersNpcsReachTheClientAndMove()
    {
        Join();
        Together(() => ClientNpcs().Length > 0);
        var at = ClientNpcs().ToDictionary(b => b, b => b.transform.position);
        Together(() => at.Any(n => Vector3.Distance(n.Key.transform.position, n.Value) > 0.5f));
        Assert.DoesNotContain(logs, l => l.Contains("desynchronization"));
    }

    // The client walks to the line of places and talks to a street NPC: the server starts the
    // conversation and the client's window opens; Cancel closes it (and tells the server the end).
    [Fact]
    public void AClientTalksToAStreetNpcThroughTheServer()
    {
        Join();
        Program.Do("axis Vertical 1");
        Together(() => SteamP2PManager.activeManager.LocalPlayer.mTransform.position.z > 20f, 120);
        Program.Do("axis Vertical 0");
        Together(() => { Program.Do("press Interact"); return GUIManager.isGUIConversationActive; }, 120); // until a street NPC passes in reach
        Assert.IsType<BehaviorClient>(GUIManager.GUIConversation.npc);
        Program.Do("press Cancel");
        Program.Do("wait 3");
        Assert.False(GUIManager.isGUIConversationActive);
        Assert.DoesNotContain(errors, e => e.Contains("LookAtTarget"));
    }

    // The client talks to a street NPC, which stays by it, and its frames stand still while the server runs on 1200
    // frames, more than the 255 snapshots that a delta's base may lie back; then nothing threw, and with the talk ended
    // its NPCs follow the server's snapshots again.
    [Fact]
    public void AClientsNpcsFollowAgainAfterItsFramesStoodStill()
    {
        Join();
        Program.Do("axis Vertical 1");
        Together(() => SteamP2PManager.activeManager.LocalPlayer.mTransform.position.z > 20f, 120);
        Program.Do("axis Vertical 0");
        Together(() => { Program.Do("press Interact"); return GUIManager.isGUIConversationActive; }, 120);
        server.Do("wait 1200");
        Program.Do("press Cancel");
        var at = ClientNpcs().ToDictionary(b => b, b => b.transform.position);
        Together(() => errors.Count > 0 || at.Any(n => Vector3.Distance(n.Key.transform.position, n.Value) > 0.5f));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
