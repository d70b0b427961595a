/*
 * Exercises NPC behaviour code inside Unity frames. It checks that cached behaviour slots give the
 * same values in separate managers, that fixed indices reach the umbrella and rain variables in
 * the server and client trees, and how archetypes map to character types and patience storage. A
 * full server tree is also run through a conversation. Tests build their own GameObjects, swap
 * start tasks with Outcome nodes, and pump frames with Frames. Dispose destroys those objects and
 * restores BehaviorManager.instance and Character.Instance as they were when the fixture was
 * built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Steamworks;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class NpcBehaviourTests : IDisposable
{
    // Exposes the tree variables that AIManagerServer/AIManagerClient set by index.
    class ServerProbe : BehaviorServer
    {
        /// <summary>
        /// Reads the protected shared values so tests can see what SetVariableAtIndex changed.
        /// </summary>
        public bool Umbrella { get { return hasUmbrella.Value; } }
        public float Rain { get { return rainAwarness.Value; } }
    }

    class ClientProbe : BehaviorClient
    {
        public bool Umbrella { get { return hasUmbrella.Value; } }
        public float Rain { get { return rainAwarness.Value; } }
    }

    // Stands for a start task whose outcome the test provides.
    class Outcome : BehaviorDesigner.Runtime.Tasks.Action
    {
        /// <summary>
        /// Must be set before the tree starts, because OnStart calls it without a null check.
        /// </summary>
        public System.Action run;
        public override void OnStart() { run(); }
    }

    readonly List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Captured when the fixture is built, before any test replaces them.
    /// </summary>
    readonly BehaviorManager savedManager = BehaviorManager.instance;
    readonly Character savedCharacter = Character.Instance;

    public void Dispose()
    {
        foreach (GameObject go in objects)
            if (go) UnityEngine.Object.DestroyImmediate(go);
        BehaviorManager.instance = savedManager;
        Character.Instance = savedCharacter;
    }

    T Add<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        objects.Add(go);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Walks the tree depth first and puts the same `with` instance at every child of type T. Leaf
    /// nodes end the walk, and replaced nodes are not searched further.
    /// </summary>
    static void Replace<T>(Task node, Task with) where T : Task
    {
        var parent = node as ParentTask;
        if (parent == null) return;
        for (int i = 0; i < parent.Children.Count; i++)
        {
            if (parent.Children[i] is T) parent.Children[i] = with;
            else Replace<T>(parent.Children[i], with);
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.RunFrame();
    }

    [Fact]
    public void CachedBehavior_SameSlotGivesSameValuesInEveryFreshCache()
    {
        var host = Add<ExternalBehaviorManager>("host manager");
        var client = Add<ExternalBehaviorManager>("client manager");

        // A client that joins late asks for a high slot first.
        CachedBehavior.Behavior late = client.GetCachedBehavior(11);
        var umbrellas = new HashSet<bool>();
        var awareness = new HashSet<float>();
        for (int i = 0; i < 12; i++)
        {
            CachedBehavior.Behavior onHost = host.GetCachedBehavior(i);
            CachedBehavior.Behavior onClient = client.GetCachedBehavior(i);
            Assert.Equal(onHost.hasUmbrella.Value, onClient.hasUmbrella.Value);
            Assert.Equal(onHost.rainAwarness.Value, onClient.rainAwarness.Value);
            // Rain awareness stays between 0 and 1 for every slot.
            Assert.InRange(onHost.rainAwarness.Value, 0f, 1f);
            umbrellas.Add(onHost.hasUmbrella.Value);
            awareness.Add(onHost.rainAwarness.Value);
        }
        // A second request for a slot returns the cached instance.
        Assert.Same(late, client.GetCachedBehavior(11));
        // The values follow the slot, not one constant for all.
        Assert.Equal(2, umbrellas.Count);
        Assert.True(awareness.Count > 6);
    }

    [Fact]
    public void SetVariableAtIndex_CallerIndicesReachUmbrellaAndRainAwareness()
    {
        var umbrella = new SharedBool { Value = true };
        var rain = new SharedFloat { Value = 0.73f };

        ServerProbe server = Add<ServerProbe>("server npc");
        // The server tree uses indices 14 and 15, while the client tree uses 9 and 10 for the same
        // variables.
        server.SetVariableAtIndex(14, umbrella);
        server.SetVariableAtIndex(15, rain);
        Assert.True(server.Umbrella);
        Assert.Equal(0.73f, server.Rain);

        ClientProbe client = Add<ClientProbe>("client npc");
        client.SetVariableAtIndex(9, umbrella);
        client.SetVariableAtIndex(10, rain);
        Assert.True(client.Umbrella);
        Assert.Equal(0.73f, client.Rain);
    }

    [Fact]
    public void CharType_HoboOnlyForHoboArchetypes_HoboPatienceLivesInHoboData()
    {
        BehaviorServer npc = Add<BehaviorServer>("npc");
        foreach (var hobo in new[] { NPCAttributes.Archetype.Hobo_Furgrim, NPCAttributes.Archetype.Hobo_Drax, NPCAttributes.Archetype.Hobo_Festr })
        {
            npc.SetArchetype(hobo);
            Assert.Equal(NPCAttributes.CharType.Hobo, npc.GetCharType());
        }
        // Homeless and a name containing Hobo are not enough; only the listed archetypes count as
        // hobos.
        foreach (var other in new[] { NPCAttributes.Archetype.Worker, NPCAttributes.Archetype.Homeless, NPCAttributes.Archetype.NPC_M_HoboZmrd, NPCAttributes.Archetype.Specific_Anatoly })
        {
            npc.SetArchetype(other);
            Assert.Equal(NPCAttributes.CharType.NPC, npc.GetCharType());
        }

        // Only the character's hobo data are used; the whole character is not built.
        Character.Instance = (Character)RuntimeHelpers.GetUninitializedObject(typeof(Character));
        // The uninitialized character has default fields, so its hobo dictionary must be set here.
        Character.Instance.dictionaryOfHobos = new Dictionary<NPCAttributes.Archetype, HoboNPCData>();
        HoboNPCData drax = Hobo(NPCAttributes.Archetype.Hobo_Drax, 4);
        HoboNPCData rejsek = Hobo(NPCAttributes.Archetype.Hobo_Rejsek, 9);

        npc.SetArchetype(NPCAttributes.Archetype.Hobo_Rejsek);
        Assert.Equal(9, npc.GetPatiencePoints());
        npc.SetPatiencePoints(2);
        // For a hobo, patience is written through to its entry in the character's hobo data.
        Assert.Equal(2, rejsek.patiencePoints);

        npc.SetArchetype(NPCAttributes.Archetype.Worker);
        npc.SetPatiencePoints(6);
        Assert.Equal(6, npc.GetPatiencePoints());
        Assert.Equal(2, rejsek.patiencePoints);
        // A non-hobo keeps its own patience and leaves every hobo entry unchanged.
        Assert.Equal(4, drax.patiencePoints);

        npc.SetArchetype(NPCAttributes.Archetype.Hobo_Rejsek);
        // Switching back reads the stored 2, not the starting 9.
        Assert.Equal(2, npc.GetPatiencePoints());
    }

    static HoboNPCData Hobo(NPCAttributes.Archetype archetype, int patience)
    {
        // Its constructor asks the whole character for the default patience.
        var data = (HoboNPCData)RuntimeHelpers.GetUninitializedObject(typeof(HoboNPCData));
        data.archetype = archetype;
        data.patiencePoints = patience;
        // Overwrites any earlier entry for the same archetype.
        Character.Instance.dictionaryOfHobos[archetype] = data;
        return data;
    }

    [Fact]
    public void Conversation_InterruptsTheRoute_ClearingTheTargetEndsItAndTheRouteStartsAgain()
    {
        ExternalBehaviorManager manager = Add<ExternalBehaviorManager>("behavior manager");
        // OnAwake is called directly before any tree is enabled.
        manager.OnAwake();
        PlaceOfInterest place = Add<PlaceOfInterest>("bus stop");
        place.transform.position = new Vector3(40f, 0f, 0f);

        NavMeshAgent agent = Add<NavMeshAgent>("npc");
        BehaviorServer npc = agent.gameObject.AddComponent<BehaviorServer>();
        SkinnedMeshRenderer skin = Add<SkinnedMeshRenderer>("model");
        NPCModel model = skin.gameObject.AddComponent<NPCModel>();

        // The stand-in's Resources load no model prefab and the POI world is not built here: the
        // two start tasks are replaced by what they leave behind, the rest of the tree is the game's.
        Replace<LoadModel>(npc.rootTask, new Outcome { run = () => { model.Init(npc.transform); npc.GetModel().Value = model; } });
        Replace<Initialize>(npc.rootTask, new Outcome { run = () => npc.Targets.AddLast(place) });
        // The archetype is set before the tree starts.
        npc.SetArchetype(NPCAttributes.Archetype.Worker);
        npc.EnableBehavior();
        // Three frames let the start tasks run and the route begin.
        Frames(3);
        Assert.True(agent.enabled && !agent.isStopped);
        // The route heads to the only target, the place at (40, 0, 0).
        Assert.Equal(place.transform.position, agent.destination);

        Animator player = Add<Animator>("player");
        player.transform.position = new Vector3(5f, 0f, 0f);
        // The player counts as standing and carries a network player component.
        player.SetBool(AnimatorHashDatabase.Standing, true);
        player.gameObject.AddComponent<SteamNetworkPlayer>();
        npc.SetInConversation(true);
        npc.SetTarget(player.transform);
        Frames(2);
        // Stopped in front of the player, facing them, standing as an obstacle.
        Assert.False(agent.enabled);
        // The NPC stops 1.5 units from the player along z. A yaw of 180° points it along -z,
        // toward the player at (5, 0, 0).
        Assert.Equal(new Vector3(5f, 0f, 1.5f), npc.transform.localPosition);
        Assert.Equal(180f, npc.transform.localEulerAngles.y, 3);
        Assert.NotNull(npc.GetComponent<NavMeshObstacle>());
        Assert.True(npc.IsInConversation());

        npc.SetTarget(null);
        Frames(2);
        Assert.False(npc.IsInConversation());
        // Ending the conversation removes the obstacle and re-enables the agent toward the same
        // place.
        Assert.Null(npc.GetComponent<NavMeshObstacle>());
        Assert.True(agent.enabled && !agent.isStopped);
        Assert.Equal(place.transform.position, agent.destination);
    }
}
