/*
 * Runs the Steam session layer in this process and drives it by pumping Unity frames with
 * PlayerLoop.RunFrame and polling with Until, which fails a test after three seconds. Each test
 * gets a new fixture: the constructor snapshots the settable static fields of the listed types,
 * redirects character saves to a private folder and creates the SteamGameManager. Peers, lobby
 * files and GameObjects made during a test are recorded in lists. Dispose leaves and shuts down
 * any session, deletes those peers, files and objects, and then puts the statics back. Remote
 * members talk to the session only through real loopback datagrams and files in the lobby folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Steamworks;
using UnityEngine;
using Xunit;

// The session layer over the Steam stand-in, which reads STEAM_USER_ID and STEAM_LOBBY_DIR once per
// process: the tests keep the process's user and stand in for the others as their processes would,
// with a UDP socket whose port is published in the lobby folder, packets carrying their id ahead of
// the data, and a member line in the lobby file (with this process's id, which the stand-in checks).
public class NetworkTests : IDisposable
{
    /// <summary>
    /// Falls back to a folder under the temp path when the variable is unset or empty. Port and
    /// lobby files written here are only seen if they land in the folder the session layer reads.
    /// </summary>
    static readonly string SteamDir = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR") is string dir && dir != "" ? dir : Path.Combine(Path.GetTempPath(), "steam-lobbies");
    /// <summary>
    /// Fully qualified because UnityEngine also declares a Random type. It is shared by every Peer
    /// for id generation.
    /// </summary>
    static readonly System.Random random = new System.Random();
    /// <summary>
    /// Read once and used as the owner of the local player, as the id that gets swapped out of
    /// lobby files, and as the target of sends to oneself.
    /// </summary>
    static readonly CSteamID Me = SteamUser.GetSteamID();

    /// <summary>
    /// One remote member with its own socket and published port. It is disposed by the fixture
    /// through the peers list.
    /// </summary>
    sealed class Peer : IDisposable
    {
        /// <summary>
        /// Fixed high bits are ORed with a random value from 1 to int.MaxValue - 1, so the low part
        /// is never zero. For example, Next returning 5 gives 0x0110000200000005. Collisions
        /// between peers are unlikely but are not excluded.
        /// </summary>
        public readonly CSteamID Id = new CSteamID(0x0110000200000000UL | (uint)random.Next(1, int.MaxValue));
        readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        string PortFile => Path.Combine(SteamDir, "users", Id + ".p2p");

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port. LocalEndPoint carries that port only
        /// after Bind, so the port file must be written after binding.
        /// </summary>
        public Peer() { socket.Bind(new IPEndPoint(IPAddress.Loopback, 0)); File.WriteAllText(PortFile, ((IPEndPoint)socket.LocalEndPoint).Port.ToString()); }

        // To the socket the stand-in bound: another test process may rewrite the default user's port file.
        public void Send(SteamNetworkWriter writer) => socket.SendTo(BitConverter.GetBytes(Id.m_SteamID).Concat(writer.ToArray()).ToArray(),
            ((Socket)typeof(SteamNetworking).GetField("socket", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).LocalEndPoint);

        /// <summary>Runs frames until a message of that type arrives, skipping others; reads on after its type.</summary>
        public SteamNetworkReader Receive(byte msgType)
        {
            // 65536 bytes holds any UDP datagram, so no packet is truncated.
            var buffer = new byte[65536];
            // Captured by the polling lambda so the length of the matching datagram is still known
            // after Until returns.
            int size = 0;
            // Frames run between polls so the session layer gets the chance to send.
            Until(() =>
            {
                // Drains every queued datagram on each poll. Non-matching ones are thrown away and
                // cannot be received later.
                while (socket.Available > 0)
                    if ((size = socket.Receive(buffer)) > 8 && buffer[8] == msgType) return true;
                return false;
            });
            // Skips the 9 header bytes. For example, a 14-byte datagram yields a reader over 5
            // bytes.
            return new SteamNetworkReader(buffer, 9, size - 9);
        }

        /// <summary>
        /// Deleting the port file keeps later tests from finding a port that nobody listens on.
        /// </summary>
        public void Dispose() { socket.Dispose(); File.Delete(PortFile); }
    }

    // Their static state is put back after each test.
    static readonly Type[] statics = { typeof(SteamGameManager), typeof(SteamP2PManager), typeof(SteamP2PServer), typeof(SteamP2PClient),
        typeof(SaveLoadManager), typeof(GameTime), typeof(GUIMenuManager), typeof(MainManager), typeof(StringsManager) };
    /// <summary>
    /// Closures that write captured static values back. They run at the end of Dispose.
    /// </summary>
    readonly List<Action> restore = new List<Action>();
    readonly List<Peer> peers = new List<Peer>();
    readonly List<CSteamID> lobbies = new List<CSteamID>();
    readonly List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// A unique folder per fixture, so character saves from parallel or earlier tests never mix.
    /// </summary>
    readonly string temp = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N"));
    readonly SteamGameManager game;

    public NetworkTests()
    {
        // DeclaredOnly keeps each field to its own type. Constants and readonly fields are skipped
        // because SetValue cannot restore them.
        foreach (FieldInfo field in statics.SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)))
            if (!field.IsLiteral && !field.IsInitOnly) { object value = field.GetValue(null); restore.Add(() => field.SetValue(null, value)); }
        // Set after the snapshot, so the original path is put back in Dispose. The trailing slash
        // is part of the path as given to the save code.
        SaveLoadManager.charactersPath = temp + "/";
        // Created through New so the object is destroyed in Dispose.
        game = New("SteamGameManager").AddComponent<SteamGameManager>();
    }

    public void Dispose()
    {
        // Leave is called only when a session is active. The try ensures the cleanup below still
        // runs if Leave or the frame throws.
        try { if (SteamP2PManager.activeManager != null) game.Leave(); PlayerLoop.RunFrame(); } // Shutdown's destroys happen at the frame's end
        finally
        {
            // Shuts down whatever manager is left, for example when Leave threw or never ran.
            SteamP2PManager.activeManager?.Shutdown();
            peers.ForEach(p => p.Dispose());
            // Removes every lobby file this test created or hosted, including lobbies made by
            // Lobby and Host.
            lobbies.ForEach(l => File.Delete(LobbyFile(l)));
            objects.ForEach(o => UnityEngine.Object.DestroyImmediate(o));
            // Statics are restored only after objects are destroyed and sockets closed.
            restore.ForEach(r => r());
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
        }
    }

    GameObject New(string name) { var go = new GameObject(name); objects.Add(go); return go; }
    Peer NewPeer() { var p = new Peer(); peers.Add(p); return p; }
    /// <summary>
    /// One file per lobby, named by its numeric id.
    /// </summary>
    static string LobbyFile(CSteamID lobby) => Path.Combine(SteamDir, lobby.m_SteamID + ".lobby");
    /// <summary>
    /// Appends a member line of the form "member=&lt;id&gt; &lt;process id&gt;". Repeated calls add
    /// duplicate lines.
    /// </summary>
    static void JoinLobby(CSteamID lobby, Peer p) => File.AppendAllText(LobbyFile(lobby), "member=" + p.Id + " " + Environment.ProcessId + "\n");
    /// <summary>
    /// Rewrites the file without that peer's member lines. Matching is by prefix only.
    /// </summary>
    static void LeaveLobby(CSteamID lobby, Peer p) => File.WriteAllLines(LobbyFile(lobby), File.ReadAllLines(LobbyFile(lobby)).Where(l => !l.StartsWith("member=" + p.Id)));
    /// <summary>
    /// Sends Connect and runs frames until the server's Peers map holds the peer.
    /// </summary>
    static void Connect(Peer p) { p.Send(Message(MsgType.Connect)); Until(() => PlayerOf(p) != null); }
    /// <summary>
    /// Returns null while the peer is unknown. It needs an active manager, or it throws.
    /// </summary>
    static SteamNetworkPlayer PlayerOf(Peer p) => SteamP2PManager.activeManager.Peers.TryGetValue(p.Id, out SteamNetworkPlayer player) ? player : null;

    /// <summary>
    /// Each pass checks done first, then fails once 3 seconds have passed, optionally runs a frame,
    /// and sleeps 2 ms. With frames false, work queued for the main thread is never run, so
    /// receive-thread handling can be observed on its own.
    /// </summary>
    static void Until(Func<bool> done, bool frames = true)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(2))
        {
            Assert.True(clock.Elapsed.TotalSeconds < 3, "timed out");
            if (frames) PlayerLoop.RunFrame();
        }
    }

    /// <summary>
    /// Records the hosted lobby for deletion and waits until InTheGame. The cast assumes hosting
    /// always yields a server manager.
    /// </summary>
    SteamP2PServer Host() { game.StartGame(); lobbies.Add(game.LobbyId); Until(game.InTheGame); return (SteamP2PServer)SteamP2PManager.activeManager; }

    /// <summary>
    /// StartMessage puts the type byte first. The optional callback then appends the payload.
    /// </summary>
    static SteamNetworkWriter Message(byte msgType, Action<SteamNetworkWriter> write = null)
    {
        var writer = new SteamNetworkWriter();
        writer.StartMessage(msgType);
        write?.Invoke(writer);
        return writer;
    }

    /// <summary>
    /// Payload order is net id, owner id as a ulong, four floats, then any world data the callback
    /// adds.
    /// </summary>
    static SteamNetworkWriter Spawn(uint netId, CSteamID owner, Action<SteamNetworkWriter> world = null) => Message(MsgType.SpawnPlayer, w =>
    {
        w.Write(new SteamNetId(netId));
        w.Write(owner.m_SteamID);
        foreach (float f in new[] { 4f, 0f, 4f, 0f }) w.Write(f); // position, rotation
        world?.Invoke(w);
    });

    /// <summary>
    /// Creates a lobby with room for 4 members, records it for deletion, and sets its type and
    /// name.
    /// </summary>
    CSteamID Lobby(ELobbyType type, string name)
    {
        CSteamID lobby = SteamMatchmaking.CreateLobby(type, 4);
        lobbies.Add(lobby);
        SteamMatchmaking.SetLobbyData(lobby, SteamGameManager.LobbyTypeKey, ((int)type).ToString()); // as StartGame sets it
        SteamMatchmaking.SetLobbyData(lobby, "name", name);
        return lobby;
    }

    /// <summary>The join screen with what the host gives it (labelled buttons, the row prefab); returns the names its rows show.</summary>
    Func<string[]> JoinScreen()
    {
        // Default options, so the menu has a config to read.
        MainManager.config = new MainManager.OptionsConfigurationData();
        GUIMenuJoinManager join = New("GUIMenuManager").AddComponent<GUIMenuManager>().joinManager;
        // Each button gets a text component before BaseStart is called on it.
        foreach (GUIMenuButton_Central button in new[] { join.btnBack, join.btnJoinGame, join.btnRefresh }) { button.gameObject.AddComponent<TMPro.TextMeshProUGUI>(); button.BaseStart(); }
        GameObject row = New("LobbyRow");
        row.AddComponent<GUIMenuJoin_LobbyScrollListElement>();
        row.AddComponent<UnityEngine.UI.LayoutElement>();
        // The prefab is cloned for every lobby row. The scroll bar is cleared so the list builds
        // without one.
        join.scrollList.elementPrefab = row;
        join.scrollList.scrollBar = null;
        // A row reads "1. name (world)".
        return () => join.scrollList.elements.Select(e => ((GUIMenuJoin_LobbyScrollListElement)e).tmp_PlayerNameLobby.text.Split(' ')[1]).ToArray();
    }

    [Fact]
    public void WriterAndReaderRoundTripEveryTypeAndReusedBitBlocks()
    {
        var bits = new BitWriter();
        // Puts 40 × 30 = 1200 bits through the bit block into a Chat message first, so the reuse
        // below must clear both the writer and the bit block.
        SteamNetworkWriter writer = Message(MsgType.Chat, w => { for (int i = 0; i < 40; i++) bits.WriteBits(30, 7u); bits.WriteToNetworkWriter(w); });
        writer.StartMessage(MsgType.Snapshot); // the writer and the bit block are reused, as AsyncBw and NetWriter are
        // Only the new type byte remains, so StartMessage resets the writer's position.
        Assert.Equal(new[] { MsgType.Snapshot }, writer.ToArray());
        writer.Write((byte)200); writer.Write(0x89ABCDEFu); writer.Write(76561197960265729UL); writer.Write(-3.25f);
        // A null string is read back as "", as the expected values below show.
        writer.Write(new SteamNetId(9)); writer.Write("Žluťoučký kůň"); writer.Write((string)null);
        // Seven bits per byte, so 2^7 = 128 and 2^14 = 16384 are where a value needs one more
        // byte. uint.MaxValue has 32 bits, which takes 5 bytes.
        var packedSizes = new Dictionary<uint, int> { { 0, 1 }, { 127, 1 }, { 128, 2 }, { 16383, 2 }, { 16384, 3 }, { uint.MaxValue, 5 } };
        // Position before and after each write gives the byte count.
        foreach (var packed in packedSizes) { int before = writer.Position; writer.WritePackedUInt32(packed.Key); Assert.Equal(packed.Value, writer.Position - before); }
        writer.WritePackedUInt32(300); // 7 bits a byte, low ones first, the high bit on all but the last
        // 300 is 0b100101100. The low 7 bits are 0x2C, which becomes 0xAC with the high bit set,
        // and 300 >> 7 = 2 gives the final 0x02.
        Assert.Equal(new byte[] { 0xAC, 0x02 }, writer.ToArray().Skip(writer.Position - 2));
        // -1000 lies within the 12-bit signed range of -2048 to 2047.
        bits.Write(true); bits.Write(new SteamNetId(5)); bits.WriteBits(30, 0x2AAAAAAAu); bits.WriteBits(12, -1000); // 30 bits spill into a next word
        bits.WriteToNetworkWriter(writer);
        // A trailing byte proves that reading the bit block leaves the reader just past it.
        writer.Write((byte)0x42);

        // Offset 1 skips the message type byte.
        var reader = new SteamNetworkReader(writer.ToArray(), 1, writer.Position - 1);
        Assert.Equal(new object[] { (byte)200, 0x89ABCDEFu, 76561197960265729UL, -3.25f, new SteamNetId(9), "Žluťoučký kůň", "" },
            new object[] { reader.ReadByte(), reader.ReadUInt32(), reader.ReadUInt64(), reader.ReadSingle(), reader.ReadNetId(), reader.ReadString(), reader.ReadString() });
        foreach (var packed in packedSizes) Assert.Equal(packed.Key, reader.ReadPackedUInt32());
        Assert.Equal(300u, reader.ReadPackedUInt32());
        var bitReader = new BitReader();
        // Takes the bit block out of the byte reader and advances that reader past it.
        bitReader.ReadNetworkWriter(reader);
        Assert.Equal(new object[] { true, new SteamNetId(5), 0x2AAAAAAAu, -1000 },
            new object[] { bitReader.ReadBool(), bitReader.ReadNetId(), bitReader.ReadBits(30), bitReader.ReadInt(12) });
        Assert.Equal(0x42, reader.ReadByte());
        // Reading beyond the length given to the reader throws.
        Assert.Throws<IndexOutOfRangeException>(() => reader.ReadByte());
    }

    [Fact]
    public void HostingLoadsTheCharacterBeforeTheCityAndLeavingSavesAndEndsTheSession()
    {
        var raised = new List<uint>();
        var positionsAtEntry = new List<Vector3>();
        // Records every scene id raised. On entering scene 1 it also records where the local
        // player stands.
        game.OnSceneEntered += scene =>
        {
            raised.Add(scene);
            if (scene == 1) positionsAtEntry.Add(SteamP2PManager.activeManager.LocalPlayer.transform.position);
        };
        SteamP2PServer server = Host(); // its own Connect goes through the loopback
        Assert.True(SteamP2PManager.isServer);
        // The host always takes net id 0 and is its own only peer.
        Assert.Equal(new SteamNetId(0), server.LocalPlayer.netId);
        Assert.Same(server.LocalPlayer, Assert.Single(server.Peers).Value);
        Assert.Equal(((int)ELobbyType.k_ELobbyTypePublic).ToString(), SteamMatchmaking.GetLobbyData(game.LobbyId, SteamGameManager.LobbyTypeKey));

        // This position is what leaving must save.
        server.LocalPlayer.transform.position = new Vector3(5f, 0f, 7f);
        // Kept so the lobby can be checked after the session is gone.
        CSteamID lobby = game.LobbyId;
        game.Leave();
        // Scene 1 is raised on hosting and scene 0 on leaving.
        Assert.Equal(new uint[] { 1, 0 }, raised);
        Assert.Null(SteamP2PManager.activeManager);
        Assert.Equal(0, SteamMatchmaking.GetNumLobbyMembers(lobby));

        Host(); // the same world again: the character saved on leaving is loaded before the city shows
        // The first entry is at the origin because there was no save yet. The second is at the
        // saved position.
        Assert.Equal(new[] { Vector3.zero, new Vector3(5f, 0f, 7f) }, positionsAtEntry);
    }

    [Fact]
    public void HandlersRunOnTheirThreadAndSendsSkipOrLoopBackTheLocalPlayer()
    {
        SteamP2PServer server = Host();
        Peer a = NewPeer();
        // The lobby membership lets the server accept the Connect below.
        JoinLobby(game.LobbyId, a);
        a.Send(Message(MsgType.Connect));
        // Frames stay off so the handler cannot run on the main thread. The lock matches the
        // receive thread's access to the queue.
        Until(() => { lock (server.SyncOperationsQueue) return server.SyncOperationsQueue.Count > 0; }, frames: false);
        Assert.Null(PlayerOf(a)); // NotSafe: received, but left to the main thread
        // Running frames drains the queue and adds the player.
        Until(() => PlayerOf(a) != null);

        var state = new ClientSnapshotMsg { packetID = 5, playerDirty = true };
        state.snapshot.position = new Vector3(3f, 0f, -4f);
        var bits = new BitWriter();
        state.Serialize(bits);
        // The bit block becomes the Snapshot payload.
        a.Send(Message(MsgType.Snapshot, bits.WriteToNetworkWriter));
        // Frames are off, so the snapshot is applied on the receiving side without the main
        // thread.
        Until(() => PlayerOf(a).GetLatestSnapshot().position == state.snapshot.position, frames: false); // PartialySafe

        var players = new List<SteamNetworkPlayer> { server.LocalPlayer, PlayerOf(a) };
        // The list includes the local player as well as a.
        server.SendWriter(players, Message(MsgType.ReliableSnapshot, w => w.Write(55u)), EP2PSend.k_EP2PSendReliable);
        Assert.Equal(55u, a.Receive(MsgType.ReliableSnapshot).ReadUInt32());
        server.SendWriter(Me, Message(MsgType.ReliableSnapshot, w => w.Write(56u)), EP2PSend.k_EP2PSendReliable);
        List<uint> confirmed = server.LocalPlayer.data.confirmedReliablePacketsForServer;
        Until(() => confirmed.Contains(56u), frames: false); // ThreadSafe; only the send to oneself looped back
        // Exactly one entry, so the 55 sent through the list was not looped back to the local
        // player.
        Assert.Equal(new[] { 56u }, confirmed);
    }

    [Fact]
    public void JoinersTakeTheLowestFreeNetIdWithinTheLobbyLimit()
    {
        // With the host counted, 3 leaves room for two joiners.
        game.currentMaxPlayers = 3;
        SteamP2PServer server = Host();
        // The outsider never joins the lobby, and its Connect is expected to be ignored.
        Peer a = NewPeer(), b = NewPeer(), c = NewPeer(), outsider = NewPeer();
        foreach (Peer member in new[] { a, b, c }) JoinLobby(game.LobbyId, member); // c is one more than may play
        outsider.Send(Message(MsgType.Connect));
        Connect(a);
        Connect(b);
        c.Send(Message(MsgType.Connect));
        a.Send(Message(MsgType.ReliableSnapshot, w => w.Write(9u))); // handled on arrival, so c's Connect is queued by then
        Until(() => PlayerOf(a).data.confirmedReliablePacketsForServer.Contains(9u), frames: false);
        // This one frame handles c's queued Connect, which is refused because the session is full.
        PlayerLoop.RunFrame();
        Assert.Null(PlayerOf(c));
        Assert.Null(PlayerOf(outsider));
        // Joiners get ids 1 and 2 in the order they connected.
        Assert.Equal(new[] { 1u, 2u }, new[] { PlayerOf(a).netId.Value, PlayerOf(b).netId.Value });

        LeaveLobby(game.LobbyId, a);
        Until(() => PlayerOf(a) == null); // the server drops who left the lobby
        // With a gone, c takes the freed id 1 rather than 3.
        Connect(c);
        Assert.Equal(new[] { server.LocalPlayer, PlayerOf(c), PlayerOf(b) }, server.Peers.Values.OrderBy(p => p.netId.Value));

        // c hears of the players there, then of itself with the world; b hears of c.
        SteamNetworkReader[] spawns = { c.Receive(MsgType.SpawnPlayer), c.Receive(MsgType.SpawnPlayer), c.Receive(MsgType.SpawnPlayer) };
        // c first hears of 0 and 2, then of itself with id 1.
        Assert.Equal(new uint[] { 0, 2, 1 }, spawns.Select(r => r.ReadNetId().Value).ToArray());
        Assert.Equal(new[] { Me, b.Id, c.Id }, spawns.Select(r => new CSteamID(r.ReadUInt64())).ToArray());
        // Only c's own spawn carries world data after the shared part.
        Assert.Equal(new[] { 0, 0, 4 + 1 + 5 }, spawns.Select(r => r.Length - 16).ToArray());
        SteamNetworkReader heard = null;
        for (int i = 0; i < 4; i++) heard = b.Receive(MsgType.SpawnPlayer); // of 0, a, itself, then c
        // The fourth spawn b hears is c, now holding id 1.
        Assert.Equal(new SteamNetId(1), heard.ReadNetId());
        Assert.Equal(c.Id, new CSteamID(heard.ReadUInt64()));
    }

    [Fact]
    public void JoinListShowsOthersLobbiesOfTheChosenTypeAndJoiningOneEntersTheCityItSends()
    {
        Func<string[]> rows = JoinScreen();
        Peer server = NewPeer(), stranger = NewPeer();
        // The tag singles out this test's lobbies from any others in the shared folder.
        string tag = Guid.NewGuid().ToString("N");
        Lobby(ELobbyType.k_ELobbyTypeFriendsOnly, "friends" + tag);
        CSteamID lobby = Lobby(ELobbyType.k_ELobbyTypePublic, "open" + tag); // made the peer's: its owner and only member
        // Swaps this process's id for the peer's, so the lobby counts as someone else's.
        File.WriteAllLines(LobbyFile(lobby), File.ReadAllLines(LobbyFile(lobby)).Select(l => l.Replace(Me.ToString(), server.Id.ToString())));
        // Switches the lobby type, refreshes, and keeps only rows carrying this test's tag.
        Func<SteamGameManager.LobbyType, string[]> list = type => { game.lobbyType = type; game.RefreshLobbyList(); return rows().Where(r => r.EndsWith(tag)).ToArray(); };
        Assert.Equal(new[] { "friends" + tag }, list(SteamGameManager.LobbyType.Friends));
        Assert.Equal(new[] { "open" + tag }, list(SteamGameManager.LobbyType.Open));
        // Selection is by the row's index in the whole list.
        game.SelectLobby(Array.IndexOf(rows(), "open" + tag));
        game.JoinLobby();
        // Joining sends Connect to the lobby's owner.
        server.Receive(MsgType.Connect);

        stranger.Send(Spawn(2, stranger.Id)); // only the server is listened to
        server.Send(Spawn(0, server.Id));
        var world = new BitWriter();
        world.Write(false); // no hideouts
        // The world data hold a uint of 600, which becomes the game minutes, a zero byte, and the
        // bit block.
        server.Send(Spawn(1, Me, w => { w.Write(600u); w.Write((byte)0); world.WriteToNetworkWriter(w); }));
        Until(game.InTheGame);
        SteamP2PManager client = SteamP2PManager.activeManager;
        Assert.False(SteamP2PManager.isServer);
        Assert.Equal(new SteamNetId(1), client.LocalPlayer.netId);
        // The server is the only non-local player. The stranger's spawn was not applied.
        Assert.Equal(server.Id, Assert.Single(client.NonLocalPlayers).ownerId);
        Assert.Equal(600, GameTime.gameMinutes);
        Assert.Empty(list(SteamGameManager.LobbyType.Open)); // one's own lobby is not listed

        var state = new ClientSnapshotMsg(); // then it sends its own state every tick
        var bits = new BitReader();
        // The first Snapshot the client sends carries the spawn position of (4, 0, 4).
        bits.ReadNetworkWriter(server.Receive(MsgType.Snapshot));
        state.Deserialize(bits);
        Assert.True(state.playerDirty);
        Assert.Equal(new Vector3(4f, 0f, 4f), state.snapshot.position);
    }
}
