using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// The session's network side, as the server or as a client; activeManager is the running one.
    /// A network thread receives the packets and runs AsyncOperationsQueue; it uses NetWriter, AsyncBw
    /// and AsyncBr. The main thread runs SyncOperationsQueue in OnUpdate and uses SyncNetWriter and
    /// SyncBw. Both queues are locked by whoever enqueues.
    /// Every packet is one message whose first byte is its MsgType. It goes to the [MessageHandler]
    /// method named On{Server|Client}{type name}Msg of the receiving side: ThreadSafe and
    /// PartialySafe handlers run on the network thread, NotSafe ones later on the main thread.
    /// A message sent to oneself takes the same way without the network.
    /// The player lists are replaced, never changed, so the network thread can read them while the
    /// main thread spawns or removes players.
    /// </summary>
    public abstract class SteamP2PManager
    {
        public static SteamP2PManager activeManager;
        public static bool isServer;
        public static CSteamID serverID;
        /// <summary>
        /// The server's snapshot number, 24 bits on the wire. It starts at 1, so 0 means none.
        /// </summary>
        public static uint actualPacketID = 1;

        protected const float TickInterval = 0.05f;
        const float MemberCheckInterval = 1f;

        protected struct Handler
        {
            public NetworkMessageHandler invoke;
            public MessageHandlerAttribute.SafetyLevel safety;
        }

        static readonly Regex HandlerName = new Regex(@"^On(Server|Client?)(\w+?)Msg$");
        static Dictionary<byte, Handler> serverHandlers;
        static Dictionary<byte, Handler> clientHandlers;

        public readonly Queue<Action> SyncOperationsQueue = new Queue<Action>();
        public readonly Queue<Action> AsyncOperationsQueue = new Queue<Action>();

        public readonly SteamNetworkWriter NetWriter = new SteamNetworkWriter();
        public readonly BitWriter AsyncBw = new BitWriter();
        public readonly BitReader AsyncBr = new BitReader();

        public readonly SteamNetworkWriter SyncNetWriter = new SteamNetworkWriter();
        public readonly BitWriter SyncBw = new BitWriter();
        protected readonly BitReader SyncBr = new BitReader();

        SteamNetworkPlayer localPlayer;
        List<SteamNetworkPlayer> nonLocalPlayers = new List<SteamNetworkPlayer>();
        Dictionary<CSteamID, SteamNetworkPlayer> peers = new Dictionary<CSteamID, SteamNetworkPlayer>();

        protected CSteamID localID;
        readonly Queue<byte[]> loopback = new Queue<byte[]>();
        byte[] receiveBuffer = new byte[1500];
        readonly List<Action> syncBatch = new List<Action>();
        readonly List<Action> asyncBatch = new List<Action>();
        Thread thread;
        volatile bool running;
        float nextTick;
        /// <summary>Set while the network thread has the last tick's work still to do.</summary>
        protected volatile bool tickPending;
        float nextMemberCheck;

        public SteamNetworkPlayer LocalPlayer { get { return localPlayer; } }

        public List<SteamNetworkPlayer> NonLocalPlayers { get { return nonLocalPlayers; } }

        /// <summary>
        /// Every player of the session by owner, the local one included.
        /// </summary>
        public Dictionary<CSteamID, SteamNetworkPlayer> Peers { get { return peers; } }

        protected abstract bool IsServer { get; }

        /// <summary>
        /// Makes this the active manager of a session whose server is server, and starts the network
        /// thread.
        /// </summary>
        public void Start(CSteamID server)
        {
            if (serverHandlers == null)
            {
                FindHandlers();
            }
            localID = SteamUser.GetSteamID();
            serverID = server;
            isServer = IsServer;
            activeManager = this;
            running = true;
            thread = new Thread(NetworkLoop);
            thread.Name = IsServer ? "SteamP2PServer" : "SteamP2PClient";
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops the network thread and destroys the players. The static isServer and serverID keep
        /// their values until the next session starts.
        /// </summary>
        public void Shutdown()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(1000);
            }
            if (localPlayer != null)
            {
                UnityEngine.Object.Destroy(localPlayer.gameObject);
            }
            for (int i = 0; i < nonLocalPlayers.Count; i++)
            {
                UnityEngine.Object.Destroy(nonLocalPlayers[i].gameObject);
            }
            localPlayer = null;
            nonLocalPlayers = new List<SteamNetworkPlayer>();
            peers = new Dictionary<CSteamID, SteamNetworkPlayer>();
            lock (SyncOperationsQueue)
            {
                SyncOperationsQueue.Clear();
            }
            lock (AsyncOperationsQueue)
            {
                AsyncOperationsQueue.Clear();
            }
            if (activeManager == this)
            {
                activeManager = null;
            }
        }

        /// <summary>
        /// Asks the server for a player: the server answers by spawning it.
        /// </summary>
        public void Connect()
        {
            SyncNetWriter.StartMessage(MsgType.Connect);
            SendWriter(serverID, SyncNetWriter, EP2PSend.k_EP2PSendReliable);
        }

        public void SendWriter(CSteamID receiver, SteamNetworkWriter writer, EP2PSend sendType)
        {
            if (receiver == localID)
            {
                byte[] bytes = writer.ToArray();
                lock (loopback)
                {
                    loopback.Enqueue(bytes);
                }
                return;
            }
            SteamNetworking.SendP2PPacket(receiver, writer.Buffer, (uint)writer.Position, sendType);
        }

        /// <summary>
        /// Sends to each player of the list but the local one.
        /// </summary>
        public void SendWriter(List<SteamNetworkPlayer> receivers, SteamNetworkWriter writer, EP2PSend sendType)
        {
            for (int i = 0; i < receivers.Count; i++)
            {
                if (receivers[i].ownerId != localID)
                {
                    SendWriter(receivers[i].ownerId, writer, sendType);
                }
            }
        }

        public SteamNetworkPlayer GetPlayerValue(SteamNetId netId)
        {
            SteamNetworkPlayer local = localPlayer;
            if (local != null && local.netId == netId)
            {
                return local;
            }
            List<SteamNetworkPlayer> players = nonLocalPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].netId == netId)
                {
                    return players[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Main thread, every frame: runs the queued main-thread work, ticks at 20 Hz and drops the
        /// players who left the lobby.
        /// </summary>
        public void OnUpdate()
        {
            // Read before the queue runs, so that what the last tick queued for the main thread is done
            // before the next tick begins.
            bool lastTickDone = !tickPending;
            RunQueue(SyncOperationsQueue, syncBatch);
            if (activeManager != this)
            {
                return;
            }
            float time = Time.time;
            if (time >= nextTick && lastTickDone)
            {
                nextTick = time + TickInterval;
                Tick();
            }
            if (time >= nextMemberCheck && SteamGameManager.Instance != null && SteamGameManager.Instance.LobbyId != CSteamID.Nil)
            {
                nextMemberCheck = time + MemberCheckInterval;
                CheckLobbyMembers(LobbyMembers(SteamGameManager.Instance.LobbyId));
            }
        }

        protected abstract void Tick();

        protected virtual void CheckLobbyMembers(HashSet<CSteamID> members)
        {
            List<SteamNetworkPlayer> players = nonLocalPlayers;
            for (int i = 0; i < players.Count; i++)
            {
                if (!members.Contains(players[i].ownerId))
                {
                    RemovePlayer(players[i]);
                }
            }
        }

        static HashSet<CSteamID> LobbyMembers(CSteamID lobby)
        {
            HashSet<CSteamID> members = new HashSet<CSteamID>();
            int count = SteamMatchmaking.GetNumLobbyMembers(lobby);
            for (int i = 0; i < count; i++)
            {
                members.Add(SteamMatchmaking.GetLobbyMemberByIndex(lobby, i));
            }
            return members;
        }

        /// <summary>
        /// Main thread. Creates the player object of owner and adds it to the lists.
        /// </summary>
        protected SteamNetworkPlayer SpawnPlayer(CSteamID owner, SteamNetId netId, Vector3 position, Quaternion rotation)
        {
            bool isLocal = owner == localID;
            SteamNetworkPlayer player = SteamGameManager.Instance.InstantiatePlayer(isLocal, position, rotation);
            player.Init(owner, netId, isLocal);
            if (isLocal)
            {
                localPlayer = player;
            }
            else
            {
                List<SteamNetworkPlayer> players = new List<SteamNetworkPlayer>(nonLocalPlayers);
                players.Add(player);
                nonLocalPlayers = players;
            }
            Dictionary<CSteamID, SteamNetworkPlayer> all = new Dictionary<CSteamID, SteamNetworkPlayer>(peers);
            all[owner] = player;
            peers = all;
            player.gameObject.SetActive(true);
            if (isLocal && player.Controller != null)
            {
                // The options of the local player's own view (motion blur, the supersampling's minimum) reach it.
                MainManager.ChangedOptions();
            }
            return player;
        }

        /// <summary>
        /// Main thread. Takes a player who left out of the lists; the network thread then takes it
        /// out of the places it was at, and the object is destroyed.
        /// </summary>
        protected void RemovePlayer(SteamNetworkPlayer player)
        {
            List<SteamNetworkPlayer> players = new List<SteamNetworkPlayer>(nonLocalPlayers);
            players.Remove(player);
            nonLocalPlayers = players;
            Dictionary<CSteamID, SteamNetworkPlayer> all = new Dictionary<CSteamID, SteamNetworkPlayer>(peers);
            all.Remove(player.ownerId);
            peers = all;
            lock (AsyncOperationsQueue)
            {
                AsyncOperationsQueue.Enqueue(() =>
                {
                    LeavePlaces(player);
                    lock (SyncOperationsQueue)
                    {
                        SyncOperationsQueue.Enqueue(() => UnityEngine.Object.Destroy(player.gameObject));
                    }
                });
            }
        }

        static void LeavePlaces(SteamNetworkPlayer player)
        {
            MsgDataHolder data = player.data;
            if (data.myLockerID != 0)
            {
                BaseLocker locker = NetSyncManagerLocker.Get(data.myLockerID);
                if (locker != null)
                {
                    lock (locker.threadLock)
                    {
                        locker.DeleteActivePlayer(player.netId, false);
                    }
                }
            }
            foreach (BaseLocker locker in data.myLockedLockers)
            {
                lock (locker.threadLock)
                {
                    locker.DeletePlayerInArea(player.netId);
                }
            }
            foreach (RestplaceNormal rest in data.myRests)
            {
                rest.DeletePlayerInArea(player.netId);
            }
            foreach (Poopplace poop in data.myPoops)
            {
                poop.DeletePlayerInArea(player.netId);
            }
            for (int i = 0; i < data.myFireplaces.Count; i++)
            {
                lock (data.myFireplaces[i].threadLock)
                {
                    data.myFireplaces[i].DeletePlayerInArea(player.netId);
                }
            }
        }

        /// <summary>
        /// Main thread. Turns a hideout item being placed by player as another peer reported.
        /// </summary>
        protected static void ApplyHideoutRotation(SteamNetworkPlayer player, float rotationY)
        {
            if (NetSyncManagerHideout.Instance != null && player.data.myHideoutData.myComponent != null)
            {
                NetSyncManagerHideout.Instance.ChangeRotation(player, rotationY);
            }
        }

        void NetworkLoop()
        {
            while (running)
            {
                Poll();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// One pass of the network thread: dispatches what arrived, then runs AsyncOperationsQueue.
        /// </summary>
        void Poll()
        {
            uint size;
            CSteamID sender;
            while (running && SteamNetworking.IsP2PPacketAvailable(out size))
            {
                if (receiveBuffer.Length < size)
                {
                    receiveBuffer = new byte[size];
                }
                if (!SteamNetworking.ReadP2PPacket(receiveBuffer, (uint)receiveBuffer.Length, out size, out sender))
                {
                    break;
                }
                Dispatch(sender, receiveBuffer, (int)size);
            }
            while (running)
            {
                byte[] bytes;
                lock (loopback)
                {
                    if (loopback.Count == 0)
                    {
                        break;
                    }
                    bytes = loopback.Dequeue();
                }
                Dispatch(localID, bytes, bytes.Length);
            }
            RunQueue(AsyncOperationsQueue, asyncBatch);
        }

        /// <summary>
        /// Whether a message of that type from sender is taken at all.
        /// </summary>
        protected abstract bool Accepts(CSteamID sender, byte msgType);

        void Dispatch(CSteamID sender, byte[] bytes, int length)
        {
            if (length < 1)
            {
                return;
            }
            byte msgType = bytes[0];
            Handler handler;
            if (!(IsServer ? serverHandlers : clientHandlers).TryGetValue(msgType, out handler))
            {
                if (LogFilter.logError)
                {
                    Debug.LogError("SteamP2PManager: no " + (IsServer ? "server" : "client") + " handler for message type " + msgType);
                }
                return;
            }
            if (!Accepts(sender, msgType))
            {
                return;
            }
            if (handler.safety == MessageHandlerAttribute.SafetyLevel.NotSafe)
            {
                byte[] copy = new byte[length];
                Buffer.BlockCopy(bytes, 0, copy, 0, length);
                SteamNetworkMessage queued = new SteamNetworkMessage(msgType, sender, new SteamNetworkReader(copy, 1, length - 1));
                lock (SyncOperationsQueue)
                {
                    SyncOperationsQueue.Enqueue(() => handler.invoke(queued));
                }
                return;
            }
            try
            {
                handler.invoke(new SteamNetworkMessage(msgType, sender, new SteamNetworkReader(bytes, 1, length - 1)));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void RunQueue(Queue<Action> queue, List<Action> batch)
        {
            lock (queue)
            {
                while (queue.Count > 0)
                {
                    batch.Add(queue.Dequeue());
                }
            }
            for (int i = 0; i < batch.Count; i++)
            {
                try
                {
                    batch[i]();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            batch.Clear();
        }

        /// <summary>
        /// Finds every static [MessageHandler] method taking a SteamNetworkMessage. Its name gives
        /// the side (OnServer or OnClient) and the MsgType constant of that name.
        /// </summary>
        static void FindHandlers()
        {
            Dictionary<string, byte> types = new Dictionary<string, byte>();
            foreach (FieldInfo field in typeof(MsgType).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral)
                {
                    types[field.Name] = (byte)field.GetRawConstantValue();
                }
            }
            Dictionary<byte, Handler> server = new Dictionary<byte, Handler>();
            Dictionary<byte, Handler> client = new Dictionary<byte, Handler>();
            foreach (Type type in typeof(SteamP2PManager).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                {
                    MessageHandlerAttribute attribute = method.GetCustomAttribute<MessageHandlerAttribute>();
                    if (attribute == null)
                    {
                        continue;
                    }
                    Match match = HandlerName.Match(method.Name);
                    byte msgType;
                    NetworkMessageHandler invoke = (NetworkMessageHandler)Delegate.CreateDelegate(typeof(NetworkMessageHandler), method, false);
                    if (!match.Success || !types.TryGetValue(match.Groups[2].Value, out msgType) || invoke == null)
                    {
                        Debug.LogError("SteamP2PManager: " + type.Name + "." + method.Name + " is not a message handler");
                        continue;
                    }
                    Handler handler = new Handler();
                    handler.invoke = invoke;
                    handler.safety = attribute.Safe;
                    (match.Groups[1].Value == "Server" ? server : client)[msgType] = handler;
                }
            }
            clientHandlers = client;
            serverHandlers = server;
        }
    }
}
