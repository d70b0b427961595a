/*
 * Syncs rest places the same way poop places are synced. Fixed places from Props_Manager and
 * hideout-built places sit in two ID-keyed dictionaries that Get searches for every message. Local
 * changes are sent through the async operations queue, and the server relays statuses it receives
 * to the other players in the place's area. Messages use the same layout: a 10-bit ID, a hideout
 * flag and a 2-bit status. Hideout removals also record the freed IDs in a list, exposed through
 * NextRestplaceHO_IDs and cleared, together with the hideout ID counter, by the scene-0 reset.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class NetSyncManagerRest : MonoBehaviour
{
    /// <summary>
    /// 10 bits per ID, so IDs above 1023 do not survive the trip.
    /// </summary>
    public const int BITCOUNT_FORID = 10;
    public const int BITCOUNT_FORSTATUS = 2;
    public uint maxRestplaceNormal_ID;
    public uint maxRestPlaceHO_ID;
    /// <summary>
    /// IDs of removed hideout rest places, in removal order. Hideout_RemoveRestplaceHO fills it,
    /// and only the scene-0 reset empties it.
    /// </summary>
    private List<uint> nextRestplaceHO_IDs;
    /// <summary>
    /// Returns the list itself, not a copy, so changes a caller makes affect this manager's list.
    /// </summary>
    public List<uint> NextRestplaceHO_IDs
    {
        get
        {
            return nextRestplaceHO_IDs;
        }
    }

    public Dictionary<uint, RestplaceNormal> restplacesNormal;
    public Dictionary<uint, RestplaceNormal> restplacesHO;

    public static NetSyncManagerRest Instance;
    public static RestplaceNormal myRest;


    public enum RestStatus { Free, Full, Relocate };

    public static System.Random rnd = new System.Random();

    #region INIT

    /// <summary>
    /// Sets the static Instance the handlers rely on, so it must run before any message arrives.
    /// maxRestplaceNormal_ID ends as the largest restID, or 1 if none is higher. The direct call
    /// with 0 runs the same reset that entering scene 0 would.
    /// </summary>
    public void OnAwake()
    {
        Instance = this;

        restplacesNormal = Props_Manager.GetAllRestsDictionary();
        maxRestplaceNormal_ID = 1;
        foreach(var kv in restplacesNormal)
        {
            if (maxRestplaceNormal_ID < kv.Value.restID)
            {
                maxRestplaceNormal_ID = kv.Value.restID;
            }

            kv.Value.OnAwake();
        }

        restplacesHO = new Dictionary<uint, RestplaceNormal>();
        maxRestPlaceHO_ID = 1;
        nextRestplaceHO_IDs = new List<uint>();

        SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;

        Instance_OnSceneEntered(0);
    }

    private void Instance_OnSceneEntered(uint sceneID)
    {
        // Entering scene 0 takes every fixed place out of its area and makes it unavailable. It
        // also discards all hideout places, the freed-ID list and the hideout ID counter. Other
        // scenes leave everything as it is.
        if (sceneID == 0)
        {
            foreach(var kv in restplacesNormal)
            {
                RestplaceNormal rest = kv.Value;
                rest.ClearInAreaPlayers();
                rest.isAvailable = false;
                rest.inArea = false;
            }

            restplacesHO.Clear();
            nextRestplaceHO_IDs.Clear();
            maxRestPlaceHO_ID = 1;
        }
    }

    #endregion

    #region RESTPLACE CHANGE

    /// <summary>
    /// Returns null when the ID is unknown in the chosen dictionary, and callers take that as a
    /// reason to drop the message.
    /// </summary>
    public static RestplaceNormal Get(bool isFromHO, uint restplaceID)
    {
        RestplaceNormal rest;
        if (!isFromHO)
        {
            Instance.restplacesNormal.TryGetValue(restplaceID, out rest);
        }
        else
        {
                Instance.restplacesHO.TryGetValue(restplaceID, out rest);
        }
        return rest;
    }

    public void Hideout_RemoveRestplaceHO(HO_RestDataSetter myRestSetter)
    {
        RestplaceNormal myRest = (RestplaceNormal)myRestSetter.GetInteracto();
        // The ID is recorded as free and removed from restplacesHO before the place itself is
        // told, so later messages with that ID find nothing.
        nextRestplaceHO_IDs.Add(myRest.restID);
        restplacesHO.Remove(myRest.restID);
        myRest.HO_OnRemove();
    }

    public void Hideout_StartRelocateRestplaceHO(HO_RestDataSetter myRestSetter)
    {
        RestplaceNormal myRest = (RestplaceNormal)myRestSetter.GetInteracto();
        // Closed while being moved; Hideout_FinishRelocateRestplaceHO reopens it.
        myRest.SetIsAvailable(false);
    }

    public void Hideout_FinishRelocateRestplaceHO(HO_RestDataSetter myRestSetter)
    {
        RestplaceNormal myRest = (RestplaceNormal)myRestSetter.GetInteracto();
        // Skipped when the setter has no interacto.
        if (myRest != null)
        {
            myRest.HO_OnBuild(myRestSetter.myHOModel.actHideout);
                myRest.SetIsAvailable(true);

        }
    }

    public void Hideout_BuildRestplaceHO(HO_RestDataSetter _setter, Hideout hideout)
    {
        // Building an ID that is already registered does nothing, so neither the dictionary nor
        // the interacto manager gets a duplicate.
        RestplaceNormal _rest = Get(true, _setter.restID);
        if (_rest == null)
        {
            _rest = (RestplaceNormal)_setter.GetInteracto();
            _rest.HO_OnBuild(_setter.myHOModel.actHideout);
            restplacesHO.Add(_rest.restID, _rest);
            InteractoGlobalManager.AddHideoutInteracto(hideout, _rest, true);
        }
    }

    #endregion

    #region AREA

    public void Action_AddInAreaPlayer(RestplaceNormal _rest)
    {
        // The server opens the place straight away. A client closes it until
        // OnClientAddInAreaPlayer handles the server's reply, and flags the area dirty so the join
        // is sent.
        if(SteamP2PManager.isServer)
        {
            _rest.SetIsAvailable(true);
        }
        else
        {
            _rest.SetIsAvailable(false);
            NetSyncManagerArea.Instance.AreaIsDirty(_rest, true);
        }
    }

    public void Action_DeleteInAreaPlayer(RestplaceNormal _rest)
    {
        // Only the server edits the in-area list directly, removing its own local player; a client
        // reports leaving by marking the area dirty.
        if (SteamP2PManager.isServer)
        {
            _rest.SetIsAvailable(true);
            _rest.DeletePlayerInArea(SteamP2PManager.activeManager.LocalPlayer.netId);
        }
        else
        {
            NetSyncManagerArea.Instance.AreaIsDirty(_rest, false);
        }
    }

    #endregion

    #region REST CHANGE

    public void Action_ChangeStatus(RestplaceNormal _rest, RestStatus _status)
    {
        if (_rest == null)
        {
            return;
        }
        // Set through the ActualStatus property before sending, so the local side changes at once.
        _rest.ActualStatus = _status;

        if (SteamP2PManager.isServer)
        {
            InteractoGlobalManager.Instance.SetInteracto(-1, null); // -1 = kdyz nevim na jakem je mistnost/hideout interactoDefinitior index
            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                // The delegate runs later from the queue, so it sends the ID, status and players
                // as they are at that moment. Each in-area player gets its own reliable message,
                // built in the shared writers.
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate ()
                {
                    for (int i = 0; i < _rest.GetInAreaPlayers().Count; i++)
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Rest);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bool isFromHO;
                        uint restID = _rest.GetRestID(out isFromHO);
                        bw.WriteBits(BITCOUNT_FORID, restID);
                        bw.Write(isFromHO);
                        bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_rest.GetRestStatus());
                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(_rest.GetInAreaPlayers()[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
                    }
                });
            }
        }
        else
        {
            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                // A client sends a single message to the server, which relays it to the rest of
                // the area.
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate ()
                {
                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                    writer.StartMessage(MsgType.Rest);
                    BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                    bool isFromHO;
                    uint restID = _rest.GetRestID(out isFromHO);
                    bw.WriteBits(BITCOUNT_FORID, restID);
                    bw.Write(isFromHO);
                    bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_rest.GetRestStatus());
                    bw.WriteToNetworkWriter(writer);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                });
            }
        }
    }

    /// <summary>
    /// Only the ID and the hideout flag, the prefix that OnServerAddInAreaPlayer and
    /// OnServerDeleteInAreaPlayer read.
    /// </summary>
    public void InsertAreaData(RestplaceNormal _rest, BitWriter bw)
    {
        bool isFromHO;
        uint restID = _rest.GetRestID(out isFromHO);
        bw.WriteBits(BITCOUNT_FORID, restID);
        bw.Write(isFromHO);
    }

    /// <summary>
    /// A client receives a relayed status here; the payload is copied into the shared AsyncBr
    /// first.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientRestMsg(SteamNetworkMessage msg)
    {
        BitReader reader = SteamP2PManager.activeManager.AsyncBr;
        reader.ReadNetworkWriter(msg.reader);
        Instance.OnClientChangeRestStatus(reader);
    }

    private void OnClientChangeRestStatus(BitReader br)
    {
        // The read order must match the writers: ID, flag, then status. An unknown place ends the
        // handler before the status bits are read.
        uint restID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        RestplaceNormal _rest = Get(isFromHO, restID);
        if (_rest == null)
        {
            return;
        }
        _rest.ActualStatus = (RestStatus)br.ReadBits(BITCOUNT_FORSTATUS);
        // The interacto refresh is deferred to the sync operations queue; the status itself is set
        // directly here.
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate ()
            {
                InteractoGlobalManager.Instance.SetInteracto(-1, null); // -1 = kdyz nevim na jakem je mistnost/hideout interactoDefinitior index
            });
        }
    }

    /// <summary>
    /// The reply to this client's area join: the server's current status is applied and the place
    /// is reopened.
    /// </summary>
    public void OnClientAddInAreaPlayer(BitReader br)
    {
        uint restID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        RestplaceNormal _rest = Get(isFromHO, restID);
        if (_rest == null)
        {
            return;
        }
        _rest.ActualStatus = (RestStatus)br.ReadBits(BITCOUNT_FORSTATUS);
        _rest.SetIsAvailable(true);
    }

    /// <summary>
    /// The server receives a client's status change here; msg.sender tells the relay whom to skip.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerRestMsg(SteamNetworkMessage msg)
    {
        BitReader reader = SteamP2PManager.activeManager.AsyncBr;
        reader.ReadNetworkWriter(msg.reader);
        Instance.OnServerChangeRestStatus(msg.sender, reader);
    }

    private void OnServerChangeRestStatus(CSteamID sender, BitReader br)
    {
        uint restID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        RestplaceNormal _rest = Get(isFromHO, restID);
        if (_rest == null)
        {
            return;
        }
        _rest.ActualStatus = (RestStatus)br.ReadBits(BITCOUNT_FORSTATUS);

        SteamNetworkPlayer sendingPlayer = SteamP2PManager.activeManager.Peers[sender];
        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
        List<SteamNetworkPlayer> players = _rest.GetInAreaPlayers();

        // Every player in the area except the sender gets the new status, sent directly here
        // rather than through the async queue.
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i] == sendingPlayer)
            {
                continue;
            }
            writer.StartMessage(MsgType.Rest);
            bool isFromHO2;
            uint restID2 = _rest.GetRestID(out isFromHO2);
            bw.WriteBits(BITCOUNT_FORID, restID2);
            bw.Write(isFromHO2);
            bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_rest.GetRestStatus());
            bw.WriteToNetworkWriter(writer);
            SteamP2PManager.activeManager.SendWriter(players[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
        }
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate ()
            {
                InteractoGlobalManager.Instance.SetInteracto(-1, null); // -1 = kdyz nevim na jakem je mistnost/hideout interactoDefinitior index
            });
        }
    }

    /// <summary>
    /// The leaving peer loses the place from myRests, and the place loses that peer's netId.
    /// </summary>
    public void OnServerDeleteInAreaPlayer(CSteamID sender, BitReader br)
    {
        uint restID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        RestplaceNormal _rest = Get(isFromHO, restID);
        if (_rest == null)
        {
            return;
        }
        SteamP2PManager.activeManager.Peers[sender].data.myRests.Remove(_rest);
        _rest.DeletePlayerInArea(SteamP2PManager.activeManager.Peers[sender].netId);
    }

    /// <summary>
    /// Adds the sender to the place and to its peer data, then writes ID, flag and status into bw
    /// as the reply. Nothing is written when the place is unknown.
    /// </summary>
    public void OnServerAddInAreaPlayer(CSteamID senderID, BitReader br, BitWriter bw)
    {
        uint restID = br.ReadBits(BITCOUNT_FORID);
        bool isFromHO = br.ReadBool();
        RestplaceNormal _rest = Get(isFromHO, restID);
        if (_rest == null)
        {
            return;
        }
        SteamP2PManager.activeManager.Peers[senderID].data.myRests.Add(_rest);
        _rest.AddPlayerInArea(SteamP2PManager.activeManager.Peers[senderID]);

        bool isFromHO2;
        uint restID2 = _rest.GetRestID(out isFromHO2);
        bw.WriteBits(BITCOUNT_FORID, restID2);
        bw.Write(isFromHO2);
        bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_rest.GetRestStatus());
    }
    #endregion
}
