using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BehaviorDesigner.Runtime;
using Steamworks;
using UnityEngine;
using Xunit;

// The AI through the host's own scene: entering the city spawns the hobos and the street's NPCs,
// their trees tick, and a pedestrian walks its route.
public class AiTests : SceneTest
{
    readonly List<string> errors = new List<string>();

    public AiTests()
    {
        Application.logMessageReceived += Logged;
    }

    // The exceptions logged on the way into the city and in it.
    void Logged(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) errors.Add(condition);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= Logged;
        base.Dispose();
    }

    [Fact]
    public void EnteringTheCitySpawnsTheAiAndTheNpcsMove()
    {
        EnterCity(60);

        Assert.Empty(errors);
        Assert.Same(AIManagerServer.instance, AIManager.activeManager);
        Assert.True(UnityEngine.Object.FindObjectOfType<NetSyncManager>().enabled); // the listeners after the AI's ran too
        List<BehaviorServer> spawned = UnityEngine.Object.FindObjectsOfType<BehaviorServer>().Where(npc => npc.GetModel().Value != null).ToList();
        // The three hobos sit or drink where the server put them, and their trees see the players.
        List<BehaviorServer> hobos = spawned.Where(npc => npc.GetCharType() == NPCAttributes.CharType.Hobo).ToList();
        Assert.Equal(3, hobos.Count);
        Assert.All(hobos, hobo => Assert.True(hobo.Interactable));
        Assert.True(hobos.Single(hobo => hobo.Archetype() == NPCAttributes.Archetype.Hobo_Drax).GetAnimator().GetBool(AnimatorValue.IsDrinking.GetHashFromValue()));
        // A street NPC walks its route, its model following it.
        BehaviorServer walker = spawned.First(npc => npc.GetCharType() == NPCAttributes.CharType.NPC);
        Vector3 from = walker.transform.localPosition;
        Program.Do("wait 30");
        Assert.True(Vector3.Distance(from, walker.transform.localPosition) > 0.5f);
        Assert.True(Vector3.Distance(walker.transform.localPosition, walker.GetModel().Value.transform.localPosition) < 0.1f);
    }
}
