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
public class AiTests : IDisposable
{
    readonly string assets = Path.Combine(Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N"));
    readonly string worldsPath = SaveLoadManager.worldsPath, charactersPath = SaveLoadManager.charactersPath;
    readonly List<string> errors = new List<string>();

    public AiTests()
    {
        string resources = Path.Combine(Application.dataPath, "Resources");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(resources, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
        SaveLoadManager.worldsPath = assets + "/Save/Worlds/";
        SaveLoadManager.charactersPath = assets + "/Save/Characters/";
        Application.logMessageReceived += Logged;
    }

    // The exceptions that the AI's spawning or its trees' ticks throw.
    void Logged(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception && (condition.Contains("AIManager") || condition.Contains("BehaviorManager"))) errors.Add(condition);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Logged;
        if (SteamP2PManager.activeManager != null) SteamGameManager.Instance.Leave();
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList())
            UnityEngine.Object.DestroyImmediate(root.gameObject);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        SaveLoadManager.worldsPath = worldsPath;
        SaveLoadManager.charactersPath = charactersPath;
        Directory.Delete(assets, true);
    }

    [Fact]
    public void EnteringTheCitySpawnsTheAiAndTheNpcsMove()
    {
        Scene.Build();
        Program.Frames(1);
        Program.Do("click ButtonStartGame");
        Program.Do("click ButtonHost");
        Program.Do("wait 5");
        Program.Do("click Creategame");
        Program.Do("wait 60");

        Assert.Empty(errors);
        Assert.Same(AIManagerServer.instance, AIManager.activeManager);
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
