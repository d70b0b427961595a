/*
 * Batches enter/leave changes for interactable areas on clients and relays them through the
 * server. Callers report changes through AreaIsDirty. On non-server clients a 0.75-second loop
 * packs them into an Areas message: a 4-bit count, then for each entry an inside flag, a 3-bit
 * category and data written by that category's manager. OnServerAreaMsg decodes the message, lets
 * each manager update its state and build a reply to the sender, and OnClientAreaMsg reads that
 * reply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class NetSyncManagerArea : MonoBehaviour
{
    public static NetSyncManagerArea Instance;
    /// <summary>
    /// One cached wait object is reused by every loop iteration.
    /// </summary>
    WaitForSeconds cooldown = new WaitForSeconds(0.75f);

    /// <summary>
    /// Four bits allow counts 0 to 15, matching MAX_AREA_COUNT; three bits allow category values 0
    /// to 7.
    /// </summary>
    public const int BITCOUNT_FORCOUNT = 4;
    public const int BITCOUNT_FORTYPE = 3;
    public const int MAX_AREA_COUNT = 15;

    List<BaseInteracto> toRemove;
    /// <summary>
    /// Maps each interactable to the latest inside state still to be sent; its keys are what the
    /// next message carries.
    /// </summary>
    Dictionary<BaseInteracto, bool> dirtyInteractosArea;

    public void OnAwake()
    {
        Instance = this;
        dirtyInteractosArea = new Dictionary<BaseInteracto, bool>();
        toRemove = new List<BaseInteracto>();

        SteamGameManager.Instance.OnSceneEntered += new System.Action<uint>(Instance_OnSceneEntered);
    }

    private void Instance_OnSceneEntered(uint sceneID)
    {
        if (sceneID == 0)
        {//main menu.
            dirtyInteractosArea.Clear();
            // Stops the SlowUpdate loop, so entering the game again starts one fresh loop.
            StopAllCoroutines();
        }
        else if (sceneID == 1)
        { //game
            // Only clients run the send loop, and it sends to serverID.
            if (!SteamP2PManager.isServer)
            {
                StartCoroutine(SlowUpdate());
            }
        }
    }

    private IEnumerator SlowUpdate()
    {
        yield return cooldown;

        // With nothing dirty no message is sent, but the loop still reschedules itself below.
        if (dirtyInteractosArea.Count > 0)
        {
            BitWriter bw = SteamP2PManager.activeManager.SyncBw;
            var nw = SteamP2PManager.activeManager.SyncNetWriter;
            nw.StartMessage((byte)NetworkMessageType.Areas);

            bool hasToRemove = false;
            // Example with 20 dirty entries: the count written is 15, the loop stops after the
            // fifteenth entry, those 15 are removed and the other 5 wait for the next tick. With
            // 15 or fewer, every entry is written and the map is cleared.
            if (dirtyInteractosArea.Count > MAX_AREA_COUNT)
            {
                hasToRemove = true;
                Debug.LogWarning("NetSyncManagerArea has reached maximum capacity: " + dirtyInteractosArea.Count + " > " + MAX_AREA_COUNT);
            }
            bw.WriteBits(BITCOUNT_FORCOUNT, (uint)Mathf.Min(dirtyInteractosArea.Count, MAX_AREA_COUNT));
            foreach (var item in dirtyInteractosArea)
            {
                // The order for each entry is inside flag, category bits, then the manager's data;
                // OnServerAreaMsg reads them in that same order.
                bw.Write(item.Value);
                switch (item.Key.GetCategorynteracto())
                {
                    case BaseInteracto.CategoryInteracto.Locker:
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Locker);
                        NetSyncManagerLocker.Instance.InsertAreaData((BaseLocker)item.Key, bw);
                        break;
                    case BaseInteracto.CategoryInteracto.Fireplace:
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Fireplace);
                        NetSyncManagerFireplace.Instance.InsertAreaData((FirePlace)item.Key, bw);
                        break;
                    case BaseInteracto.CategoryInteracto.RestplaceNormal:
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.RestplaceNormal);
                        NetSyncManagerRest.Instance.InsertAreaData((RestplaceNormal)item.Key, bw);
                        break;
                    case BaseInteracto.CategoryInteracto.Poopplace:
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Poopplace);
                        NetSyncManagerPoop.Instance.InsertAreaData((Poopplace)item.Key, bw);
                        break;
                    default:
                        Debug.LogError("Unsupported area - " + item.Key.GetCategorynteracto());
                        break;
                }

                if (hasToRemove)
                {
                    toRemove.Add(item.Key);
                    if (toRemove.Count >= MAX_AREA_COUNT)
                    {
                        break;
                    }
                }
            }

            // The bit buffer is flushed into the message only after all entries are written.
            bw.WriteToNetworkWriter(nw);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, nw, EP2PSend.k_EP2PSendReliable);
            if (!hasToRemove)
            {
                dirtyInteractosArea.Clear();
            }
            else
            {
                for (int i = 0; i < toRemove.Count; i++)
                {
                    dirtyInteractosArea.Remove(toRemove[i]);
                }
                toRemove.Clear();
            }
        }

        // Starting a new copy of itself keeps the loop going every 0.75 seconds until
        // StopAllCoroutines runs.
        StartCoroutine(SlowUpdate());
    }

    /// <summary>
    /// Keeps only the latest state for each interactable: entering and leaving within one tick
    /// leaves a single false entry, and reporting the stored value again changes nothing.
    /// </summary>
    public void AreaIsDirty(BaseInteracto b, bool isInside)
    {
        bool hasB;
        if (dirtyInteractosArea.TryGetValue(b, out hasB))
        {
            if (hasB != isInside)
            {
                dirtyInteractosArea[b] = isInside;
            }
        }
        else
        {
            dirtyInteractosArea.Add(b, isInside);
        }
    }

    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnServerAreaMsg(SteamNetworkMessage msg)
    { //We receive Area sync messages from clients.
        // Uses the Async writer and reader pair, which is separate from the Sync pair that
        // SlowUpdate uses.
        var nw = SteamP2PManager.activeManager.NetWriter;
        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        nw.StartMessage((byte)NetworkMessageType.Areas);
        // Counts reply entries only; the incoming count c can be larger, because leaving a rest or
        // poop place adds nothing to the reply.
        int totalCount = 0;
        int c = (int)br.ReadBits(BITCOUNT_FORCOUNT);

        for (int i = 0; i < c; i++)
        {
            bool isInside = br.ReadBool();
            uint type = br.ReadBits(BITCOUNT_FORTYPE);
            switch ((BaseInteracto.CategoryInteracto)type)
            {
                case BaseInteracto.CategoryInteracto.Locker:
                    if (isInside)
                    {
                        // The locker manager gets totalCount by reference, so it writes its own
                        // reply data and counts it itself.
                        NetSyncManagerLocker.Instance.OnServerAddInAreaPlayer(msg.sender, br, bw, ref totalCount);
                    }
                    else
                    {
                        NetSyncManagerLocker.Instance.OnServerDeleteInAreaPlayer(msg.sender, br);
                    }
                    break;
                case BaseInteracto.CategoryInteracto.Fireplace:
                    // A fireplace replies on both enter and leave and includes the flag, which
                    // OnClientAreaMsg reads back as a bool.
                    bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Fireplace);
                    bw.Write(isInside);
                    if (isInside)
                    {
                        NetSyncManagerFireplace.Instance.OnServerAddInAreaPlayer(msg.sender, br, bw);
                    }
                    else
                    {
                        NetSyncManagerFireplace.Instance.OnServerDeleteInAreaPlayer(msg.sender, br, bw);
                    }
                    totalCount++;
                    break;
                case BaseInteracto.CategoryInteracto.RestplaceNormal:
                    // Rest and poop places reply only on enter; leaving only goes to the manager's
                    // server-side handler.
                    if (isInside)
                    {
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.RestplaceNormal);
                        NetSyncManagerRest.Instance.OnServerAddInAreaPlayer(msg.sender, br, bw);
                        totalCount++;
                    }
                    else
                    {
                        NetSyncManagerRest.Instance.OnServerDeleteInAreaPlayer(msg.sender, br);
                    }
                    break;
                case BaseInteracto.CategoryInteracto.Poopplace:
                    if (isInside)
                    {
                        bw.WriteBits(BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Poopplace);
                        NetSyncManagerPoop.Instance.OnServerAddInAreaPlayer(msg.sender, br, bw);
                        totalCount++;
                    }
                    else
                    {
                        NetSyncManagerPoop.Instance.OnServerDeleteInAreaPlayer(msg.sender, br);
                    }
                    break;
                default:
                    Debug.LogError("Unsupported category - " + type);
                    break;
            }
        }

        // The count goes out as a whole byte before the bit data, matching the ReadByte that
        // OnClientAreaMsg does first; a reply with no entries is not sent.
        nw.Write((byte)totalCount);
        bw.WriteToNetworkWriter(nw);
        if (totalCount > 0)
        {
            SteamP2PManager.activeManager.SendWriter(msg.sender, nw, EP2PSend.k_EP2PSendReliable);
        }
    }

    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientAreaMsg(SteamNetworkMessage msg)
    { //We receive Area refresh messages from the server.        
        // Reads the byte count before loading the bit reader, in the same order that
        // OnServerAreaMsg wrote them.
        int c = msg.reader.ReadByte();
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        for (int i = 0; i < c; i++)
        {
            // Only fireplace entries carry an extra flag; locker, rest and poop entries always go
            // to the add handler.
            switch ((BaseInteracto.CategoryInteracto)br.ReadBits(BITCOUNT_FORTYPE))
            {
                case BaseInteracto.CategoryInteracto.Locker:
                    NetSyncManagerLocker.Instance.OnClientAddInAreaPlayer(br);
                    break;
                case BaseInteracto.CategoryInteracto.Fireplace:
                    bool b = br.ReadBool();
                    if (b)
                    {
                        NetSyncManagerFireplace.Instance.OnClientAddInAreaPlayer(br);
                    }
                    else
                    {
                        NetSyncManagerFireplace.Instance.OnClientDeleteInAreaPlayer(br);
                    }
                    break;
                case BaseInteracto.CategoryInteracto.RestplaceNormal:
                    NetSyncManagerRest.Instance.OnClientAddInAreaPlayer(br);
                    break;
                case BaseInteracto.CategoryInteracto.Poopplace:
                    NetSyncManagerPoop.Instance.OnClientAddInAreaPlayer(br);
                    break;
                // Unknown categories read no further data.
                default:
                    break;
            }
        }
    }
}
