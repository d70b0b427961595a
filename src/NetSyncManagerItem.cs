/*
 * Relays flashlight state between players, behind a 2-bit item-type header. A client's message to
 * the server carries on/off, an 11-bit battery value and an 11-bit timestamp. The server applies
 * it to the sending peer and forwards it, with that player's netId added, to every other non-local
 * player; clients then apply it to the matching remote player. State is recorded at once through
 * IsDirty on the handler's thread, while UseFlashlight is queued on SyncOperationsQueue under its
 * lock. Both handlers read through the shared AsyncBr.
 */
using UnityEngine;
using Steamworks;
using UnityEngine.Networking;

public class NetSyncManagerItem : MonoBehaviour
{
    public class ItemType
    {
        public const uint Flashlight = 0;
    }

    /// <summary>
    /// Header width: 2 bits leaves room for item types 0–3, of which only Flashlight is handled.
    /// </summary>
    public const int BITCOUNT_FORTYPE = 2;

    public static NetSyncManagerItem Instance;

    public void OnAwake()
    {
        Instance = this;
    }

    #region CLIENT
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientItemMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        // Unknown item types fall through the switch, and the rest of the message is ignored.
        uint itemType = br.ReadBits(BITCOUNT_FORTYPE);
        switch (itemType)
        {
            case ItemType.Flashlight:
                Instance.OnClientFlashlightDirty(br);
                break;
        }
    }

    private void OnClientFlashlightDirty(BitReader br)
    {
        SteamNetId netid = br.ReadNetId();
        bool isOn = br.ReadBool();
        // Read in the same order and widths the server writes them, where 11 bits gives a range of
        // 0–2047.
        uint battery = br.ReadBits(11);
        uint timestamp = br.ReadBits(11);

        SteamNetworkPlayer player = null;
        // Does not stop at the first match, so player ends as the last entry whose netId equals
        // the one read.
        for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
        {
            SteamNetworkPlayer candidate = SteamP2PManager.activeManager.NonLocalPlayers[i];
            if (candidate.netId == netid)
            {
                player = candidate;
                player.Flashlight.IsDirty(isOn, battery);
            }
        }


        // If no player matched, the queued action does nothing.
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() => {
                if (player != null)
                {
                    player.Flashlight.UseFlashlight(timestamp);
                }
            });




    }
    #endregion

    #region SERVER
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnServerItemMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        uint itemType = br.ReadBits(BITCOUNT_FORTYPE);
        switch (itemType)
        {
            case ItemType.Flashlight:
                Instance.OnServerFlashlightDirty(msg.sender, br);
                break;
        }
    }

    private void OnServerFlashlightDirty(CSteamID sender, BitReader br)
    {
        bool isOn = br.ReadBool();
        uint battery = br.ReadBits(11);
        uint timestamp = br.ReadBits(11);
        SteamNetworkPlayer player;
        // The sender is identified by its Steam ID rather than by a netId in the payload, which is
        // why the server writes player.netId before relaying.
        if (SteamP2PManager.activeManager.Peers.TryGetValue(sender, out player))
        {
            player.Flashlight.IsDirty(isOn, battery);
            var NetWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
            NetWriter.StartMessage((short)SteamP2PMessageType.NonLocalPlayerFlashlightToNonServerClients);
            bw.WriteBits(BITCOUNT_FORTYPE, ItemType.Flashlight);
            bw.Write(player.netId);
            bw.Write(isOn);
            bw.WriteBits(11, battery);
            bw.WriteBits(11, timestamp);
            bw.WriteToNetworkWriter(NetWriter);

            // One message is built once and sent to each remote player, skipping the originating
            // player.
            for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                SteamNetworkPlayer neutralPlayer = SteamP2PManager.activeManager.NonLocalPlayers[i];
                if (neutralPlayer == player) continue;
                SteamP2PManager.activeManager.SendWriter(neutralPlayer.ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);

            }
        }



        // player stays null when the sender is not in Peers, so in that case the queued action
        // does nothing.
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() => {
                if (player != null)
                {
                    player.Flashlight.UseFlashlight(timestamp);
                }
            });
    }
    #endregion
}
