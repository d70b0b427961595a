using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// The host's side. Its own player connects through the loopback like any other and gets net id
    /// 0; a joining lobby member gets the lowest free id from 1 while the lobby's member limit allows.
    /// Every tick it sends each client a snapshot of time, weather, the other players, the locker
    /// places and its NPCs, and, at most every ReliableInterval, the NPCs to spawn reliably.
    /// </summary>
    public class SteamP2PServer : SteamP2PManager
    {
        public static SteamP2PServer instance;

        const float ReliableInterval = 0.25f;
        const uint MaxNetId = 15;

        public SteamP2PServer()
        {
            instance = this;
        }

        protected override bool IsServer { get { return true; } }

        protected override bool Accepts(CSteamID sender, byte msgType)
        {
            return msgType == MsgType.Connect || Peers.ContainsKey(sender);
        }

        [MessageHandler(MessageHandlerAttribute.SafetyLevel.NotSafe)]
        public static void OnServerConnectMsg(SteamNetworkMessage msg)
        {
            instance.AcceptPlayer(msg.sender);
        }

        /// <summary>
        /// Main thread. The host's own player enters the city at once. Anyone else must be in the
        /// lobby, the host in the game and a place free; then it is spawned and told about everyone,
        /// and everyone about it.
        /// </summary>
        void AcceptPlayer(CSteamID sender)
        {
            if (Peers.ContainsKey(sender))
            {
                return;
            }
            SteamGameManager game = SteamGameManager.Instance;
            Vector3 position;
            Quaternion rotation;
            game.GetSpawnPoint(out position, out rotation);
            if (sender == localID)
            {
                SpawnPlayer(sender, new SteamNetId(0), position, rotation);
                game.EnterCity();
                return;
            }
            if (LocalPlayer == null || !game.InTheGame() || !IsLobbyMember(game.LobbyId, sender))
            {
                return;
            }
            List<SteamNetworkPlayer> others = NonLocalPlayers;
            if (others.Count + 1 >= Mathf.Max(SteamMatchmaking.GetLobbyMemberLimit(game.LobbyId), 1) || others.Count + 1 > MaxNetId)
            {
                return;
            }
            SteamNetworkPlayer player = SpawnPlayer(sender, FreeNetId(), position, rotation);
            float rotationY = rotation.eulerAngles.y;
            List<SteamNetworkPlayer> existing = new List<SteamNetworkPlayer>();
            List<Vector3> positions = new List<Vector3>();
            List<float> rotations = new List<float>();
            for (int i = -1; i < others.Count; i++)
            {
                SteamNetworkPlayer other = i < 0 ? LocalPlayer : others[i];
                existing.Add(other);
                positions.Add(other.transform.position);
                rotations.Add(other.transform.eulerAngles.y);
            }
            int gameMinutes = GameTime.gameMinutes;
            int weather = UniStormWeatherSystem_C.instance != null ? UniStormWeatherSystem_C.instance.weatherForecaster : 0;
            lock (AsyncOperationsQueue)
            {
                AsyncOperationsQueue.Enqueue(() =>
                {
                    for (int i = 0; i < existing.Count; i++)
                    {
                        WriteSpawn(NetWriter, existing[i], positions[i], rotations[i]);
                        SendWriter(player.ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);
                        if (existing[i] != LocalPlayer)
                        {
                            WriteSpawn(NetWriter, player, position, rotationY);
                            SendWriter(existing[i].ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);
                        }
                    }
                    WriteSpawn(NetWriter, player, position, rotationY);
                    NetWriter.Write((uint)gameMinutes);
                    NetWriter.Write((byte)weather);
                    AsyncBw.Write(NetSyncManagerHideout.Instance != null);
                    if (NetSyncManagerHideout.Instance != null)
                    {
                        NetSyncManagerHideout.SerializeAllHideouts(AsyncBw);
                    }
                    AsyncBw.WriteToNetworkWriter(NetWriter);
                    SendWriter(player.ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);
                });
            }
        }

        /// <summary>
        /// Net id, owner, position and rotation of a player. The one sent to its own owner goes on
        /// with the game minutes, the weather and a bit block holding the hideouts.
        /// </summary>
        static void WriteSpawn(SteamNetworkWriter writer, SteamNetworkPlayer player, Vector3 position, float rotationY)
        {
            writer.StartMessage(MsgType.SpawnPlayer);
            writer.Write(player.netId);
            writer.Write(player.ownerId.m_SteamID);
            writer.Write(position.x);
            writer.Write(position.y);
            writer.Write(position.z);
            writer.Write(rotationY);
        }

        static bool IsLobbyMember(CSteamID lobby, CSteamID user)
        {
            int count = SteamMatchmaking.GetNumLobbyMembers(lobby);
            for (int i = 0; i < count; i++)
            {
                if (SteamMatchmaking.GetLobbyMemberByIndex(lobby, i) == user)
                {
                    return true;
                }
            }
            return false;
        }

        SteamNetId FreeNetId()
        {
            for (uint id = 1; ; id++)
            {
                if (GetPlayerValue(new SteamNetId(id)) == null)
                {
                    return new SteamNetId(id);
                }
            }
        }

        /// <summary>
        /// Main thread: takes the state that only the main thread may read, moves the NPCs, and
        /// leaves building and sending the snapshots to the network thread.
        /// </summary>
        protected override void Tick()
        {
            if (LocalPlayer == null)
            {
                return;
            }
            LocalPlayer.UpdateLocalSnapshot();
            // This tick's players, the ones the NPC sync's input holds: one who leaves before the network thread
            // sends gets this snapshot still (its counters reset with the others').
            List<SteamNetworkPlayer> players = NonLocalPlayers;
            bool syncNPC = AIManagerServer.instance != null && AIManager.activeManager == AIManagerServer.instance;
            if (syncNPC)
            {
                AIManagerServer.instance.NextTickSync();
            }
            float time = Time.time;
            uint gameMinutes = (uint)GameTime.gameMinutes;
            uint gameSeconds = (uint)GameTime.gameSeconds;
            uint weather = UniStormWeatherSystem_C.instance != null ? (uint)UniStormWeatherSystem_C.instance.weatherForecaster : 0u;
            tickPending = true;
            lock (AsyncOperationsQueue)
            {
                AsyncOperationsQueue.Enqueue(() => { try { SendSnapshots(players, time, gameMinutes, gameSeconds, weather, syncNPC); } finally { tickPending = false; } });
            }
        }

        void SendSnapshots(List<SteamNetworkPlayer> players, float time, uint gameMinutes, uint gameSeconds, uint weather, bool syncNPC)
        {
            uint packetID = actualPacketID;
            for (int i = 0; i < players.Count; i++)
            {
                MsgDataHolder data = players[i].data;
                data.snapshotMsg.npcCount = 0;
                data.snapshotMsg.npcDeltaCount = 0;
                data.snapshotMsg.deleteCount = 0;
                data.reliableSnapshotMsg.npcSpawnCount = 0;
                data.reliableSnapshotTick = time - data.lastReliableTick >= ReliableInterval;
                // Confirmations travel as 8-bit distances back from the packet id.
                data.confirmedReliablePacketsForClient.RemoveAll(id => packetID - id > 255);
                // So does the NPC deltas' base (previousPacketID): one further back (a client whose frames stood still
                // confirms none) would wrap, so it is the snapshot 255 back, which the client, taking the snapshots in
                // order, holds by then. No NPC is spawned for it meanwhile: taking its backlog in one frame, it would
                // spawn a slot again before the queued destroy of the slot's deletion ran, which then took the new NPC.
                if (packetID - data.lastConfirmedNPCTransforms.packetID > 255)
                {
                    Confirm(data, packetID - 255);
                    data.reliableSnapshotTick = false;
                }
            }
            if (syncNPC)
            {
                AIManagerServer.instance.NextTick();
            }
            for (int i = 0; i < players.Count; i++)
            {
                SteamNetworkPlayer player = players[i];
                MsgDataHolder data = player.data;
                data.snapshotMsg.packetID = packetID;
                data.snapshotMsg.previousPacketID = data.lastConfirmedNPCTransforms.packetID;
                data.snapshotMsg.gameMinutes = gameMinutes;
                data.snapshotMsg.gameSeconds = gameSeconds;
                data.snapshotMsg.weatherType = weather;
                WritePlayers(player);
                WriteLockers(player);

                NetWriter.StartMessage(MsgType.Snapshot);
                data.snapshotMsg.Serialize(AsyncBw);
                AsyncBw.WriteToNetworkWriter(NetWriter);
                SendWriter(player.ownerId, NetWriter, EP2PSend.k_EP2PSendUnreliable);

                if (data.reliableSnapshotTick)
                {
                    data.lastReliableTick = time;
                    if (data.reliableSnapshotMsg.npcSpawnCount > 0)
                    {
                        data.reliableSnapshotMsg.packetID = packetID;
                        NetWriter.StartMessage(MsgType.ReliableSnapshot);
                        data.reliableSnapshotMsg.Serialize(AsyncBw);
                        AsyncBw.WriteToNetworkWriter(NetWriter);
                        SendWriter(player.ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);
                    }
                }
            }
            // What the players reported has now gone out to the others.
            LocalPlayer.data.clientSnapshotMsg.hideoutRotationDirty = false;
            LocalPlayer.data.clientSnapshotMsg.lockerIndexDirty = false;
            for (int i = 0; i < players.Count; i++)
            {
                players[i].data.clientSnapshotMsg.hideoutRotationDirty = false;
                players[i].data.clientSnapshotMsg.lockerIndexDirty = false;
            }
            actualPacketID = (packetID + 1) & 0xFFFFFF;
        }

        /// <summary>
        /// Every player but the receiver, the host first.
        /// </summary>
        void WritePlayers(SteamNetworkPlayer receiver)
        {
            List<SteamNetworkPlayer> players = NonLocalPlayers;
            int count = 0;
            for (int i = -1; i < players.Count; i++)
            {
                SteamNetworkPlayer player = i < 0 ? LocalPlayer : players[i];
                if (player == receiver)
                {
                    continue;
                }
                if (receiver.data.snapshotMsg.players.Length <= count)
                {
                    Array.Resize(ref receiver.data.snapshotMsg.players, count + 1);
                }
                receiver.data.snapshotMsg.players[count].netId = player.netId;
                receiver.data.snapshotMsg.players[count].snapshot = player.GetLatestSnapshot();
                receiver.data.snapshotMsg.players[count].hideoutRotationDirty = player.data.clientSnapshotMsg.hideoutRotationDirty;
                receiver.data.snapshotMsg.players[count].hideoutRotationY = player.data.clientSnapshotMsg.hideoutRotationY;
                count++;
            }
            receiver.data.snapshotMsg.playersCount = count;
        }

        /// <summary>
        /// Where the others searching the receiver's locker stand, and the warnings they just gave.
        /// </summary>
        void WriteLockers(SteamNetworkPlayer receiver)
        {
            MsgDataHolder data = receiver.data;
            data.snapshotMsg.lockerCount = 0;
            if (data.myLockerID == 0)
            {
                return;
            }
            List<SteamNetworkPlayer> players = NonLocalPlayers;
            for (int i = -1; i < players.Count; i++)
            {
                SteamNetworkPlayer player = i < 0 ? LocalPlayer : players[i];
                if (player == receiver || player.data.myLockerID != data.myLockerID)
                {
                    continue;
                }
                AddLocker(data, player.netId, player.data.myLockerIndex, false);
                ClientSnapshotMsg reported = player.data.clientSnapshotMsg;
                if (reported.lockerIndexDirty && reported.warning)
                {
                    AddLocker(data, player.netId, reported.lockerIndex, true);
                }
            }
        }

        static void AddLocker(MsgDataHolder data, SteamNetId netId, uint lockerIndex, bool warning)
        {
            List<LockerIndexMsg> lockers = data.snapshotMsg.lockers;
            if (data.snapshotMsg.lockerCount >= lockers.Count)
            {
                lockers.Add(new LockerIndexMsg());
            }
            LockerIndexMsg msg = lockers[data.snapshotMsg.lockerCount++];
            msg.netId = netId;
            msg.lockerIndex = lockerIndex;
            msg.warning = warning;
        }

        /// <summary>
        /// A client's state: its player, the last snapshot it got, where it stands in a locker and
        /// how it turns a hideout item.
        /// </summary>
        [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
        public static void OnServerSnapshotMsg(SteamNetworkMessage msg)
        {
            SteamP2PServer server = instance;
            SteamNetworkPlayer player = server.Peers[msg.sender];
            MsgDataHolder data = player.data;
            BitReader br = server.AsyncBr;
            br.ReadNetworkWriter(msg.reader);
            ClientSnapshotMsg snapshot = data.clientSnapshotMsg;
            snapshot.Deserialize(br);
            bool newer = snapshot.packetID > data.lastClientPacketId;
            if (newer)
            {
                data.lastClientPacketId = snapshot.packetID;
            }
            if (snapshot.confirmedPacketIdDirty)
            {
                Confirm(data, snapshot.confirmedPacketId);
            }
            if (snapshot.playerDirty && newer)
            {
                player.SetLatestSnapshot(snapshot.snapshot);
            }
            if (snapshot.lockerIndexDirty && !snapshot.warning && NetSyncManagerLocker.Instance != null)
            {
                NetSyncManagerLocker.Instance.ChangePlayerLockerIndex(player, snapshot.lockerIndex);
            }
            if (snapshot.hideoutRotationDirty)
            {
                float rotationY = snapshot.hideoutRotationY;
                lock (server.SyncOperationsQueue)
                {
                    server.SyncOperationsQueue.Enqueue(() => ApplyHideoutRotation(player, rotationY));
                }
            }
        }

        /// <summary>
        /// The client has the snapshot packetID (or will have, one 255 back: SendSnapshots): its NPC transforms
        /// become the base of the next deltas, and the spawn confirmations it carried need not be repeated.
        /// </summary>
        static void Confirm(MsgDataHolder data, uint packetID)
        {
            if (data.npcTransformBuffer == null || packetID <= data.lastConfirmedNPCTransforms.packetID)
            {
                return;
            }
            NPCSyncTransforms[] buffer = data.npcTransformBuffer.buffer;
            for (int i = 0; i < buffer.Length; i++)
            {
                if (buffer[i].packetID != packetID)
                {
                    continue;
                }
                NPCSyncTransforms confirmed = data.lastConfirmedNPCTransforms;
                confirmed.packetID = packetID;
                confirmed.positions.Clear();
                confirmed.positions.AddRange(buffer[i].positions);
                confirmed.rotationsY.Clear();
                confirmed.rotationsY.AddRange(buffer[i].rotationsY);
                confirmed.confirmedReliablePackets = buffer[i].confirmedReliablePackets;
                for (int j = 0; j < confirmed.confirmedReliablePackets.Length; j++)
                {
                    data.confirmedReliablePacketsForClient.Remove(confirmed.confirmedReliablePackets[j]);
                }
                return;
            }
        }

        /// <summary>
        /// A client got the reliable snapshot of that id and spawned its NPCs.
        /// </summary>
        [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
        public static void OnServerReliableSnapshotMsg(SteamNetworkMessage msg)
        {
            uint packetID = msg.reader.ReadUInt32();
            MsgDataHolder data = instance.Peers[msg.sender].data;
            data.confirmedReliablePacketsForServer.Add(packetID);
            data.confirmedReliablePacketsForClient.Add(packetID);
        }
    }
}
