/*
 * Keeps the networked state of poop places, both the fixed ones registered at startup and those
 * built in hideouts, and relays their status and occupancy between clients and the server. Two
 * ID-keyed dictionaries back Get, which every incoming message uses to find its place. Local
 * changes go through the Action_ methods: status changes are queued on the async operations queue
 * and sent, a client to the server and the server to each player in the place's area. Incoming
 * messages use one fixed layout, a 10-bit ID, a one-bit hideout flag and a 2-bit status, and the
 * server relays what it receives to the other players in that area.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;


public class NetSyncManagerPoop : MonoBehaviour
{
    /// <summary>
    /// IDs are written with 10 bits on the wire, so only IDs 0 to 1023 survive a round trip.
    /// </summary>
    public const int BITCOUNT_FORID = 10;
    /// <summary>
    /// Two bits hold the status, enough for the three PoopStatus values 0 to 2.
    /// </summary>
    public const int BITCOUNT_FORSTATUS = 2;

    /// <summary>
    /// The highest ID found among the fixed places in OnAwake, never lower than 1.
    /// </summary>
    public uint maxPoopplaceNormal_ID;
    public uint maxPoopplaceHO_ID;

    /// <summary>
    /// Fixed places and hideout-built places are each keyed by poopID; the hideout flag in a
    /// message picks which dictionary Get searches.
    /// </summary>
    public Dictionary<uint, Poopplace> poopplacesNormal;
    public Dictionary<uint, Poopplace> poopplacesHO;

    public static NetSyncManagerPoop Instance;
    public static Poopplace myPoop;


    public enum PoopStatus { Free, Full, Relocate };
    public static System.Random rnd = new System.Random();

    #region INIT

    /// <summary>
    /// Must run before any message or Action_ call, since it sets the static Instance they all go
    /// through. It raises maxPoopplaceNormal_ID to the largest poopID seen, which stays 1 for an
    /// empty set, and wakes each fixed place. It then subscribes to scene changes and runs the
    /// scene-0 reset once directly, so the places start unavailable and outside any area.
    /// </summary>
    public void OnAwake()
    {
        Instance = this;
        poopplacesNormal = Props_Manager.GetAllPoopsDictionary();
        maxPoopplaceNormal_ID = 1;

        foreach(var kv in poopplacesNormal)
        {
            if (maxPoopplaceNormal_ID < kv.Value.poopID)
            {
                maxPoopplaceNormal_ID = kv.Value.poopID;
            }
            kv.Value.OnAwake();
        }

        poopplacesHO = new Dictionary<uint, Poopplace>();
        maxPoopplaceHO_ID = 1;
        SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;
        Instance_OnSceneEntered(0);
    }

    private void Instance_OnSceneEntered(uint sceneID)
    {
        // Only entering scene 0 resets anything: fixed places lose their in-area players and
        // availability, and all hideout places are forgotten. Other scene IDs change nothing.
        if (sceneID == 0)
        {
            foreach(var kv in poopplacesNormal)
            {
                Poopplace poop = kv.Value;
                poop.ClearInAreaPlayers();
                poop.isAvailable = false;
                poop.inArea = false;
            }
            poopplacesHO.Clear();
        }
    }

    #endregion

    /// <summary>
    /// Returns null when the ID is not in the chosen dictionary, because TryGetValue leaves the out
    /// value at its default; every handler checks for that null and drops the message.
    /// </summary>
    public static Poopplace Get(bool isFromHO, uint poopplaceID)
    {
        Poopplace poop;
        if (!isFromHO)
        {
            Instance.poopplacesNormal.TryGetValue(poopplaceID, out poop);
        }
        else
        {
            Instance.poopplacesHO.TryGetValue(poopplaceID, out poop);
        }
        return poop;
    }

    public void Hideout_RemovePoopplaceHO(HO_PoopPlaceDataSetter myPoopSetter)
    {
        // The setter's interacto must be a Poopplace, or the cast throws.
        Poopplace myPoop = (Poopplace)myPoopSetter.GetInteracto();
        myPoop.HO_OnRemove();
    }

    public void Hideout_StartRelocatePoopplaceHO(HO_PoopPlaceDataSetter myPoopSetter)
    {
        Poopplace myPoop = (Poopplace)myPoopSetter.GetInteracto();
        // Marks the place unavailable while it is being moved; Hideout_FinishRelocatePoopplaceHO
        // makes it available again.
        myPoop.SetIsAvailable(false);
    }

    public void Hideout_FinishRelocatePoopplaceHO(HO_PoopPlaceDataSetter myPoopSetter)
    {
        Poopplace myPoop = (Poopplace)myPoopSetter.GetInteracto();
        // A setter with no interacto is ignored; otherwise the place is rebuilt in the current
        // hideout and reopened.
        if (myPoop != null)
        {
            myPoop.HO_OnBuild(myPoopSetter.myHOModel.actHideout);
            myPoop.SetIsAvailable(true);
        }
    }

    public void Hideout_BuildPoopplaceHO(HO_PoopPlaceDataSetter _setter)
    {
        // Building an ID that is already registered does nothing, which also keeps Dictionary.Add
        // from throwing on a duplicate key.
        Poopplace _poop = Get(true, _setter.poopID);
        if (_poop == null)
        {
            _poop = (Poopplace)_setter.GetInteracto();
            _poop.HO_OnBuild(_setter.myHOModel.actHideout);
            poopplacesHO.Add(_poop.poopID, _poop);
        }
    }
    #region AREA

    public void Action_AddInAreaPlayer(Poopplace _poop)
    {
        // The server is its own authority, so it opens the place at once. A client closes it and
        // marks the area dirty; the place stays closed until the server's reply, handled by
        // OnClientAddInAreaPlayer, opens it again.
        if (SteamP2PManager.isServer)
        {
            _poop.SetIsAvailable(true);
        }
        else
        {
            _poop.SetIsAvailable(false);
            NetSyncManagerArea.Instance.AreaIsDirty(_poop, true);
        }
    }

    public void Action_DeleteInAreaPlayer(Poopplace _poop)
    {
        // On the server the local player's netId is removed directly. A client only marks the area
        // dirty with false and leaves the removal to the server's OnServerDeleteInAreaPlayer.
        if (SteamP2PManager.isServer)
        {
            _poop.SetIsAvailable(true);
            _poop.DeletePlayerInArea(SteamP2PManager.activeManager.LocalPlayer.netId);
        }
        else
        {
            NetSyncManagerArea.Instance.AreaIsDirty(_poop, false);
        }
    }

    #endregion
    #region POOP CHANGE

    public void Action_ChangeStatus(Poopplace _poop, PoopStatus _status)
    {
        if (_poop == null)
        {
            return;
        }
        // The local status is set before anything is sent, so this side sees the change at once.
        _poop.SetActualStatus(_status);
        if (SteamP2PManager.isServer)
        {
            // The queue is shared with whatever drains it, so each Enqueue is done under a lock on
            // the queue itself.
            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate ()
                {
                    // The delegate runs later, so it reads the place's ID, flag, status and player
                    // list as they are at that time, not at the time of the call. It sends one
                    // message per player in the area, each built in the shared NetWriter and
                    // AsyncBw and sent reliably to that player's ownerId.
                    for (int i = 0; i < _poop.GetInAreaPlayers().Count; i++)
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Poop);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bool isFromHO;
                        uint poopID = _poop.GetPoopID(out isFromHO);
                        bw.WriteBits(BITCOUNT_FORID, poopID);
                        bw.Write(isFromHO);
                        bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_poop.GetPoopStatus());
                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(_poop.GetInAreaPlayers()[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
                    }
                });
            }
        }
        else
        {
            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                // A client sends one message in the same layout, only to the server, which relays
                // it in OnServerChangePoopStatus.
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate ()
                {
                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                    writer.StartMessage(MsgType.Poop);
                    BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                    bool isFromHO;
                    uint poopID = _poop.GetPoopID(out isFromHO);
                    bw.WriteBits(BITCOUNT_FORID, poopID);
                    bw.Write(isFromHO);
                    bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_poop.GetPoopStatus());
                    bw.WriteToNetworkWriter(writer);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                });
            }
        }
    }

    /// <summary>
    /// Writes only the ID and the hideout flag, the prefix that OnServerAddInAreaPlayer and
    /// OnServerDeleteInAreaPlayer read back.
    /// </summary>
    public void InsertAreaData(Poopplace _poop, BitWriter bw)
    {
        bool isFromHO;
        uint poopID = _poop.GetPoopID(out isFromHO);
        bw.WriteBits(BITCOUNT_FORID, poopID);
        bw.Write(isFromHO);
    }

    /// <summary>
    /// Handles the server's status message on a client; the bits are copied into the shared AsyncBr
    /// before they are decoded.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientPoopMsg(SteamNetworkMessage msg)
    {
        BitReader reader = SteamP2PManager.activeManager.AsyncBr;
        reader.ReadNetworkWriter(msg.reader);
        Instance.OnClientChangePoopStatus(reader);
    }

    private void OnClientChangePoopStatus(BitReader br)
    {
        // Fields are read in the order they were written: 10-bit ID, hideout flag, 2-bit status. A
        // message for an unknown place is dropped before its status bits are read.
        uint poopID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        Poopplace _poop = Get(isFromHO, poopID);
        if (_poop == null)
        {
            return;
        }
        _poop.SetActualStatus((PoopStatus)br.ReadBits(BITCOUNT_FORSTATUS));
        
        // Refreshing the current interacto is deferred to the sync operations queue; only the
        // status write happens inside the handler.
        lock(SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate ()
            {
                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
            });
        }
    }

    /// <summary>
    /// Reads the server's reply to an area join, written by OnServerAddInAreaPlayer. It takes the
    /// server's status and reopens the place that Action_AddInAreaPlayer closed.
    /// </summary>
    public void OnClientAddInAreaPlayer(BitReader br)
    {
        uint poopID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        Poopplace _poop = Get(isFromHO, poopID);
        if (_poop == null)
        {
            return;
        }
        _poop.SetActualStatus((PoopStatus)br.ReadBits(BITCOUNT_FORSTATUS));
        _poop.SetIsAvailable(true);
    }

    /// <summary>
    /// The server side of a client's status change; the sender's CSteamID is kept so the relay can
    /// skip that player.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerPoopMsg(SteamNetworkMessage msg)
    {
        BitReader reader = SteamP2PManager.activeManager.AsyncBr;
        reader.ReadNetworkWriter(msg.reader);
        Instance.OnServerChangePoopStatus(msg.sender, reader);
    }

    private void OnServerChangePoopStatus(CSteamID sender, BitReader br)
    {
        uint poopID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        Poopplace _poop = Get(isFromHO, poopID);
        if (_poop == null)
        {
            return;
        }
        _poop.SetActualStatus((PoopStatus)br.ReadBits(BITCOUNT_FORSTATUS));

        SteamNetworkPlayer sendingPlayer = SteamP2PManager.activeManager.Peers[sender];
        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
        List<SteamNetworkPlayer> players = _poop.GetInAreaPlayers();

        // Relays the new status to every other player in the area. These messages go out
        // immediately rather than through the async queue, and the sender already applied the
        // change in its own Action_ChangeStatus.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == sendingPlayer)
            {
                continue;
            }
            writer.StartMessage(MsgType.Poop);
            bool isFromHO2;
            uint poopID2 = _poop.GetPoopID(out isFromHO2);
            bw.WriteBits(BITCOUNT_FORID, poopID2);
            bw.Write(isFromHO2);
            bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_poop.GetPoopStatus());
            bw.WriteToNetworkWriter(writer);
            SteamP2PManager.activeManager.SendWriter(players[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
        }
        // As on the client, the interacto refresh is deferred to the sync queue.
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate ()
            {
                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
            });
        }
    }

    /// <summary>
    /// A client left the area: the place is dropped from that peer's myPoops, and the peer's netId
    /// is removed from the place's players.
    /// </summary>
    public void OnServerDeleteInAreaPlayer(CSteamID sender, BitReader br)
    {
        uint poopID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        Poopplace _poop = Get(isFromHO, poopID);
        if (_poop == null)
        {
            return;
        }
        SteamP2PManager.activeManager.Peers[sender].data.myPoops.Remove(_poop);
        _poop.DeletePlayerInArea(SteamP2PManager.activeManager.Peers[sender].netId);
    }

    /// <summary>
    /// Registers the sender in the place's area and in its peer data, then writes the reply into bw
    /// as ID, flag and status for OnClientAddInAreaPlayer. For an unknown place nothing is written
    /// to bw.
    /// </summary>
    public void OnServerAddInAreaPlayer(CSteamID senderID, BitReader br, BitWriter bw)
    {
        uint poopID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        Poopplace _poop = Get(isFromHO, poopID);
        if (_poop == null)
        {
            return;
        }
        SteamP2PManager.activeManager.Peers[senderID].data.myPoops.Add(_poop);
        _poop.AddPlayerInArea(SteamP2PManager.activeManager.Peers[senderID]);

        bool isFromHO2;
        uint poopID2 = _poop.GetPoopID(out isFromHO2);
        bw.WriteBits(BITCOUNT_FORID, poopID2);
        bw.Write(isFromHO2);
        bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_poop.GetPoopStatus());
    }
    #endregion
}
