/*
 * Rebuilds NPC positions and Y rotations on a client from server messages and plays them back by
 * interpolation. Reliable messages spawn NPCs into fixed slots with a starting pose. Snapshot
 * messages carry per-NPC deltas, which ProcessSnapshot turns into absolute poses using either that
 * spawn pose or the poses stored for an earlier packet the message names as its base. Each message
 * fills a timestamped Snapshot keyed by slot and a LastConfirmedData list in slot order, both held
 * in 300-entry ring buffers. OnUpdate interpolates NPCs between the two snapshots around a render
 * time 0.15 seconds behind the clock, and OnEnd resets all slots and buffers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using System.Linq.Expressions;

public class NPCClientSynchronizer
{
    /// <summary>
    /// NPCNetworkIdentity world state and description. 
    /// </summary>
    private class NPCNetworkIdentity
    {
        /// <summary>
        /// unknown means the slot is skipped by the snapshot walk; created means spawned but not
        /// yet confirmed by the server; known means the NPC is included in snapshot deltas; deleted
        /// means it was removed while known and may still occupy an entry in a base packet's data.
        /// desync is only ever returned by GetNextNPCForProcessing and is never stored.
        /// </summary>
        public enum State { unknown, known, created, deleted, desync };

        public Transform transform;
        public LinkedListNode<BehaviorClient> node;
        /// <summary>
        /// While set, deltas can be applied to this spawn pose instead of base-packet data. It is
        /// cleared once a base packet is reached that was recorded at or after the NPC's
        /// confirmation.
        /// </summary>
        public Vector3? startPosition;
        public float    startRotationY;
        /// <summary>
        /// Packet ID of the last spawn, confirmation or deletion of this slot. It rejects older
        /// reliable spawns and decides whether a base packet already contains, or no longer
        /// contains, this NPC.
        /// </summary>
        public uint     changedDuringPacketID;
        public State    state = State.unknown;
    }

    private class Snapshot
    {
        public class Transform
        {
            public Transform(ref Vector3 position, float rotY)
            {
                this.position = position;
                this.rotY = rotY;
            }

            public Vector3 position;
            public float    rotY;
        }

        public uint                         packetID;
        public float                        time;
        /// <summary>
        /// Keyed by NPC slot index, so OnUpdate can match the same NPC across two snapshots.
        /// </summary>
        public Dictionary<int, Transform>   values = new Dictionary<int, Transform>();
    }

    private class LastConfirmedData
    {
        public uint                 packetID;
        public uint                 prevPacketID;
        /// <summary>
        /// Poses are appended in the order NPCs are processed, which is ascending slot order. They
        /// are not keyed by slot, so readers must walk them with a separate running index.
        /// </summary>
        public List<Vector3>        positions = new List<Vector3>();
        public List<float>          rotationsY = new List<float>();
    }

    /// <summary>
    /// Incremented for each applied spawn and decremented in DestroyNPC.
    /// </summary>
    public int activeNPCCount;

    private NPCNetworkIdentity[] npcs;
    private float currentRenderingTime;
    private CircularBuffer<Snapshot> snapshots = new CircularBuffer<Snapshot>(300);
    private CircularBuffer<LastConfirmedData> lastConfirmedDataBuffer = new CircularBuffer<LastConfirmedData>(300);

    public NPCClientSynchronizer(int npcCount, int playerCount)
    {
        // One identity per slot, npcCount slots for each player. Slot indices from messages index
        // this array directly.
        npcs = new NPCNetworkIdentity[npcCount * playerCount];

        for (int i = 0; i < npcs.Length; i++)
            npcs[i] = new NPCNetworkIdentity();
    }

    public void OnStart(int npcCount, int playerCount)
    {
        // Resize npc count
        if (npcs.Length < npcCount * playerCount)
        {
            int oldLength = npcs.Length;
            Array.Resize(ref npcs, npcCount * playerCount);
            for (int i = oldLength; i < npcs.Length; i++)
                npcs[i] = new NPCNetworkIdentity();
        }
    }

    public void OnUpdate()
    {
        // Rendering runs 0.15 seconds in the past so that a snapshot later than the render time is
        // usually already buffered to interpolate toward.
        currentRenderingTime = Time.time - 0.15f;
        Snapshot prevSnapshot = null;
        Snapshot nextSnapshot = null;

        int idx = snapshots.actualIndex;
        // Walks from the newest snapshot backwards. Later snapshots keep the earliest one still
        // after the render time, and the first one at or before it becomes the previous snapshot
        // and ends the walk.
        for (int i = 0; i < snapshots.max; i++)
        {
            // Find frame between snap0 and snap1
            if (snapshots.buffer[idx].time > currentRenderingTime)
            {
                // Future snapshot branch
                if (nextSnapshot == null || snapshots.buffer[idx].time < nextSnapshot.time)
                    nextSnapshot = snapshots.buffer[idx];
            }
            else if (snapshots.buffer[idx].time <= currentRenderingTime)
            {
                // Past snapshot
                prevSnapshot = snapshots.buffer[idx];
                break;
            }
            snapshots.GetPrevIndex(ref idx);
        }

        // Interpolate between 2 snaps
        if (prevSnapshot != null && nextSnapshot != null)
        {
            float totalTimePeriod = nextSnapshot.time - prevSnapshot.time;
            float renderingPeriodSinceLastSnap = currentRenderingTime - prevSnapshot.time;
            // Example: previous snapshot at 10.0, next at 10.1 and Time.time 10.2 give a render
            // time of 10.05 and t = 0.05 / 0.1 = 0.5. Without a snapshot on both sides, nothing is
            // moved and NPCs keep their last pose.
            float t = renderingPeriodSinceLastSnap / totalTimePeriod;
            for (int i = 0; i < npcs.Length; i++)
            {
                if (npcs[i].transform != null)
                {
                    // Only NPCs present in both snapshots move. Slots spawned or removed between
                    // them are left untouched this frame.
                    if (prevSnapshot.values.TryGetValue(i, out Snapshot.Transform snap0tr) && nextSnapshot.values.TryGetValue(i, out Snapshot.Transform snap1tr))
                    {
                        NPCNetworkIdentity npc = npcs[i];
                        Vector3 currentEulers = npc.transform.localEulerAngles;
                        npc.transform.localPosition = Vector3.Lerp(snap0tr.position, snap1tr.position, t);
                        // Only the Y angle is interpolated. LerpAngle takes the short way round,
                        // so 350 to 10 passes through 0, not 180.
                        npc.transform.localEulerAngles = new Vector3(currentEulers.x, Mathf.LerpAngle(snap0tr.rotY, snap1tr.rotY, t), currentEulers.z);
                        // Velocity is per packet step, not per second. Example: a move of (2,0,0)
                        // between packets 10 and 12 gives (1,0,0).
                        npc.node.Value.SetVelocity((snap1tr.position - snap0tr.position) / (nextSnapshot.packetID - prevSnapshot.packetID));
                    }
                }
            }
        }
    }

    public void OnEnd()
    {
        // Returns every slot to unknown with no node or base pose, so the next session's spawns
        // start from scratch.
        for (int i = 0; i < npcs.Length; i++)
        {
            npcs[i].transform = null;
            npcs[i].node = null;
            npcs[i].startPosition = null;
            npcs[i].changedDuringPacketID = 0;
            npcs[i].state = NPCNetworkIdentity.State.unknown;
        }

        // Snapshot and confirmed-data entries are cleared in place rather than replaced, so the
        // ring buffers keep their objects.
        for (int i = 0; i < snapshots.max; i++)
        {
            snapshots.buffer[i].packetID = 0;
            snapshots.buffer[i].time = 0;
            snapshots.buffer[i].values.Clear();
        }

        for (int i = 0; i < lastConfirmedDataBuffer.max; i++)
        {
            lastConfirmedDataBuffer.buffer[i].packetID = 0;
            lastConfirmedDataBuffer.buffer[i].prevPacketID = 0;
            lastConfirmedDataBuffer.buffer[i].positions.Clear();
            lastConfirmedDataBuffer.buffer[i].rotationsY.Clear();
        }
    }

    public void ProcessReliableSnapshot(ref ReliableSnapshotMsg msg)
    {
        for (int i = 0; i < msg.npcSpawnCount; i++)
        {
            uint slot = (uint)msg.npcSpawn[i].slotIndex;
            if (slot >= npcs.Length)
                continue;

            // Skips only this slot; later spawns in this message are still applied.
            if (npcs[slot].changedDuringPacketID > msg.packetID)
                continue; // Packet outdated

            ref NPCNetworkIdentity npc = ref npcs[slot];
            activeNPCCount++;
            npc.node = AIManagerClient.instance.Spawn(msg.npcSpawn[i].position, msg.npcSpawn[i].rotY, msg.npcSpawn[i].npcID, msg.npcSpawn[i].slotIndex);
            npc.transform = npc.node.Value.transform;
            npc.startPosition = msg.npcSpawn[i].position;
            npc.startRotationY = msg.npcSpawn[i].rotY;
            // The NPC stays out of snapshot deltas until a snapshot lists this packet ID as
            // confirmed (see GetNextNPCForProcessing).
            npc.state = NPCNetworkIdentity.State.created;
            npc.changedDuringPacketID = msg.packetID;
        }
    }

    public void ProcessSnapshot(ref SnapshotMsg msg, float time)
    {
        // A message with a later time starts a new snapshot. One at the same or an earlier time
        // writes into the current snapshot instead.
        if (time > snapshots.GetActualItem().time)
            snapshots.Next();

        snapshots.GetActualItem().time = time;
        snapshots.GetActualItem().packetID = msg.packetID;

        lastConfirmedDataBuffer.GetActualItem().packetID = msg.packetID;
        lastConfirmedDataBuffer.GetActualItem().prevPacketID = msg.previousPacketID;
        lastConfirmedDataBuffer.GetActualItem().positions.Clear();
        lastConfirmedDataBuffer.GetActualItem().rotationsY.Clear();

        // The base data is looked up by the packet the server built its deltas against. A null
        // result means this client no longer holds that packet's poses.
        LastConfirmedData prevFrameData = GetPreviousPacketData(msg.previousPacketID);

        // Deletions are applied before the walk so that deleted slots are already marked deleted
        // or unknown. The walk can then skip their entries in the base data.
        RemoveWaste(ref msg);

        int currentIndex = 0, prevFrameDataIndex = 0;
        // Message entries match, in order, the slots GetNextNPCForProcessing yields. currentIndex
        // walks the slots and prevFrameDataIndex walks the base data's poses in parallel.
        for (int i = 0; i < msg.npcCount; i++)
        {
            NPCNetworkIdentity.State state = GetNextNPCForProcessing(ref currentIndex, ref prevFrameDataIndex, ref msg);

            // A known NPC without a spawn base needs the base packet's data for its delta; without it
            // the walk stops as on a desync.
            if (state == NPCNetworkIdentity.State.desync || currentIndex >= npcs.Length
                || (state == NPCNetworkIdentity.State.known && npcs[currentIndex].startPosition == null && prevFrameData == null))
            {
                if (LogFilter.logError)
                    Debug.LogError("ProcessSnapshotMessage failed - desynchronization of NPCs");
                // Processing stops at the first mismatch. Entries after it are not applied to this
                // snapshot.
                break;
            }

            ref NPCNetworkIdentity npc = ref npcs[currentIndex];
            if (state == NPCNetworkIdentity.State.known)
            {
                if (npc.startPosition != null)
                {
                    // If the base packet was recorded at or after this NPC's confirmation, the
                    // base holds its pose, so the spawn pose is dropped for good. Otherwise the
                    // base does not contain it, and the base index is not advanced.
                    if (prevFrameData != null && CreatedBeforeThisPacket(npc, prevFrameData))
                    {
                        npc.startPosition = null;
                        ProcessDelta(ref currentIndex, prevFrameData.positions[prevFrameDataIndex], prevFrameData.rotationsY[prevFrameDataIndex], msg.npc[i].position, msg.npc[i].rotY);
                        prevFrameDataIndex++;
                    }
                    else
                        ProcessDelta(ref currentIndex, npc.startPosition.Value, npc.startRotationY, msg.npc[i].position, msg.npc[i].rotY);
                }
                else
                {
                    ProcessDelta(ref currentIndex, prevFrameData.positions[prevFrameDataIndex], prevFrameData.rotationsY[prevFrameDataIndex], msg.npc[i].position, msg.npc[i].rotY);
                    prevFrameDataIndex++;
                }
            }
            else if (state == NPCNetworkIdentity.State.created)
                ProcessDelta(ref currentIndex, npc.startPosition.Value, npc.startRotationY, msg.npc[i].position, msg.npc[i].rotY);
            else if (LogFilter.logError)
                Debug.LogError("ProcessSnapshotMessage failed - desynchronization of NPCs");

            currentIndex++;
        }


        // The confirmed-data slot is kept only if something was recorded. An empty one is reused
        // by the next message.
        if (lastConfirmedDataBuffer.GetActualItem().positions.Count > 0)
            lastConfirmedDataBuffer.Next();
    }

    private LastConfirmedData GetPreviousPacketData(uint prevPacketId)
    {
        // Scans all 300 entries in storage order and returns the first one with a matching packet
        // ID, or null when none matches.
        for (int i = 0; i < lastConfirmedDataBuffer.max; i++)
        {
            if (lastConfirmedDataBuffer.buffer[i].packetID == prevPacketId)
                return lastConfirmedDataBuffer.buffer[i];
        }
        return null;
    }

    private NPCNetworkIdentity.State GetNextNPCForProcessing(ref int currentIndex, ref int previousDataIndex, ref SnapshotMsg msg)
    {
        while (currentIndex < npcs.Length)
        {
            // Unknown slots are not part of the message or of any base data, so they consume
            // nothing.
            if (npcs[currentIndex].state == NPCNetworkIdentity.State.unknown)
            {
                currentIndex++;
                continue;
            }
            else if (npcs[currentIndex].state == NPCNetworkIdentity.State.known)
                return NPCNetworkIdentity.State.known;
            else if (npcs[currentIndex].state == NPCNetworkIdentity.State.created)
            {
                // A created NPC enters the message only once the server reports its spawn packet
                // as confirmed. Its state becomes known here with this packet as the change point,
                // and created is returned so the caller uses the spawn pose.
                if (CheckConfirmedReliablePackets(npcs[currentIndex], ref msg))
                {
                    npcs[currentIndex].state = NPCNetworkIdentity.State.known;
                    npcs[currentIndex].changedDuringPacketID = msg.packetID;
                    return NPCNetworkIdentity.State.created;
                }
                else
                {
                    currentIndex++;
                    continue;
                }
            }
            else
            {
                // If the base packet is at or after the deletion, the base no longer lists this
                // NPC and the slot becomes free. Otherwise the base still holds its pose, and that
                // entry is skipped.
                if (DeletedBeforeThisPacket(npcs[currentIndex], msg.previousPacketID))
                    npcs[currentIndex].state = NPCNetworkIdentity.State.unknown;
                else
                    previousDataIndex++;
                currentIndex++;
                continue;
            }
        }

        if (LogFilter.logError)
            Debug.LogError("NPC desynchronization");

        // Reached when the message has more entries than eligible slots.
        return NPCNetworkIdentity.State.desync;
    }

    private void ProcessDelta(ref int index, Vector3 startPos, float startRotY, Vector3 deltaPos, float deltaRotY)
    {
        var newPos = startPos + deltaPos;
        // Rotation deltas are added to the base angle. Example: 350 + 20 = 370, which the next
        // lines bring back to 10.
        var newRotY = startRotY + deltaRotY;

        // Fix rotation problems
        newRotY = newRotY < -360f ? newRotY + 360f : newRotY;
        // A single 360 correction is applied, so only results between -720 and 720 are brought
        // into range; 360 itself is kept.
        newRotY = newRotY > 360f ? newRotY - 360f : newRotY;

        Snapshot.Transform tr;
        // An entry for this slot already in the current snapshot, for example from an earlier
        // message with the same time, is updated in place.
        if (!snapshots.GetActualItem().values.TryGetValue(index, out tr))
            snapshots.GetActualItem().values.Add(index, new Snapshot.Transform(ref newPos, newRotY));

        else
        {
            tr.position = newPos;
            tr.rotY = newRotY;
        }

        // Appended in processing order, which is the order a later message's walk reads back
        // through prevFrameDataIndex.
        lastConfirmedDataBuffer.GetActualItem().positions.Add(newPos);
        lastConfirmedDataBuffer.GetActualItem().rotationsY.Add(newRotY);
    }

    private bool CheckConfirmedReliablePackets(NPCNetworkIdentity npc, ref SnapshotMsg msg)
    {
        for (int i = 0; i < msg.confirmedReliablePackets.Count; i++)
        {
            if (npc.changedDuringPacketID == msg.confirmedReliablePackets[i])
                return true;
        }
        return false;
    }

    private bool CreatedBeforeThisPacket(NPCNetworkIdentity npc, LastConfirmedData data)
    {
        // True when the base packet is the confirming packet or a later one, so it already
        // includes this NPC's pose.
        if (data.packetID >= npc.changedDuringPacketID)
            return true;
        return false;
    }

    private bool DeletedBeforeThisPacket(NPCNetworkIdentity npc, uint packetID)
    {
        // Compares the message's base packet with the deletion packet. At or after it, the base
        // was built without this NPC.
        if (packetID >= npc.changedDuringPacketID)
            return true;
        return false;
    }

    private void RemoveWaste(ref SnapshotMsg msg)
    {
        for (int i = 0; i < msg.deleteCount; i++)
        {
            uint slot = msg.delete[i].slotIndex;
            if (slot >= npcs.Length)
                continue;

            NPCNetworkIdentity npc = npcs[slot];

            // A known NPC may still sit in base data, so it becomes deleted to keep the walk's
            // base index aligned. A created one was never in any base, so it goes straight to
            // unknown. Unknown and deleted slots are ignored, so a repeated delete does not
            // decrement the count twice.
            if (npc.state == NPCNetworkIdentity.State.known)
                DestroyNPC(slot, NPCNetworkIdentity.State.deleted, msg.packetID);
            else if (npc.state != NPCNetworkIdentity.State.unknown && npc.state != NPCNetworkIdentity.State.deleted)
                DestroyNPC(slot, NPCNetworkIdentity.State.unknown, msg.packetID);
        }
    }

    private void DestroyNPC(uint slot, NPCNetworkIdentity.State newState, uint packetId)
    {
        activeNPCCount--;
        NPCNetworkIdentity npc = npcs[slot];

        // Add callback
        if (npc.node != null)
        {
            // The node is copied into a local before the lambda captures it. Destruction is queued
            // on the client's shared operations queue instead of being run here, and the queue is
            // locked for the enqueue.
            LinkedListNode<BehaviorClient> node = npc.node;
            lock (SteamP2PClient.instance.SyncOperationsQueue)
            {
                SteamP2PClient.instance.SyncOperationsQueue.Enqueue(
                    () => AIManagerClient.instance.Destroy(node));
            }
        }

        npc.state = newState;
        npc.changedDuringPacketID = packetId;
        npc.startPosition = null;
        npc.transform = null;

        // Removes the slot from every buffered snapshot so that a later NPC spawned into the same
        // slot is never interpolated from the old NPC's poses.
        for (int i = 0; i < snapshots.max; i++)
        {
            snapshots.buffer[i].values.Remove((int)slot);
        }
    }
}
