/*
 * Runs the joining side of a session in two directions. Tick asks for a player once a second until
 * one exists, then packs the local player's ClientSnapshotMsg through SyncBw and SyncNetWriter and
 * sends it unreliably to serverID. The static handlers reach the client through instance and read
 * the server's messages with SyncBr. The spawn handler builds players and, for the client's own
 * player, loads the world. The snapshot handler applies state and notes the packet ID, which the
 * next Tick sends back as a confirmation. The reliable handler passes NPC spawns on and
 * acknowledges them at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// A joining player's side. It asks the server for a player every second until its own player is
    /// spawned, then sends its state every tick and confirms the last snapshot it got. It takes
    /// messages from the server only, and ends the session when the server leaves the lobby.
    /// </summary>
    public class SteamP2PClient : SteamP2PManager
    {
        /// <summary>
        /// Set by the constructor, so the static handlers always use the client constructed last.
        /// </summary>
        public static SteamP2PClient instance;

        const float ConnectInterval = 1f;

        uint packetID;
        uint lastServerPacketID;
        bool confirmDirty;
        float nextConnect;

        public SteamP2PClient()
        {
            instance = this;
        }

        protected override bool IsServer { get { return false; } }

        /// <summary>
        /// Anything not sent by serverID is dropped, whatever its message type.
        /// </summary>
        protected override bool Accepts(CSteamID sender, byte msgType)
        {
            return sender == serverID;
        }

        protected override void Tick()
        {
            if (LocalPlayer == null)
            {
                // nextConnect starts at 0, so the first tick without a player connects at once,
                // and each later request waits until ConnectInterval seconds have passed since the
                // one before.
                if (Time.time >= nextConnect)
                {
                    nextConnect = Time.time + ConnectInterval;
                    Connect();
                }
                return;
            }
            LocalPlayer.UpdateLocalSnapshot();
            ClientSnapshotMsg snapshot = LocalPlayer.data.clientSnapshotMsg;
            // A 24-bit counter: after 0xFFFFFF the next packetID is 0.
            packetID = (packetID + 1) & 0xFFFFFF;
            snapshot.packetID = packetID;
            snapshot.confirmedPacketIdDirty = confirmDirty;
            snapshot.confirmedPacketId = lastServerPacketID;
            // The confirmation goes out with one message only. It is sent again only after
            // OnClientSnapshotMsg takes a newer snapshot and sets confirmDirty once more.
            confirmDirty = false;
            snapshot.playerDirty = true;
            snapshot.snapshot = LocalPlayer.GetLatestSnapshot();
            SyncNetWriter.StartMessage(MsgType.Snapshot);
            snapshot.Serialize(SyncBw);
            SyncBw.WriteToNetworkWriter(SyncNetWriter);
            SendWriter(serverID, SyncNetWriter, EP2PSend.k_EP2PSendUnreliable);
            // These flags are cleared only after the message is written, so a change that set them
            // travels in exactly one tick's message.
            snapshot.lockerIndexDirty = false;
            snapshot.hideoutRotationDirty = false;
        }

        protected override void CheckLobbyMembers(HashSet<CSteamID> members)
        {
            // If the server has left the lobby, the client leaves and tells the menu of a timeout,
            // and the base membership check is skipped.
            if (!members.Contains(serverID))
            {
                SteamGameManager.Instance.Leave();
                if (GUIMenuManager.Instance != null)
                {
                    GUIMenuManager.Instance.OnConnectionTimeout();
                }
                return;
            }
            base.CheckLobbyMembers(members);
        }

        /// <summary>
        /// A player of the session. The own one comes last, with the world: then the player enters
        /// the city.
        /// </summary>
        [MessageHandler(MessageHandlerAttribute.SafetyLevel.NotSafe)]
        public static void OnClientSpawnPlayerMsg(SteamNetworkMessage msg)
        {
            SteamP2PClient client = instance;
            SteamNetworkReader reader = msg.reader;
            // The read order is fixed: net ID, owner as 64 bits, three position floats, then the Y
            // rotation.
            SteamNetId netId = reader.ReadNetId();
            CSteamID owner = new CSteamID(reader.ReadUInt64());
            Vector3 position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            float rotationY = reader.ReadSingle();
            // A second spawn message for an owner that is already a peer is ignored, so no player
            // is spawned twice.
            if (client.Peers.ContainsKey(owner))
            {
                return;
            }
            client.SpawnPlayer(owner, netId, position, Quaternion.Euler(0f, rotationY, 0f));
            // Only the message for the client's own player carries game time, weather and world
            // bits after the spawn data.
            if (owner != client.localID)
            {
                return;
            }
            GameTime.gameMinutes = (int)reader.ReadUInt32();
            SetWeather(reader.ReadByte());
            BitReader br = client.SyncBr;
            br.ReadNetworkWriter(reader);
            // The first bit says whether hideout data follows. Without a NetSyncManagerHideout the
            // data is left unread.
            if (br.ReadBool() && NetSyncManagerHideout.Instance != null)
            {
                NetSyncManagerHideout.DeserializeAllHideouts(br);
            }
            // The city is entered last, after time, weather and hideouts have been applied.
            SteamGameManager.Instance.EnterCity();
        }

        static void SetWeather(uint weather)
        {
            // Without a weather system in the scene, the weather value is ignored.
            if (UniStormWeatherSystem_C.instance != null)
            {
                UniStormWeatherSystem_C.instance.weatherForecaster = (int)weather;
            }
        }

        /// <summary>
        /// Applies the server's snapshot: time, weather, the other players, the locker places, the
        /// NPCs. An older one than the last is dropped.
        /// </summary>
        [MessageHandler(MessageHandlerAttribute.SafetyLevel.NotSafe)]
        public static void OnClientSnapshotMsg(SteamNetworkMessage msg)
        {
            SteamP2PClient client = instance;
            if (client.LocalPlayer == null)
            {
                return;
            }
            MsgDataHolder data = client.LocalPlayer.data;
            BitReader br = client.SyncBr;
            br.ReadNetworkWriter(msg.reader);
            data.snapshotMsg.Deserialize(br);
            // A snapshot whose ID is not above the last one applied is dropped. With
            // lastServerPacketID at 41, a late packet 40 changes nothing. Because the field starts
            // at 0, a snapshot with ID 0 is also dropped.
            if (data.snapshotMsg.packetID <= client.lastServerPacketID)
            {
                return;
            }
            GameTime.gameMinutes = (int)data.snapshotMsg.gameMinutes;
            GameTime.gameSeconds = (int)data.snapshotMsg.gameSeconds;
            SetWeather(data.snapshotMsg.weatherType);

            for (int i = 0; i < data.snapshotMsg.playersCount; i++)
            {
                PlayerSnapshotMsg other = data.snapshotMsg.players[i];
                SteamNetworkPlayer player = client.GetPlayerValue(other.netId);
                // The local player is skipped, since its own state is not taken from the server.
                if (player == null || player.isLocalPlayer)
                {
                    continue;
                }
                player.SetLatestSnapshot(other.snapshot);
                if (other.hideoutRotationDirty)
                {
                    ApplyHideoutRotation(player, other.hideoutRotationY);
                }
            }

            for (int i = 0; i < data.snapshotMsg.lockerCount; i++)
            {
                LockerIndexMsg locker = data.snapshotMsg.lockers[i];
                SteamNetworkPlayer player = client.GetPlayerValue(locker.netId);
                if (player == null || player.isLocalPlayer)
                {
                    continue;
                }
                // With the warning set, the index is only stored in that player's
                // clientSnapshotMsg; otherwise the locker manager moves the player.
                if (locker.warning)
                {
                    player.data.clientSnapshotMsg.warning = true;
                    player.data.clientSnapshotMsg.lockerIndex = locker.lockerIndex;
                }
                else if (NetSyncManagerLocker.Instance != null)
                {
                    NetSyncManagerLocker.Instance.ChangePlayerLockerIndex(player, locker.lockerIndex);
                }
            }

            // NPC data is applied only while the client AI manager is the active one.
            if (AIManagerClient.instance != null && AIManager.activeManager == AIManagerClient.instance)
            {
                AIManagerClient.instance.ProcessSnapshot(ref data.snapshotMsg, Time.time);
            }
            // Confirmed once its NPC data is recorded: the server takes a confirmed snapshot as its deltas' base.
            client.lastServerPacketID = data.snapshotMsg.packetID;
            client.confirmDirty = true;
        }

        /// <summary>
        /// NPCs to spawn. Once they are, the server is told, so that it moves them by deltas.
        /// </summary>
        [MessageHandler(MessageHandlerAttribute.SafetyLevel.NotSafe)]
        public static void OnClientReliableSnapshotMsg(SteamNetworkMessage msg)
        {
            SteamP2PClient client = instance;
            // When the checks fail, the message is dropped entirely and no acknowledgement is
            // sent.
            if (client.LocalPlayer == null || AIManagerClient.instance == null || AIManager.activeManager != AIManagerClient.instance)
            {
                return;
            }
            MsgDataHolder data = client.LocalPlayer.data;
            BitReader br = client.SyncBr;
            br.ReadNetworkWriter(msg.reader);
            data.reliableSnapshotMsg.Deserialize(br);
            AIManagerClient.instance.ProcessReliableSnapshot(ref data.reliableSnapshotMsg);
            client.SyncNetWriter.StartMessage(MsgType.ReliableSnapshot);
            // The acknowledgement carries the same packetID and is sent reliably.
            client.SyncNetWriter.Write(data.reliableSnapshotMsg.packetID);
            client.SendWriter(serverID, client.SyncNetWriter, EP2PSend.k_EP2PSendReliable);
        }
    }
}
