/*
 * Runs the host's NPC simulation: it keeps pools of server-side NPC and hobo objects, spawns NPCs
 * into active POI clusters up to a cap set by time of day and weather, and gives every spawned
 * object a network index in syncNPC. On each sync tick NextTickSync spawns and then copies NPC and
 * player positions into the synchronizer input. NextTick advances the synchronizer and queues
 * removal of the syncNPC positions listed in unreachableAI. Conversation requests from clients
 * arrive in OnServerConversationMsg, which finds the NPC by network index and replies.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
using AI;

public class AIManagerServer : AIManager
{
    public static AIManagerServer instance;

    /// <summary>
    /// Built in OnAwake with one entry per ProportionsData element; Spawn draws each new NPC's
    /// archetype from it.
    /// </summary>
    ProportionValue<NPCAttributes.Archetype>[] proportions;

    public ArchetypesProportions[] ProportionsData;
   
    public int currentMaxDensity;// aktualne nastawienie maksymalnego zaludnienia

    NPCServerSynchronizer npcSynchronizer;

    LinkedList<BehaviorServer> ActiveNPC = new LinkedList<BehaviorServer>();
    LinkedList<BehaviorServer> InactiveNPC = new LinkedList<BehaviorServer>();
    LinkedList<BehaviorServer> ActiveHobo = new LinkedList<BehaviorServer>();
    LinkedList<BehaviorServer> InactiveHobo = new LinkedList<BehaviorServer>();

    /// <summary>
    /// Each entry links an active-list node to its network index and ID; lookups compare the stored
    /// index, not the position in the list.
    /// </summary>
    List<NPCNetworkIdentity> syncNPC = new List<NPCNetworkIdentity>();
    public struct NPCNetworkIdentity
    {
        public readonly LinkedListNode<BehaviorServer> node;
        public readonly int index;
        public readonly int id;

        public NPCNetworkIdentity(LinkedListNode<BehaviorServer> node, int index, int id)
        {
            this.node = node;
            this.index = index;
            this.id = id;
        }
    }
    public List<NPCNetworkIdentity> SyncNPC { get { return syncNPC; } }
    /// <summary>
    /// RegisterNPC reuses indices from freeSyncSlots before appending; unreachableAI holds syncNPC
    /// positions that NextTick removes.
    /// </summary>
    public List<int> freeSyncSlots = new List<int>();
    public List<int> unreachableAI = new List<int>();

    const float morningDensity = 1;
    const float forenoonDensity = 0.5f;
    const float afternoonDensity = 1;
    const float eveningDensity = 0.25f;
    const float nightDensity = 0f;

    const float NORMAL = 1f;
    const float BAD = 0.5f;
    const float EXTREME = 0.25f;

    /// <summary>
    /// Maps the raw hour of day to a density factor; the default rises linearly from 0 at hour 0 to
    /// 1 at hour 18, so hour 9 gives 0.5.
    /// </summary>
    public AnimationCurve densityCurve = AnimationCurve.Linear(0, 0, 18, 1);

    public float dayTimeDensity = 1f;
    public float weatherDensity = 1f;

    /// <summary>
    /// Must run before OnStart. It builds the archetype proportions, 3 hobos, MaxDensityPerPlayer *
    /// 4 = 120 NPCs (enough for a lobby limit of 4 at full density) and the synchronizer.
    /// </summary>
    public void OnAwake()
    {
        poiManager.OnAwake();
        Attributes.OnAwake();

        proportions = new ProportionValue<NPCAttributes.Archetype>[ProportionsData.Length];

        for (int i = 0; i < ProportionsData.Length; ++i)
        {
            proportions[i] = ProportionValue.Create(ProportionsData[i].proportion, ProportionsData[i].archetype);
        }


        InstantiateHobo(HoboCount);
        InstantiateNPC(MaxDensityPerPlayer * 4);

        npcSynchronizer = new NPCServerSynchronizer(MaxDensityPerPlayer * 4, 4);
    }
    public void OnStart()
    {
        instance = this;
        activeManager = this;

        poiManager.OnStart();

        // A limit reported as 0 is raised to 1; a limit of 4 gives maxDensity 30 * 4 = 120, the
        // whole NPC pool.
        int lobbyCount = Mathf.Max(SteamMatchmaking.GetLobbyMemberLimit(SteamGameManager.Instance.LobbyId), 1);
        maxDensity = MaxDensityPerPlayer * lobbyCount;

        npcSynchronizer.OnStart(maxDensity, lobbyCount);

        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVarValueUnsafe<AIManager>(ref managerVarName, this);


        // The three calls use up the HoboCount pool, since each one takes the pool's first entry.
        SpawnHobo(NPCAttributes.Archetype.Hobo_Rejsek, new Vector3(-592.73f, -62.9f, 22.22f), 85f);
        SpawnHobo(NPCAttributes.Archetype.Hobo_Monty, new Vector3(-677.6f, -65.6f, 156.3f), 139);
        SpawnHobo(NPCAttributes.Archetype.Hobo_Drax, new Vector3(-274.4f, -72.2f, 276.13f), 147);
    }
    public void OnEnd()
    {
        poiManager.OnEnd();
        StopAllCoroutines();

        freeSyncSlots.Clear();
        unreachableAI.Clear();
        syncNPC.Clear();

        CleanHobo();
        CleanNPC();
    }

    void InstantiateNPC(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            Transform npc = Instantiate(npcPrefab, awakePosition, Quaternion.identity);
            BehaviorServer behavior = npc.GetComponent<BehaviorServer>();

            // NOTE: wiem ze to jebane ale potrzebuje to zainicjalizowac, by uniknac blendowania z (0,0,0)
            behavior.EnableBehavior();
            behavior.DisableBehavior();

            InactiveNPC.AddLast(behavior);
        }
    }
    void InstantiateHobo(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            Transform npc = Instantiate(hoboPrefab, awakePosition, Quaternion.identity);
            BehaviorServer behavior = npc.GetComponent<BehaviorServer>();
            
            // NOTE: wiem ze to jebane ale potrzebuje to zainicjalizowac, by uniknac blendowania z (0,0,0)
            behavior.EnableBehavior();
            behavior.DisableBehavior();

            InactiveHobo.AddLast(behavior);
        }
    }
    /// <summary>
    /// Active hobos lose their model object, are disabled and are returned to InactiveHobo.
    /// ActiveHobo is cleared after the loop because a list cannot change inside its own foreach.
    /// The second pass parks every pooled hobo at nullPosition and visits the returned ones again.
    /// </summary>
    private void CleanHobo()
    {
        foreach (BehaviorServer behavior in ActiveHobo)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if (s.Value != null)
            {
                Destroy(s.Value.gameObject);
            }   
            behavior.DisableBehavior();
            behavior.transform.localPosition = nullPosition;
            InactiveHobo.AddLast(behavior);
        }
        ActiveHobo.Clear();

        foreach (BehaviorServer behavior in InactiveHobo)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if (s.Value != null)
            {
                Destroy(s.Value.gameObject);
            }
            behavior.transform.localPosition = nullPosition;
        }
    }
    private void CleanNPC()
    {
        foreach (BehaviorServer behavior in ActiveNPC)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if ( s.Value != null )
            {
                Destroy( s.Value.gameObject );
            }            
            behavior.DisableBehavior();
            behavior.transform.localPosition = nullPosition;
            InactiveNPC.AddLast(behavior);
        }
        ActiveNPC.Clear();

        foreach (BehaviorServer behavior in InactiveNPC)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if (s.Value != null)
            {
                Destroy(s.Value.gameObject);
            }
            behavior.transform.localPosition = nullPosition;
        }
    }
    /// <summary>
    /// Recomputes the cap, then adds at most one NPC to each active cluster that has space,
    /// stopping once the cap is reached or the pool is empty. With the default curve, maxDensity
    /// 120 at hour 9 and weatherDensity 1 give (int)(120 * 0.5 * 1) = 60, so with 60 NPCs already
    /// active the loop breaks at its first cluster.
    /// </summary>
    void Spawn()
    {
        float timeOfDay = GameTime.getRawHourOfDay();

        dayTimeDensity = densityCurve.Evaluate(timeOfDay);

        currentMaxDensity = (int)(maxDensity * dayTimeDensity * weatherDensity);

        foreach (POICluster cluster in poiManager.ClusterManager.ActiveClusters)
        {
            if (ActiveNPC.Count < currentMaxDensity && InactiveNPC.Count != 0)
            {
                if (!cluster.HasSpace(dayTimeDensity * weatherDensity))
                    continue;

                BehaviorServer npc = InactiveNPC.First.Value;
                npc.EnableBehavior();
                BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(npc);

                NPCAttributes.Archetype npcType = ProportionValue.ChooseByRandom(proportions);
                int id = Attributes.GetRandomID(npcType);

                // fillRate counts NPCs placed in the cluster; DeactivateNode decrements it through
                // LastCluster.
                ++cluster.fillRate;
                npc.Cluster = cluster;
                npc.LastCluster = cluster;
                npc.SetArchetype(npcType);
                npc.SetPatiencePoints(1);
                npc.SetId(id);
                npc.ResetActiveConversation();

                ActiveNPC.AddLast(npc);
                InactiveNPC.RemoveFirst();

                // Registration follows the AddLast because the syncNPC entry stores the new node;
                // the returned index selects the cached umbrella and rain values, which are
                // written here to variable indices 14 and 15.
                int nIndex = RegisterNPC(ActiveNPC.Last, id);
                CachedBehavior.Behavior behavior = (BehaviorDesigner.Runtime.BehaviorManager.instance as ExternalBehaviorManager).GetCachedBehavior(nIndex);
                npc.SetVariableAtIndex(14, behavior.hasUmbrella);
                npc.SetVariableAtIndex(15, behavior.rainAwarness);
            }
            else
                break;
        } 
    }
    /// <summary>
    /// Places the first pooled hobo at a fixed position and Y rotation in the permanent cluster and
    /// registers it for network sync like an NPC; InactiveHobo must not be empty.
    /// </summary>
    void SpawnHobo(NPCAttributes.Archetype archetype, Vector3 startPosition, float startRotation)
    {
        BehaviorServer hobo = InactiveHobo.First.Value;
        hobo.EnableBehavior();
        hobo.transform.localPosition = startPosition;
        hobo.transform.eulerAngles = new Vector3(0f, startRotation, 0f);
        BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(hobo);
    
        int id = Attributes.GetRandomID(archetype);
    
        hobo.Cluster = poiManager.ClusterManager.PermanentCluster;
        hobo.LastCluster = poiManager.ClusterManager.PermanentCluster;
        hobo.SetArchetype(archetype);
        hobo.ResetActiveConversation();
        hobo.SetId(id);
    
        ActiveHobo.AddLast(hobo);
        InactiveHobo.RemoveFirst();
    
    
        int nIndex = RegisterNPC(ActiveHobo.Last, id);
    }
    /// <summary>
    /// Uses the first free slot if there is one and inserts the entry at that position. Otherwise
    /// the index is the current count, so with three entries and no free slots the new entry is
    /// appended with index 3. The entry stores the same index that is returned.
    /// </summary>
    int RegisterNPC(LinkedListNode<BehaviorServer> node, int id)
    {
        if (freeSyncSlots.Count != 0)
        {
            int index = freeSyncSlots[0];

            NPCNetworkIdentity identity = new NPCNetworkIdentity(node, index, id);
            syncNPC.Insert(index, identity);
            freeSyncSlots.RemoveAt(0);
            return index;
        }
        else
        {
            int index = syncNPC.Count;

            NPCNetworkIdentity identity = new NPCNetworkIdentity(node, index, id);

            syncNPC.Add(identity);
            return index;
        }
    }
    /// <summary>
    /// Undoes a spawn: destroys the model object, disables and parks the behavior, decrements its
    /// last cluster's fillRate, and moves it from ActiveNPC to InactiveNPC.
    /// </summary>
    private void DeactivateNode(LinkedListNode<BehaviorServer> node)
    {
        BehaviorServer behavior = node.Value;

        BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
        if (s.Value != null)
        {
            Destroy(s.Value.gameObject);
        }
        behavior.DisableBehavior();
        behavior.transform.localPosition = nullPosition;
        behavior.LastCluster.fillRate--;

        InactiveNPC.AddLast(behavior);
        ActiveNPC.Remove(node);
    }

    /// <summary>
    /// Copies syncNPC into the synchronizer's NPC slots position for position, so syncNPC must not
    /// outgrow that array. When a slot exists right after the last entry, its position is set to
    /// null. Player slot 0 holds the local player, slots from 1 hold the non-local players in
    /// order, and every remaining slot gets a null identity.
    /// </summary>
    void UpdateSynchronizedInput()
    {
        for (int i = 0; i < syncNPC.Count; ++i)
        {
            npcSynchronizer.input.npcs[i].position = syncNPC[i].node.Value.transform.localPosition;
            npcSynchronizer.input.npcs[i].rotY = syncNPC[i].node.Value.transform.localEulerAngles.y;
            npcSynchronizer.input.npcs[i].index = syncNPC[i].index;
            npcSynchronizer.input.npcs[i].id = syncNPC[i].id;
        }

        if (syncNPC.Count < npcSynchronizer.input.npcs.Length)
        {
            npcSynchronizer.input.npcs[syncNPC.Count].position = null;
        }

        npcSynchronizer.input.players[0].identity = SteamP2PServer.instance.LocalPlayer;
        npcSynchronizer.input.players[0].position = SteamP2PServer.instance.LocalPlayer.transform.localPosition;

        for (int i = 0; i < SteamP2PServer.instance.NonLocalPlayers.Count; ++i)
        {
            npcSynchronizer.input.players[i + 1].identity = SteamP2PServer.instance.NonLocalPlayers[i];
            npcSynchronizer.input.players[i + 1].position = SteamP2PServer.instance.NonLocalPlayers[i].transform.localPosition;
        }

        for (int i = SteamP2PServer.instance.NonLocalPlayers.Count + 1; i < npcSynchronizer.input.players.Length; ++i)
        {
            npcSynchronizer.input.players[i].identity = null;
        }
    }
    /// <summary>
    /// Spawning first puts NPCs added this tick into the input copied right after.
    /// </summary>
    public void NextTickSync()
    {
        Spawn();

        UpdateSynchronizedInput();
    }
    /// <summary>
    /// Removal is queued on SyncOperationsQueue under its lock and walks unreachableAI from the
    /// end. With ascending positions such as [2, 5], removing 5 first leaves 2 unchanged. The list
    /// is cleared once the queued action has run.
    /// </summary>
    public void NextTick()
    {
        npcSynchronizer.OnNextTick();

        if (unreachableAI.Count > 0)
        {
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() => {
                    for (int i = unreachableAI.Count - 1; i >= 0; --i)
                    {
                        int index = unreachableAI[i];
                        DeactivateNode(syncNPC[index].node);
                        syncNPC.RemoveAt(index);
                    }

                    unreachableAI.Clear();
                });
            }
        }
    }

    /// <summary>
    /// Returns inConversation or notInteractable without changing anything. Otherwise it marks the
    /// behavior as talking, resets patience for NPC types only, targets the player and queues the
    /// player's navmesh obstacle update under the queue's lock.
    /// </summary>
    public ConversationState StartConversation(BehaviorServer behavior, SteamNetworkPlayer player)
    {
        if (behavior.IsInConversation())
            return ConversationState.inConversation;
        if (!behavior.Interactable)
            return ConversationState.notInteractable;

        behavior.SetInConversation(true);
        if (behavior.GetCharType() == NPCAttributes.CharType.NPC)
        {
            behavior.SetPatiencePoints(Character.GetDefaultPatiencePoints(behavior.Archetype()));
        }
        behavior.SetTarget(player.mTransform);

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                player.UpdateNavmeshObstacle(true);
            });
        }

        return ConversationState.ready;
    }
    /// <summary>
    /// Patience is set only when a value is passed; the obstacle update is queued as in
    /// StartConversation.
    /// </summary>
    public void EndConversation(ITalkable npc, SteamNetworkPlayer player, int? patiencePoints = null)
    {
        npc.SetInConversation(false);
        npc.SetTarget(null);

        if (patiencePoints != null)
        {
            npc.SetPatiencePoints(patiencePoints.Value);
        }

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                player.UpdateNavmeshObstacle(false);
            });
        }
    }
    /// <summary>
    /// Reads a start flag and a network index, plus a patience value for an end message, in the
    /// order the client writes them. The NPC is found by scanning syncNPC for a matching stored
    /// index; when none matches, nothing happens and no reply is sent.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnServerConversationMsg(SteamNetworkMessage msg)
    {
        SteamNetworkReader reader = msg.reader;
        int isStart = reader.ReadByte();
        int netIndex = (int)reader.ReadPackedUInt32();

        if (isStart == 1)
        {
            for (int i = 0; i < instance.syncNPC.Count; ++i)
            {
                if (instance.syncNPC[i].index == netIndex)
                {
                    BehaviorServer behavior = instance.syncNPC[i].node.Value;
                    ConversationState state = instance.StartConversation(behavior, SteamP2PManager.activeManager.Peers[msg.sender]);

                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                    writer.StartMessage(MsgType.Conversation);

                    // Reply codes: 0 for ready followed by the last visited place, 1 for
                    // zeroPoints, 2 for notInteractable, 3 for inConversation.
                    switch (state)
                    {
                        case ConversationState.ready:
                            writer.Write((byte)0);
                            writer.WritePackedUInt32((uint)behavior.LastVisitedPlace());
                            break;
                        case ConversationState.inConversation:
                            writer.Write((byte)0x3);
                            break;
                        case ConversationState.notInteractable:
                            writer.Write((byte)0x2);
                            break;
                        case ConversationState.zeroPoints:
                            writer.Write((byte)0x1);
                            break;
                    }

                    SteamP2PManager.activeManager.SendWriter(msg.sender, writer, EP2PSend.k_EP2PSendReliable);
                    break;
                }
            }
        }
        else
        {
            int patiencePoints = (int)reader.ReadPackedUInt32();

            for (int i = 0; i < instance.syncNPC.Count; ++i)
            {
                if (instance.syncNPC[i].index == netIndex)
                {
                    BehaviorServer behavior = instance.syncNPC[i].node.Value;
                    // Only NPC types take the client's patience value; hobos end with their
                    // patience unchanged, though the value was still read from the message.
                    if (behavior.GetCharType() == NPCAttributes.CharType.NPC)
                    {
                        instance.EndConversation(instance.syncNPC[i].node.Value, SteamP2PManager.activeManager.Peers[msg.sender], patiencePoints);
                    }
                    else
                    {
                        instance.EndConversation(instance.syncNPC[i].node.Value, SteamP2PManager.activeManager.Peers[msg.sender]);
                    }
                    break;
                }
            }
        }
    }


    [Serializable]
    public class ArchetypesProportions
    {
        public NPCAttributes.Archetype archetype;
        public double proportion;
    }
}
