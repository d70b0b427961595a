/*
 * Defines the bit-packed message structs that are written with BitWriter and read with BitReader.
 * In each message, Deserialize must read the same fields, widths and optional-field flags in the
 * same order Serialize writes them, or every later field shifts. SnapshotMsg nests player, locker,
 * delete and NPC messages. ReliableSnapshotMsg carries NPC spawns. ClientSnapshotMsg sends
 * optional parts behind dirty bits. MsgDataHolder preallocates one set of these messages and their
 * lists per holder so they can be refilled, and MsgType gives each message kind a byte id. Copying
 * the struct messages copies their list and array references, not the contents.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Steamworks
{
    public struct SnapshotMsg : IMsgData
    {
        public uint packetID; // [24bits]
        public uint previousPacketID; // [8bits]

        public List<uint> confirmedReliablePackets;
        // Game
        public uint gameMinutes; // [15bits]
        public uint gameSeconds; // [6bits]
        public uint weatherType; // [4bits]

        // Players
        public PlayerSnapshotMsg[] players; // Size depends on server
        public int playersCount;

        public List<LockerIndexMsg> lockers;
        public int lockerCount;

        public List<DeleteSnapshotMsg> delete;
        public int deleteCount;

        // NPC
        public List<NPCSnapshotMsg> npc;
        public int npcCount;
        public int npcDeltaCount;

        public bool Deserialize(BitReader br)
        {
            packetID = br.ReadBits(24);
            // The previous id is sent as an 8-bit offset from packetID. Example: ids 1000 and 990
            // send 10, and 1000 - 10 restores 990. Only the low 8 bits of the offset survive.
            previousPacketID = packetID - br.ReadBits(8);

            // Entries are read back as offsets below packetID, matching WriteList.
            br.ReadList(8, confirmedReliablePackets, packetID);

            gameMinutes = br.ReadBits(15);
            gameSeconds = br.ReadBits(6);
            weatherType = br.ReadBits(4);
            // The 2-bit count allows at most 3 players, and the array is reused.
            players = br.ReadMessages(2, players, out playersCount);

            // Lockers use the flag-per-item form, so no count width applies.
            lockers = br.ReadMessages(lockers, out lockerCount);

            // Deletes and NPCs use 6-bit counts, so at most 63 of each.
            delete = br.ReadMessages(6, delete, out deleteCount);

            npc = br.ReadMessages(6, npc, out npcCount);

            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteBits(24, packetID);
            bw.WriteBits(8, packetID - previousPacketID);

            bw.WriteList(8, confirmedReliablePackets, packetID);

            bw.WriteBits(15, gameMinutes);
            bw.WriteBits(6, gameSeconds);
            bw.WriteBits(4, weatherType);
            bw.WriteMessages(2, playersCount, players);

            bw.WriteMessages(lockerCount, lockers);

            bw.WriteMessages(6, deleteCount, delete);

            bw.WriteMessages(6, npcCount, npc);

            return true;
        }
    }

    public struct PlayerSnapshotMsg : IMsgData
    {
        public SteamNetId netId;
        public SteamNetworkPlayer.Snapshot snapshot;

        public bool hideoutRotationDirty;
        public float hideoutRotationY;

        public bool Deserialize(BitReader br)
        {
            // Only 4 bits are read for the id, matching BitWriter.Write(SteamNetId).
            netId = br.ReadNetId();

            br.ReadWorldBasedPosition(ref snapshot.position);

            snapshot.velY = br.ReadVelocity();

            br.ReadWorldBasedRotation(ref snapshot.rotation);

            br.ReadInput(ref snapshot.input);

            snapshot.onGround = br.ReadBool();
            snapshot.sleeping = br.ReadBool();
            snapshot.crouching = br.ReadBool();
            snapshot.ragdolled = br.ReadBool();
            // Speed travels as one bit. 2 is sent as true, and any other value is read back as 1.
            snapshot.speed = br.ReadBool() ? 2 : 1;

            hideoutRotationDirty = br.ReadBool();
            // The rotation is present only when the dirty bit is set.
            if (hideoutRotationDirty)
            {
                hideoutRotationY = br.ReadHideoutRotationY();
            }

            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.Write(netId);

            bw.WriteWorldBasedPosition(ref snapshot.position);
            bw.WriteVelocity(snapshot.velY);
            bw.WriteWorldBasedRotation(ref snapshot.rotation);
            bw.WriteInput(ref snapshot.input);

            bw.Write(snapshot.onGround);
            bw.Write(snapshot.sleeping);
            bw.Write(snapshot.crouching);
            bw.Write(snapshot.ragdolled);
            bw.Write(snapshot.speed == 2 ? true : false);

            bw.Write(hideoutRotationDirty);
            if (hideoutRotationDirty)
            {
                bw.WriteHideoutRotationY(hideoutRotationY);
            }

            return true;
        }
    }

    public class LockerIndexMsg : IMsgData
    {
        public SteamNetId netId;
        public uint lockerIndex;
        public bool warning;

        public bool Deserialize(BitReader br)
        {
            netId = br.ReadNetId();
            // The width comes from a shared constant, so both sides must use the same
            // NetSyncManagerLocker.BITCOUNT_FORINDEX.
            lockerIndex = br.ReadBits(NetSyncManagerLocker.BITCOUNT_FORINDEX);
            warning = br.ReadBool();
            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.Write(netId);
            bw.WriteBits(NetSyncManagerLocker.BITCOUNT_FORINDEX, lockerIndex);
            bw.Write(warning);
            return true;
        }
    }

    public class DeleteSnapshotMsg : IMsgData
    {
        public uint slotIndex; // [8bits]

        public bool Deserialize(BitReader br)
        {
            slotIndex = br.ReadBits(8);
            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteBits(8, slotIndex);
            return true;
        }
    }

    public class NPCSnapshotMsg : IMsgData
    {
        public Vector3 position;
        public float rotY;

        /// <summary>
        /// Each component uses the variable-length delta tiers, so small values cost few bits.
        /// </summary>
        public bool Deserialize(BitReader br)
        {
            position.x = br.ReadDelta();
            position.y = br.ReadDelta();
            position.z = br.ReadDelta();
            rotY = br.ReadDeltaRotation();
            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteDelta(position.x);
            bw.WriteDelta(position.y);
            bw.WriteDelta(position.z);
            bw.WriteDeltaRotation(rotY);
            return true;
        }
    }

    public struct ReliableSnapshotMsg : IMsgData
    {
        /// <summary>
        /// 30 fits within the 5-bit spawn count written below, which holds up to 31.
        /// </summary>
        public const int maxSpawnCount = 30;
        public uint packetID; // [24bits]
        public List<SpawnNPCMsg> npcSpawn;// Size depends on max spawn in a packet
        public int npcSpawnCount;

        public bool Deserialize(BitReader br)
        {
            packetID = br.ReadBits(24);
            npcSpawn = br.ReadMessages(5, npcSpawn, out npcSpawnCount);
            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteBits(24, packetID);
            bw.WriteMessages(5, npcSpawnCount, npcSpawn);
            return true;
        }
    }

    public class SpawnNPCMsg : IMsgData
    {
        public int slotIndex; // [8]
        public int npcID; // [8]

        public Vector3 position;
        public float rotY; // [9]

        public bool Deserialize(BitReader br)
        {
            slotIndex = (int)br.ReadBits(8);
            npcID = (int)br.ReadBits(8);

            br.ReadWorldBasedPosition(ref position);
            // The rotation is a signed value of a sign bit plus 9 magnitude bits. The float is
            // truncated to an int when written.
            rotY = br.ReadInt(9);
            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteBits(8, (uint)slotIndex);
            bw.WriteBits(8, (uint)npcID);

            bw.WriteWorldBasedPosition(ref position);
            bw.WriteBits(9, (int)rotY);

            return true;
        }
    }

    public class ClientSnapshotMsg : IMsgData
    {
        public uint packetID; // [24bits]
        public uint confirmedPacketId; // [24bit]

        public bool confirmedPacketIdDirty;

        public bool playerDirty;
        public SteamNetworkPlayer.Snapshot snapshot;

        // lockers
        public bool warning;
        public bool lockerIndexDirty;
        public uint lockerIndex; // [7bits]

        // HideoutData
        public bool hideoutRotationDirty;
        public float hideoutRotationY;

        /// <summary>
        /// Each dirty bit decides whether its group follows, so absent groups keep whatever values
        /// the instance held before.
        /// </summary>
        public bool Deserialize(BitReader br)
        {
            packetID = br.ReadBits(24);

            confirmedPacketIdDirty = br.ReadBool();
            if (confirmedPacketIdDirty)
            {
                confirmedPacketId = br.ReadBits(24);
            }

            playerDirty = br.ReadBool();
            if (playerDirty)
            {
                br.ReadWorldBasedPosition(ref snapshot.position);
                snapshot.velY = br.ReadVelocity();
                br.ReadWorldBasedRotation(ref snapshot.rotation);
                br.ReadInput(ref snapshot.input);

                snapshot.onGround = br.ReadBool();
                snapshot.sleeping = br.ReadBool();
                snapshot.crouching = br.ReadBool();
                snapshot.ragdolled = br.ReadBool();
                snapshot.speed = br.ReadBool() ? 2 : 1;
            }

            lockerIndexDirty = br.ReadBool();
            if (lockerIndexDirty)
            {
                warning = br.ReadBool();
                // The locker index has 7 bits, so 0 to 127.
                lockerIndex = br.ReadBits(7);
            }

            hideoutRotationDirty = br.ReadBool();
            if (hideoutRotationDirty)
            {
                hideoutRotationY = br.ReadHideoutRotationY();
            }

            return true;
        }

        public bool Serialize(BitWriter bw)
        {
            bw.WriteBits(24, packetID);

            if (confirmedPacketIdDirty)
            {
                bw.Write(true);
                bw.WriteBits(24, confirmedPacketId);
            }
            else
            {
                bw.Write(false);
            }

            if (playerDirty)
            {
                bw.Write(true);
                bw.WriteWorldBasedPosition(ref snapshot.position);
                bw.WriteVelocity(snapshot.velY);
                bw.WriteWorldBasedRotation(ref snapshot.rotation);
                bw.WriteInput(ref snapshot.input);
                bw.Write(snapshot.onGround);
                bw.Write(snapshot.sleeping);
                bw.Write(snapshot.crouching);
                bw.Write(snapshot.ragdolled);
                bw.Write(snapshot.speed == 2 ? true : false);
            }
            else
            {
                bw.Write(false);
            }

            // Reads the local player through SteamP2PManager.activeManager, so that manager and
            // its LocalPlayer must exist whenever a client snapshot is serialized.
            MsgDataHolder data = SteamP2PManager.activeManager.LocalPlayer.data;
            // The locker block is also resent while myLockerIndexPacketID is greater than
            // previousPacketID in the stored snapshotMsg, even when it is not dirty. The reader
            // relies only on the flag written here.
            if (lockerIndexDirty || data.myLockerIndexPacketID > data.snapshotMsg.previousPacketID)
            {
                bw.Write(true);
                bw.Write(warning);
                bw.WriteBits(7, lockerIndex);
            }
            else
            {
                bw.Write(false);
            }

            bw.Write(hideoutRotationDirty);
            if (hideoutRotationDirty)
            {
                bw.WriteHideoutRotationY(hideoutRotationY);
            }
            return true;
        }
    }

    public class MsgDataHolder
    {
        public SnapshotMsg snapshotMsg;
        public ReliableSnapshotMsg reliableSnapshotMsg;
        public ClientSnapshotMsg clientSnapshotMsg;
        public uint lastClientPacketId;

        public List<uint> confirmedReliablePacketsForServer = new List<uint>();
        public List<uint> confirmedReliablePacketsForClient = new List<uint>();

        public NPCSyncCollection npcCollection;
        public CircularBuffer<NPCSyncTransforms> npcTransformBuffer;
        public NPCSyncTransforms lastConfirmedNPCTransforms;

        public float lastReliableTick;
        public bool reliableSnapshotTick;

        public uint myLockerID;
        public uint myLockerIndex;
        public uint myLockerIndexPacketID;
        public uint myLockLockerID;

        public Dictionary<uint, RubbinActionDataHolder> rubbinHistory;
        public HashSet<RestplaceNormal> myRests;
        public HashSet<Poopplace> myPoops;
        public List<FirePlace> myFireplaces;
        public HashSet<BaseLocker> myLockedLockers;
        public NetSyncHideoutData myHideoutData;

        public MsgDataHolder(bool isServer)
        {
            snapshotMsg = new SnapshotMsg();
            snapshotMsg.confirmedReliablePackets = new List<uint>();
            // There is one slot per other lobby member: a limit of 4 gives 3 slots, and a limit of
            // 0 or 1 gives none. This matches the 2-bit player count.
            snapshotMsg.players = new PlayerSnapshotMsg[Mathf.Max(SteamMatchmaking.GetLobbyMemberLimit(SteamGameManager.Instance.LobbyId), 1) - 1];

            for (int i = 0; i < snapshotMsg.players.Length; i++)
            {
                // Element fields of a struct array are assigned in place.
                snapshotMsg.players[i].snapshot = new SteamNetworkPlayer.Snapshot();
            }

            snapshotMsg.npc = new List<NPCSnapshotMsg>();
            snapshotMsg.delete = new List<DeleteSnapshotMsg>();
            snapshotMsg.lockers = new List<LockerIndexMsg>();

            clientSnapshotMsg = new ClientSnapshotMsg();
            clientSnapshotMsg.snapshot = new SteamNetworkPlayer.Snapshot();

            reliableSnapshotMsg = new ReliableSnapshotMsg();
            reliableSnapshotMsg.npcSpawn = new List<SpawnNPCMsg>();

            // Server
            if (isServer)
            {
                npcCollection = new NPCSyncCollection();
                npcTransformBuffer = new CircularBuffer<NPCSyncTransforms>(300);
                lastConfirmedNPCTransforms = new NPCSyncTransforms();
            }

            myRests = new HashSet<RestplaceNormal>();
            myPoops = new HashSet<Poopplace>();
            myLockedLockers = new HashSet<BaseLocker>();
            myFireplaces = new List<FirePlace>();
            myHideoutData = new NetSyncHideoutData();
        }
    }

    /// <summary>
    /// Byte ids for message kinds, 0 to 13, each distinct.
    /// </summary>
    public class MsgType
    {
        public const byte Connect = 0;
        public const byte SpawnPlayer = 1;
        public const byte Snapshot = 2;
        public const byte ReliableSnapshot = 3;

        public const byte Locker = 4;
        public const byte Lock = 5;

        public const byte Rest = 6;

        public const byte Fire = 7;
        public const byte Hideout = 8;
        public const byte Conversation = 9;
        public const byte Chat = 10;
        public const byte Area = 11;

        public const byte Poop = 12;
        public const byte Item = 13;
    }
}
