/*
 * Keeps fixed pools of client-side NPC and hobo objects, created once in OnAwake, and moves them
 * between inactive and active lists as Spawn and Destroy are called for the server's NPCs. OnAwake
 * must run before OnStart, because OnStart uses the synchronizer that OnAwake creates; OnStart
 * also publishes this object through instance and activeManager. Conversations are a request and a
 * reply: StartConversation asks the server, OnClienConversationMsg applies the answer to the
 * listener registered beforehand, and EndConversation reports the outcome back.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class AIManagerClient : AIManager
{
    public static AIManagerClient instance;
    
    /// <summary>
    /// Spawn moves objects from an inactive list to the active list of the same kind, and Destroy
    /// and the clean-up methods move them back.
    /// </summary>
    LinkedList<BehaviorClient> ActiveNPC = new LinkedList<BehaviorClient>();
    LinkedList<BehaviorClient> InactiveNPC = new LinkedList<BehaviorClient>();
    LinkedList<BehaviorClient> ActiveHobo = new LinkedList<BehaviorClient>();
    LinkedList<BehaviorClient> InactiveHobo = new LinkedList<BehaviorClient>();


    NPCClientSynchronizer npcSynchronizer;
    /// <summary>
    /// Set by RegisterConversationListener; OnClienConversationMsg uses it without a null check, so
    /// it must be registered before a reply arrives.
    /// </summary>
    BehaviorClient conversationListener;

    public void OnAwake()
    {
        InstantiateHobo(HoboCount);
        InstantiateNPC(MaxDensityPerPlayer);

        npcSynchronizer = new NPCClientSynchronizer(MaxDensityPerPlayer, 4);
    }
    
    public void OnStart()
    {
        instance = this;
        activeManager = this;
        maxDensity = MaxDensityPerPlayer;
        // A lobby member limit reported as 0 is raised to 1.
        npcSynchronizer.OnStart(maxDensity, Mathf.Max(SteamMatchmaking.GetLobbyMemberLimit(SteamGameManager.Instance.LobbyId), 1));


        // Stores this manager in the Behavior Designer global variable named by managerVarName.
        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVarValueUnsafe<AIManager>(ref managerVarName, this);
    }

    public override void OnUpdate()
    {
        npcSynchronizer.OnUpdate();
    }
    public void OnEnd()
    {
        npcSynchronizer.OnEnd();

        CleanHobo();
        CleanNPC();
    }

    void InstantiateHobo(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            Transform npc = Instantiate(hoboPrefab);
            npc.localPosition = awakePosition;
            BehaviorClient behavior = npc.GetComponent<BehaviorClient>();
            
            // NOTE: wiem ze to jebane ale potrzebuje to zainicjalizowac, by uniknac blendowania z (0,0,0)
            behavior.EnableBehavior();
            behavior.DisableBehavior();

            InactiveHobo.AddLast(behavior);
        }

    }
    /// <summary>
    /// OnAwake passes MaxDensityPerPlayer, so the client pool holds 30 NPCs, a quarter of the
    /// server's pool.
    /// </summary>
    void InstantiateNPC(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            Transform npc = Instantiate(npcPrefab);
            npc.localPosition = awakePosition;
            BehaviorClient behavior = npc.GetComponent<BehaviorClient>();

            behavior.EnableBehavior();
            behavior.DisableBehavior();

            InactiveNPC.AddLast(behavior);
        }
    }
    /// <summary>
    /// Active hobos lose their model object, are disabled and are moved to InactiveHobo. ActiveHobo
    /// is cleared only after the loop, since changing a list inside its own foreach throws. The
    /// second pass parks every pooled hobo at nullPosition, including those just moved, and
    /// destroys any model still attached.
    /// </summary>
    private void CleanHobo()
    {
        foreach (BehaviorClient behavior in ActiveHobo)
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

        foreach (BehaviorClient behavior in InactiveHobo)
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
        foreach (BehaviorClient behavior in ActiveNPC)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if (s.Value != null)
            {
                Destroy(s.Value.gameObject);
            }
            behavior.DisableBehavior();
            behavior.transform.localPosition = nullPosition;
            InactiveNPC.AddLast(behavior);
        }
        ActiveNPC.Clear();

        foreach (BehaviorClient behavior in InactiveNPC)
        {
            BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
            if (s.Value != null)
            {
                Destroy(s.Value.gameObject);
            }
            behavior.transform.localPosition = nullPosition;
        }
    }
    
    public void ProcessSnapshot(ref SnapshotMsg msg, float time)
    {
        npcSynchronizer.ProcessSnapshot(ref msg, time);
    }
    public void ProcessReliableSnapshot(ref ReliableSnapshotMsg msg)
    {
        npcSynchronizer.ProcessReliableSnapshot(ref msg);
    }

    /// <summary>
    /// Takes the first object from the hobo pool when the archetype looked up for npcID is
    /// Hobo_Drax, Hobo_Rejsek or Hobo_Monty, and from the NPC pool otherwise, then places it at
    /// position facing rotY degrees about Y. The chosen pool must not be empty, because First is
    /// then null. Returns the object's new active-list node, which the caller later passes to
    /// Destroy(LinkedListNode) to remove it without a search.
    /// </summary>
    public LinkedListNode<BehaviorClient> Spawn(Vector3 position, float rotY, int npcID, int nIndex)
    {
        BehaviorClient npc;
        NPCAttributes.Archetype nType = Attributes.GetArchtypeFromID(npcID);
        LinkedList<BehaviorClient> inactiveList;
        LinkedList<BehaviorClient> activeList;

        switch(nType)
        {
            case NPCAttributes.Archetype.Hobo_Drax:
            case NPCAttributes.Archetype.Hobo_Rejsek:
            case NPCAttributes.Archetype.Hobo_Monty:
                npc = InactiveHobo.First.Value;
                npc.EnableBehavior();
                BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(npc);
                inactiveList = InactiveHobo;
                activeList = ActiveHobo;
                break;
            default:
                npc = InactiveNPC.First.Value;
                npc.EnableBehavior();
                BehaviorDesigner.Runtime.BehaviorManager.instance.RestartBehavior(npc);
                // The umbrella and rain values come from the cached behavior at nIndex; the client
                // writes them to variable indices 9 and 10, the server to 14 and 15.
                CachedBehavior.Behavior behavior = (BehaviorDesigner.Runtime.BehaviorManager.instance as ExternalBehaviorManager).GetCachedBehavior(nIndex);
                npc.SetVariableAtIndex(9, behavior.hasUmbrella);
                npc.SetVariableAtIndex(10, behavior.rainAwarness);
                npc.SetPatiencePoints(1);
                inactiveList = InactiveNPC;
                activeList = ActiveNPC;
                break;
        }

        npc.transform.localPosition = position;
        npc.transform.localEulerAngles = new Vector3(0, rotY, 0);

        npc.SetId(npcID);
        npc.SetArchetype(nType);
        npc.NetIndex = nIndex;
        npc.ResetActiveConversation();

        // Adding to the active list before removing the pool's first entry keeps activeList.Last
        // pointing at this object for the return value.
        activeList.AddLast(npc);
        inactiveList.RemoveFirst();

        return activeList.Last;
    }
    /// <summary>
    /// The first byte is cast straight to ConversationState, so the codes written in
    /// AIManagerServer.OnServerConversationMsg must equal that enum's values; only ready carries a
    /// further packed value, the last visited place.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.NotSafe)]
    public static void OnClienConversationMsg(SteamNetworkMessage msg)
    {
        SteamNetworkReader reader = msg.reader;
        ConversationState state = (ConversationState)reader.ReadByte();

        switch(state)
        {
            case ConversationState.ready:
                if (instance.conversationListener.GetCharType() == NPCAttributes.CharType.NPC)
                {
                    instance.conversationListener.SetPatiencePoints(Character.GetDefaultPatiencePoints(instance.conversationListener.Archetype()));
                }
                instance.conversationListener.SetLastVisitedPlace((PlaceOfInterest.PlaceType)(int)reader.ReadPackedUInt32());
                
                instance.conversationListener.SetTarget(SteamP2PManager.activeManager.LocalPlayer.mTransform);
                instance.conversationListener.SetInConversation(true);
                GUIManager.fpsScript.LookAt(instance.conversationListener);
                GUIManager.CreateGUIConversation(instance.conversationListener);

                break;
            // The listener's patience drops to 0 and a response starts at its animator's head
            // bone; no conversation GUI is opened.
            case ConversationState.zeroPoints:
                instance.conversationListener.SetPatiencePoints(0);
                ResponseManager.instance.StartResponse(instance.conversationListener.GetAnimator().GetBoneTransform(HumanBodyBones.Head));
                GUIManager.fpsScript.isGUIActive = false;
                break;
            case ConversationState.notInteractable:
            case ConversationState.inConversation:
                GUIManager.fpsScript.isGUIActive = false;
                break;
        }
    }
    /// <summary>
    /// Sends a byte of 1 and the NPC's NetIndex reliably to the server; nothing changes locally
    /// until the reply reaches OnClienConversationMsg.
    /// </summary>
    public void StartConversation(BehaviorClient behavior)
    {
        SteamNetworkWriter writer = SteamP2PManager.activeManager.SyncNetWriter;
        writer.StartMessage(MsgType.Conversation);
        writer.Write((byte)1);
        writer.WritePackedUInt32((uint)behavior.NetIndex);

        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
    }
    /// <summary>
    /// Local state is cleared for any ITalkable, but only a BehaviorClient is reported: a byte of
    /// 0, its NetIndex, then its patience points, which is the order in which the server reads
    /// them.
    /// </summary>
    public void EndConversation(ITalkable npc)
    {
        npc.SetInConversation(false);
        npc.SetTarget(null);

        if (npc is BehaviorClient)
        {
            BehaviorClient behavior = npc as BehaviorClient;

            SteamNetworkWriter writer = SteamP2PManager.activeManager.SyncNetWriter;
            writer.StartMessage(MsgType.Conversation);
            writer.Write((byte)0);
            writer.WritePackedUInt32((uint)behavior.NetIndex);
            writer.WritePackedUInt32((uint)behavior.GetPatiencePoints());
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
        }
    }

    public void RegisterConversationListener(BehaviorClient listener)
    {
        this.conversationListener = listener;
    }
    /// <summary>
    /// The pool is chosen by GetCharType: NPC returns to InactiveNPC and every other type to
    /// InactiveHobo, so the node must come from the matching active list. Inside this method,
    /// Destroy with a GameObject resolves to Unity's Object.Destroy, not to this overload.
    /// </summary>
    public void Destroy(LinkedListNode<BehaviorClient> node)
    {
        BehaviorClient behavior = node.Value;

        BehaviorDesigner.Runtime.SharedNPCModel s = behavior.GetModel();
        if (s.Value != null)
        {
            Destroy(s.Value.gameObject);
        }
        behavior.DisableBehavior();
        behavior.transform.localPosition = nullPosition;

        if (node.Value.GetCharType() == NPCAttributes.CharType.NPC)
        {
            InactiveNPC.AddLast(behavior);
            ActiveNPC.Remove(node);
        }
        else
        {
            InactiveHobo.AddLast(behavior);
            ActiveHobo.Remove(node);
        }
    }
    }
