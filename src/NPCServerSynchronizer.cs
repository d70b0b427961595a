/*
 * Runs one server tick of NPC interest management. For every NPC slot and every remote player it
 * uses distance and the per-player state in NPCSyncCollection to decide whether to spawn the NPC
 * through the reliable snapshot, send a position and rotation delta, or send a delete, and it
 * writes the result into that player's snapshot messages. OnNextTick must run PreProcess, Process
 * and PostProcess in that order: PreProcess stamps and clears the current NPCSyncTransforms buffer
 * item, processing appends the transforms the client is expected to rebuild, and PostProcess
 * advances the buffer. State changes wait for acknowledgements carried as confirmed packet IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;



public class NPCServerSynchronizer
{
    /// <summary>
    /// Input the caller fills each tick. NPCs come in slot order and end at the first entry with a
    /// null position. Player entry 0 only decides whether an NPC stays in use and never receives
    /// messages.
    /// </summary>
    public struct InputData
    {
        public NPCInputData[] npcs;
        public PlayerInputData[] players;
    }
    public struct NPCInputData
    {
        /// <summary>
        /// Null marks the end of the valid NPC entries for this tick.
        /// </summary>
        public Vector3? position;
        public float rotY;
        /// <summary>
        /// index is the net sync slot, used to index every player's NPC states and sent as the slot
        /// index; id is sent in the spawn message.
        /// </summary>
        public int index;
        public int id;
    }
    public struct PlayerInputData
    {
        public SteamNetworkPlayer identity;
        public Vector3 position;
    }

    public InputData input;

    public NPCServerSynchronizer(int npcCount, int playerCount)
    {
        input.npcs = new NPCInputData[npcCount];
        input.players = new PlayerInputData[playerCount];
    }

    /// <summary>
    /// Grows the arrays when more NPCs or players are needed but never shrinks them.
    /// </summary>
    public void OnStart(int npcCount, int playerCount)
    {
        if (input.npcs.Length < npcCount)
        {
            Array.Resize(ref input.npcs, npcCount);
        }
        if (input.players.Length < playerCount)
        {
            Array.Resize(ref input.players, playerCount);
        }
    }

    public void OnNextTick()
    {
        PreProcess();
        Process();
        PostProcess();
    }

    private void PreProcess()
    {
        for (int i = 0; i < Steamworks.SteamP2PServer.instance.NonLocalPlayers.Count; i++)
        {
            SteamNetworkPlayer player = Steamworks.SteamP2PServer.instance.NonLocalPlayers[i];

            // Reliable packets the client has acknowledged turn creating NPCs into created ones
            // before this tick's decisions read the states.
            if (player.data.confirmedReliablePacketsForServer.Count > 0)
            {
                UpdateNPCCollection(player.data, i + 1);
            }

            // Processing appends to this item, so its lists are emptied and its packet ID stamped
            // before ProcessNpc runs.
            NPCSyncTransforms transformData = player.data.npcTransformBuffer.GetActualItem();
            transformData.packetID = SteamP2PManager.actualPacketID;
            transformData.positions.Clear();
            transformData.rotationsY.Clear();

            // The item records which reliable packets this snapshot confirms to the client, or an
            // empty array when there are none; a new empty array is allocated only if the item
            // still held entries. ProcessNpcData later searches
            // lastConfirmedNPCTransforms.confirmedReliablePackets for an NPC's creation packet ID.
            if (AddRecievedConfirmation(player.data))
            {
                transformData.confirmedReliablePackets = player.data.snapshotMsg.confirmedReliablePackets.ToArray();
            }
            else if (transformData.confirmedReliablePackets.Length > 0)
            {
                transformData.confirmedReliablePackets = new uint[0];
            }
        }
    }
    private void Process()
    {
        ProcessNpc();
    }
    private void PostProcess()
    {
        for (int j = 0; j < SteamP2PServer.instance.NonLocalPlayers.Count; j++)
        {
            SteamNetworkPlayer player = SteamP2PServer.instance.NonLocalPlayers[j];
            // Moves each player's buffer on to a fresh item once this tick's transforms are
            // recorded.
            player.data.npcTransformBuffer.Next();
        }
    }

    private void UpdateNPCCollection(MsgDataHolder data, int playerIndex)
    {
        // A creating state becomes created when its changedDuringPacketID is among the
        // acknowledged packets: creating with ID 41 and confirmations [40, 41] gives created. The
        // list is cleared afterwards, so each acknowledgement is used only once.
        for (int i = 0; i < data.npcCollection.states.Count; i++)
        {
            NPCSyncCollection.State state = data.npcCollection.states[i];
            for (int j = 0; j < data.confirmedReliablePacketsForServer.Count; j++)
            {
                if (state.changedDuringPacketID == null)
                {
                    continue;
                }
                if (state.changedDuringPacketID.Value == data.confirmedReliablePacketsForServer[j] && state.state == NPCSyncCollection.State.NPCState.creating)
                {
                    data.npcCollection.states[i].state = NPCSyncCollection.State.NPCState.created;
                }
            }
        }

        data.confirmedReliablePacketsForServer.Clear();
    }

    private bool AddRecievedConfirmation(MsgDataHolder data)
    {
        // Copies every client confirmation into the snapshot and returns true if there was at
        // least one; the source list is not cleared here.
        data.snapshotMsg.confirmedReliablePackets.Clear();
        bool hasNPCData = false;
        for (int i = 0; i < data.confirmedReliablePacketsForClient.Count; i++)
        {
            data.snapshotMsg.confirmedReliablePackets.Add(data.confirmedReliablePacketsForClient[i]);
            hasNPCData = true;
        }

        return hasNPCData;
    }

    private void ProcessNpc()
    {
        for (int i = 0; i < input.npcs.Length; i++)
        {
            // The first null position ends the scan, and any later entries are ignored even if
            // set.
            if (input.npcs[i].position == null)
            {
                break;
            }

            ProcessNpcData(ref input.npcs[i].position, input.npcs[i].index, i);
        }

        // Sorted once, after every slot released this tick has been added.
        AIManagerServer.instance.freeSyncSlots.Sort();
    }
    private void ProcessNpcData(ref Vector3? position, int netNpcIndex, int localIndex)
    {
        // inUse keeps the slot if any player needs the NPC. Any pending delete or abort clears
        // releaseNPCIndex, so the slot is not freed before the client acknowledges the change.
        bool inUse = false, releaseNPCIndex = true;

        // These are squared distances: 8100 is 90 units and 3600 is 60. The NPC stays in use when
        // it is in an active cluster or within 90 units of player 0.
        if (InsideOfActiveCluster(localIndex) || (position.Value - input.players[0].position).sqrMagnitude < 8100f)
        {
            inUse = true;
        }

        for (int playerIndex = 1; playerIndex < input.players.Length; playerIndex++)
        {
            if (input.players[playerIndex].identity == null)
            {
                continue;
            }
            SteamNetworkPlayer player = input.players[playerIndex].identity;

            // Grows the state list until netNpcIndex is valid: with 3 states and netNpcIndex 5,
            // three new unknown states bring the count to 6.
            if (netNpcIndex + 1 >= player.data.npcCollection.states.Count)
            {
                for (int i = (netNpcIndex + 1) - player.data.npcCollection.states.Count; i > 0; i--)
                {
                    player.data.npcCollection.states.Add(new NPCSyncCollection.State());
                }
            }

            NPCSyncCollection.State.NPCState state = player.data.npcCollection.states[netNpcIndex].state;

            float distance = (position.Value - input.players[playerIndex].position).sqrMagnitude;

            // Spawning needs the NPC within 60 units, while syncing continues out to 90. A
            // creating NPC matches no case here, so nothing is sent for it until
            // UpdateNPCCollection turns it into created.
            if (distance < 8100f)
            {
                //Inside of the sync distance

                switch (state)
                {
                    case NPCSyncCollection.State.NPCState.unknown:
                        if (distance < 3600f)
                        {
                            // This fails outside reliable ticks or once 30 spawns are queued; the
                            // state then stays unknown and the spawn is tried again next tick.
                            if (TryToWriteToCreateMsg(player, localIndex))
                            {
                                inUse = true;
                                player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.creating;
                                player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = SteamP2PManager.actualPacketID;

                                player.data.npcCollection.states[netNpcIndex].baseTransform = new NPCSyncCollection.State.BaseTransform();
                                // The base is the spawn position rounded to hundredths, with the
                                // rotation truncated to whole degrees. Deltas are measured from it
                                // until transforms confirming the spawn packet come back.
                                player.data.npcCollection.states[netNpcIndex].baseTransform.basePosition.Set(ReducedPrecision(position.Value.x), ReducedPrecision(position.Value.y), ReducedPrecision(position.Value.z));
                                player.data.npcCollection.states[netNpcIndex].baseTransform.baseRotY = (int)input.npcs[localIndex].rotY;
                            }
                        }
                        break;
                    case NPCSyncCollection.State.NPCState.known:
                    case NPCSyncCollection.State.NPCState.created:
                        // created lasts one tick only and turns into known here.
                        if (state == NPCSyncCollection.State.NPCState.created)
                        {
                            state = NPCSyncCollection.State.NPCState.known;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.known;
                        }

                        inUse = true;
                        if (player.data.npcCollection.states[netNpcIndex].baseTransform != null)
                        {
                            bool creationConfirmed = false;
                            // When the last confirmed transforms carry the creation packet ID, the
                            // client had the spawn. The base is then dropped, and from now on
                            // deltas come from the confirmed transforms.
                            for (int i = 0; i < player.data.lastConfirmedNPCTransforms.confirmedReliablePackets.Length; i++)
                            {
                                if (player.data.lastConfirmedNPCTransforms.confirmedReliablePackets[i] == player.data.npcCollection.states[netNpcIndex].changedDuringPacketID)
                                {
                                    player.data.npcCollection.states[netNpcIndex].baseTransform = null;
                                    player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = null;
                                    creationConfirmed = true;
                                }
                            }

                            if (creationConfirmed)
                            {
                                CalculateAndWriteDelta(playerIndex, localIndex, distance);
                            }
                            else
                            {
                                CalculateAndWriteDeltaFromStartPosition(playerIndex, localIndex, netNpcIndex, distance);
                            }
                        }
                        else
                        {
                            //Delta Transport -> diff from last confirmed transform
                            CalculateAndWriteDelta(playerIndex, localIndex, distance);
                        }
                        break;
                    case NPCSyncCollection.State.NPCState.deleting:
                        inUse = true;
                        releaseNPCIndex = false;
                        // Once the client has confirmed a packet at or after the one that sent the
                        // delete, the state returns to unknown and the NPC can be spawned again;
                        // until then the delete is resent every tick.
                        if (player.data.npcCollection.states[netNpcIndex].changedDuringPacketID != null && player.data.lastConfirmedNPCTransforms.packetID >= player.data.npcCollection.states[netNpcIndex].changedDuringPacketID)
                        {
                            player.data.npcCollection.states[netNpcIndex].baseTransform = null;
                            player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = null;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.unknown;
                        }
                        else
                        {
                            DeleteNPC(player, netNpcIndex);
                        }
                        break;
                    case NPCSyncCollection.State.NPCState.createAborting:
                        inUse = true;
                        releaseNPCIndex = false;
                        if (player.data.npcCollection.states[netNpcIndex].changedDuringPacketID != null && player.data.lastConfirmedNPCTransforms.packetID >= player.data.npcCollection.states[netNpcIndex].changedDuringPacketID)
                        {
                            player.data.npcCollection.states[netNpcIndex].baseTransform = null;
                            player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = null;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.unknown;
                        }
                        else
                        {
                            AbortNPCCreation(player, netNpcIndex);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                //Outside of the sync distance
                switch (state)
                {
                    case NPCSyncCollection.State.NPCState.unknown:
                        if (player.data.npcCollection.states[netNpcIndex].baseTransform == null)
                        {
                            // An unknown NPC out of range needs nothing, and continue moves on to
                            // the next player.
                            continue;
                        }
                        break;
                    case NPCSyncCollection.State.NPCState.deleting:
                        if (player.data.npcCollection.states[netNpcIndex].changedDuringPacketID != null && player.data.lastConfirmedNPCTransforms.packetID >= player.data.npcCollection.states[netNpcIndex].changedDuringPacketID)
                        {
                            player.data.npcCollection.states[netNpcIndex].baseTransform = null;
                            player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = null;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.unknown;
                        }
                        else
                        {
                            releaseNPCIndex = false;
                            DeleteNPC(player, netNpcIndex);
                        }
                        break;
                    case NPCSyncCollection.State.NPCState.creating:
                    case NPCSyncCollection.State.NPCState.created:
                    case NPCSyncCollection.State.NPCState.known:
                        // A known NPC with no base is fully confirmed, so it gets a delete, which
                        // advances the delta cursor. Creating, created, or still unconfirmed known
                        // NPCs get an abort instead.
                        if (state == NPCSyncCollection.State.NPCState.known && player.data.npcCollection.states[netNpcIndex].baseTransform == null)
                        {
                            releaseNPCIndex = false;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.deleting;
                            player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = SteamP2PManager.actualPacketID;
                            DeleteNPC(player, netNpcIndex);
                            break;
                        }
                        releaseNPCIndex = false;
                        player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.createAborting;
                        player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = SteamP2PManager.actualPacketID;
                        AbortNPCCreation(player, netNpcIndex);
                        break;
                    case NPCSyncCollection.State.NPCState.createAborting:
                        // As inside range: a confirmed abort returns the state to unknown;
                        // otherwise the abort is resent.
                        if (player.data.npcCollection.states[netNpcIndex].changedDuringPacketID != null && player.data.lastConfirmedNPCTransforms.packetID >= player.data.npcCollection.states[netNpcIndex].changedDuringPacketID.Value)
                        {
                            player.data.npcCollection.states[netNpcIndex].baseTransform = null;
                            player.data.npcCollection.states[netNpcIndex].changedDuringPacketID = null;
                            player.data.npcCollection.states[netNpcIndex].state = NPCSyncCollection.State.NPCState.unknown;
                        }
                        else
                        {
                            AbortNPCCreation(player, netNpcIndex);
                            releaseNPCIndex = false;
                        }
                        break;
                    default:
                        break;
                }

            }
        }
        // The slot goes back to AIManagerServer only when no player keeps the NPC and no delete or
        // abort is pending.
        if (!inUse && releaseNPCIndex)
        {
            AIManagerServer.instance.unreachableAI.Add(localIndex);
            AIManagerServer.instance.freeSyncSlots.Add(netNpcIndex);
        }
    }

    /// <summary>
    /// Used while the spawn is still unconfirmed, so the delta is taken from the base transform,
    /// and npcDeltaCount is not advanced.
    /// </summary>
    private void CalculateAndWriteDeltaFromStartPosition(int playerIndex, int inputIndex, int npcIndex, float distance)
    {
        SteamNetworkPlayer player = input.players[playerIndex].identity;

        Vector3 actualPosition = input.npcs[inputIndex].position.Value;
        float actualRotationY = input.npcs[inputIndex].rotY;

        Vector3 deltaPosition = (actualPosition - player.data.npcCollection.states[npcIndex].baseTransform.basePosition);
        // mergedPosition is what the client should hold after applying the delta rounded to
        // hundredths; the buffer item keeps it as a future confirmed transform.
        Vector3 mergedPosition = player.data.npcCollection.states[npcIndex].baseTransform.basePosition + DeltaVectorWithReducedPrecision(deltaPosition);

        float deltaRotationY = (actualRotationY - player.data.npcCollection.states[npcIndex].baseTransform.baseRotY);

        // One wrap step keeps the rotation delta within about -360 to 360: with base 300 and
        // actual -100, -400 becomes -40, and the merged rotation is 300 + -40 = 260.
        if (deltaRotationY < -360f)
        {
            deltaRotationY += 360f;
        }
        if (deltaRotationY > 360f)
        {
            deltaRotationY -= 360f;
        }
        float mergedlastConfirmedRotationY = player.data.npcCollection.states[npcIndex].baseTransform.baseRotY + IntegralReducedPrecision(deltaRotationY);
        if (mergedlastConfirmedRotationY < -360f)
        {
            mergedlastConfirmedRotationY += 360f;
        }
        if (mergedlastConfirmedRotationY > 360f)
        {
            mergedlastConfirmedRotationY -= 360f;
        }

        // The unrounded delta goes into the snapshot, while the buffer keeps the rounded merged
        // value.
        this.CheckForSpace(player.data.snapshotMsg.npc, player.data.snapshotMsg.npcCount);
        player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].position = deltaPosition;
        player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].rotY = deltaRotationY;
        player.data.npcTransformBuffer.GetActualItem().positions.Add(mergedPosition);
        player.data.npcTransformBuffer.GetActualItem().rotationsY.Add(mergedlastConfirmedRotationY);
        player.data.snapshotMsg.npcCount++;
    }
    /// <summary>
    /// Deltas here are relative to the entry at npcDeltaCount in the last confirmed transforms, so
    /// NPCs must be visited in the same slot order as when that list was built. Each written entry
    /// advances both counters.
    /// </summary>
    private void CalculateAndWriteDelta(int playerIndex, int inputIndex, float distance)
    {
        SteamNetworkPlayer player = input.players[playerIndex].identity;

        Vector3 actualPosition = input.npcs[inputIndex].position.Value;
        float actualRotationY = input.npcs[inputIndex].rotY;

        // A zero delta takes the place of the real one whenever WriteDeltaZero decides the NPC is
        // far.
        if (!WriteDeltaZero(player, ref playerIndex, ref distance))
        {
            this.CheckForSpace(player.data.snapshotMsg.npc, player.data.snapshotMsg.npcCount);

            Vector3 deltaPosition = (actualPosition - player.data.lastConfirmedNPCTransforms.positions[player.data.snapshotMsg.npcDeltaCount]);
            Vector3 mergedPosition = player.data.lastConfirmedNPCTransforms.positions[player.data.snapshotMsg.npcDeltaCount] + DeltaVectorWithReducedPrecision(deltaPosition);

            float deltaRotationY = (actualRotationY - player.data.lastConfirmedNPCTransforms.rotationsY[player.data.snapshotMsg.npcDeltaCount]);
            if (deltaRotationY < -360f)
            {
                deltaRotationY += 360f;
            }
            if (deltaRotationY > 360f)
            {
                deltaRotationY -= 360f;
            }
            float mergedlastConfirmedRotationY = player.data.lastConfirmedNPCTransforms.rotationsY[player.data.snapshotMsg.npcDeltaCount] + IntegralReducedPrecision(deltaRotationY);
            if (mergedlastConfirmedRotationY < -360f)
            {
                mergedlastConfirmedRotationY += 360f;
            }
            if (mergedlastConfirmedRotationY > 360f)
            {
                mergedlastConfirmedRotationY -= 360f;
            }


            player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].position = deltaPosition;
            player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].rotY = deltaRotationY;
            player.data.npcTransformBuffer.GetActualItem().positions.Add(mergedPosition);
            player.data.npcTransformBuffer.GetActualItem().rotationsY.Add(mergedlastConfirmedRotationY);

            player.data.snapshotMsg.npcCount++;
            player.data.snapshotMsg.npcDeltaCount++;
        }
    }
    private bool WriteDeltaZero(SteamNetworkPlayer player, ref int playerIndex, ref float distance)
    {
        // A zero delta is sent only when both the NPC's current position and its last confirmed
        // position are more than 60 units from the player. The last confirmed transform is then
        // repeated, so NPCs between 60 and 90 units get no update.
        bool writeDeltaZero = false;
        if (distance > 3600f)
        {
            if ((input.players[playerIndex].position - player.data.lastConfirmedNPCTransforms.positions[player.data.snapshotMsg.npcDeltaCount]).sqrMagnitude > 3600f)
            {
                writeDeltaZero = true;
            }
        }

        if (writeDeltaZero)
        {
            this.CheckForSpace(player.data.snapshotMsg.npc, player.data.snapshotMsg.npcCount);
            player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].position = Vector3.zero;
            player.data.snapshotMsg.npc[player.data.snapshotMsg.npcCount].rotY = 0f;
            player.data.npcTransformBuffer.GetActualItem().positions.Add(player.data.lastConfirmedNPCTransforms.positions[player.data.snapshotMsg.npcDeltaCount]);
            player.data.npcTransformBuffer.GetActualItem().rotationsY.Add(player.data.lastConfirmedNPCTransforms.rotationsY[player.data.snapshotMsg.npcDeltaCount]);

            player.data.snapshotMsg.npcCount++;
            player.data.snapshotMsg.npcDeltaCount++;

            return true;
        }

        return false;
    }

    private void AbortNPCCreation(SteamNetworkPlayer player, int inputIndex)
    {
        // Sends only the delete entry, without touching npcDeltaCount.
        WriteDeleteToSnapshot(player, inputIndex);
    }
    /// <summary>
    /// Besides the delete entry, advances npcDeltaCount past the deleted NPC's place in the last
    /// confirmed lists.
    /// </summary>
    private void DeleteNPC(SteamNetworkPlayer player, int inputIndex)
    {
        WriteDeleteToSnapshot(player, inputIndex);
        player.data.snapshotMsg.npcDeltaCount++;
    }

    private void WriteDeleteToSnapshot(SteamNetworkPlayer player, int inputIndex)
    {
        this.CheckForSpace(player.data.snapshotMsg.delete, player.data.snapshotMsg.deleteCount);
        // The slot is whatever the caller passes; ProcessNpcData passes netNpcIndex.
        player.data.snapshotMsg.delete[player.data.snapshotMsg.deleteCount].slotIndex = (uint)inputIndex;
        player.data.snapshotMsg.deleteCount++;
    }
    private bool TryToWriteToCreateMsg(SteamNetworkPlayer player, int inputIndex)
    {
        // Spawns go only into the reliable snapshot, only on ticks where one is being built, and
        // at most 30 per message.
        if (!player.data.reliableSnapshotTick)
        {
            return false;
        }

        if (player.data.reliableSnapshotMsg.npcSpawnCount < 30)
        {
            this.CheckForSpace(player.data.reliableSnapshotMsg.npcSpawn, player.data.reliableSnapshotMsg.npcSpawnCount);
            player.data.reliableSnapshotMsg.npcSpawn[player.data.reliableSnapshotMsg.npcSpawnCount].slotIndex = input.npcs[inputIndex].index;
            player.data.reliableSnapshotMsg.npcSpawn[player.data.reliableSnapshotMsg.npcSpawnCount].npcID = input.npcs[inputIndex].id;
            player.data.reliableSnapshotMsg.npcSpawn[player.data.reliableSnapshotMsg.npcSpawnCount].position = input.npcs[inputIndex].position.Value;
            player.data.reliableSnapshotMsg.npcSpawn[player.data.reliableSnapshotMsg.npcSpawnCount].rotY = input.npcs[inputIndex].rotY;
            player.data.reliableSnapshotMsg.npcSpawnCount++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds one default element when count reaches the end, so lists reused across ticks only grow.
    /// count must not exceed list.Count, and existing entries are overwritten.
    /// </summary>
    private void CheckForSpace<T>(List<T> list, int count) where T : new()
    {
        if (count >= list.Count)
        {
            list.Add(new T());
        }
    }

    private Vector3 DeltaVectorWithReducedPrecision(Vector3 position)
    {
        return new Vector3(ReducedPrecision(position.x), ReducedPrecision(position.y), ReducedPrecision(position.z));
    }

    private float ReducedPrecision(float value)
    {
        // Rounds to two decimals using Math.Round's default round-to-even midpoint rule, then
        // scales by 100 and truncates: 1.234 becomes 1.23.
        return (int)(Math.Round(value, 2) * 100) / 100f;
    }

    private float IntegralReducedPrecision(float value)
    {
        // Truncates toward zero: 340.7 becomes 340 and -40.9 becomes -40.
        int intDelta = (int)(value);
        return intDelta;
    }
    private bool InsideOfActiveCluster(int index)
    {
        // True only for an NPC whose cluster exists and is active.
        POICluster cls = AIManagerServer.instance.SyncNPC[index].node.Value.Cluster;
        if (cls == null || !cls.IsActive)
        {
            return false;
        }

        return true;
    }
}
