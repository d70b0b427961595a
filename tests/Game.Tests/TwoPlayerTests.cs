/*
 * Runs multiplayer tests with two processes: this one is the client and drives the host's own
 * scene, while Other starts a second copy of the Program assembly as the server. The server gets
 * its own user id, its own name, a copy of Assets and the shared lobby folder. Lines go to the
 * server over stdin, each batch ending in a where line whose answer marks it done, and the
 * server's stdout is collected as its screen. Browse makes the server host a world and opens this
 * side's join list, Join picks the lobby row by the server's unique name, and Together steps both
 * processes until a condition holds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Steamworks;
using UnityEngine;
using Xunit;

// Two players on this machine: this process plays the client through the host's own scene and input
// lines; the server is a host process of its own (another user, the same lobby folder, its own Assets),
// fed input lines, its screen read back.
public abstract class TwoPlayerTest : SceneTest
{
    // This test process is a user of its own (unless STEAM_USER_ID says otherwise): other test processes
    // on this machine, as the default user, would rewrite the default user's port file under its feet.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void OwnUser()
    {
        // The variable is set only when empty, so an id given from outside wins. Adding the
        // process id gives each concurrent test process its own user and so its own port file.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STEAM_USER_ID")))
            Environment.SetEnvironmentVariable("STEAM_USER_ID", (76561198100000000UL + (ulong)Environment.ProcessId).ToString());
    }

    /// <summary>
    /// An empty STEAM_LOBBY_DIR counts as unset. Client and server both use this folder, so the
    /// server's lobby can show up in this process's join list.
    /// </summary>
    static readonly string LobbyDir = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR") is string dir && dir != "" ? dir : Path.Combine(Path.GetTempPath(), "steam-lobbies");
    /// <summary>
    /// Logged fills both lists from the constructor on: errors keeps exceptions with their stack
    /// traces, and logs keeps every message.
    /// </summary>
    protected readonly List<string> errors = new List<string>(), logs = new List<string>();
    /// <summary>
    /// Eight hex digits of a new GUID make the name unique, so the Rows lookups can pick this
    /// test's lobby by it.
    /// </summary>
    protected readonly string name = "Anna" + Guid.NewGuid().ToString("N").Substring(0, 8); // the server's: its lobby among any others here
    protected Other server;

    protected sealed class Other : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// The stdout callback fills this on another thread and Idle drains it on the test thread,
        /// so a thread-safe collection carries the lines across.
        /// </summary>
        readonly BlockingCollection<string> output = new BlockingCollection<string>();
        readonly StringBuilder screen = new StringBuilder();
        public readonly StringBuilder log = new StringBuilder();
        /// <summary>
        /// Counts the batches sent whose closing where line has not been answered yet.
        /// </summary>
        int outstanding;

        public Other(string name, string assets)
        {
            // Copies every file under this process's Resources into the server's assets folder and
            // keeps the subfolders. File.Copy without overwrite throws if a copy is already there.
            foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Resources"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(Path.Combine(Application.dataPath, "Resources"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            start.ArgumentList.Add(typeof(Program).Assembly.Location);
            start.Environment["UNITY_DATA_PATH"] = assets;
            // A random offset on its own base gives the server a user id apart from the client's,
            // which is built from the process id.
            start.Environment["STEAM_USER_ID"] = (76561198000000000UL + (ulong)new System.Random().Next(1, int.MaxValue)).ToString();
            start.Environment["STEAM_USER_NAME"] = name;
            start.Environment["STEAM_LOBBY_DIR"] = LobbyDir;
            process = Process.Start(start);
            // A null Data marks the end of the stream and is not queued. Stderr lines are appended
            // under the log's lock because the callback runs on another thread.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            // Asynchronous reading starts only after both handlers are attached, so no early line
            // is missed.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Sends input lines and a where line, which answers once they are done.</summary>
        public void Send(params string[] lines)
        {
            // where always goes last, so its answer can only come after the batch's own lines have
            // run.
            foreach (string line in lines.Append("where")) process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
            outstanding++;
        }

        /// <summary>Whether all lines sent are done, without waiting.</summary>
        public bool Idle(int timeout = 0)
        {
            string line;
            // With timeout 0 this only drains lines already read. A 'player at' or 'no player'
            // line answers one where and closes one batch, and every line piles into screen until
            // Done clears it.
            while (outstanding > 0 && output.TryTake(out line, timeout))
            {
                screen.AppendLine(line);
                if (line.StartsWith("player at") || line == "no player") outstanding--;
            }
            return outstanding == 0;
        }

        /// <summary>Waits until the lines sent are done; returns what they printed.</summary>
        public string Done()
        {
            // The 30 second timeout applies to each wait for a next line, not to the whole batch.
            Assert.True(Idle(30000), "the other process timed out");
            string text = screen.ToString();
            // Clearing makes the next Done return only what later batches printed.
            screen.Clear();
            return text;
        }

        public string Do(params string[] lines) { Send(lines); return Done(); }

        public void Dispose()
        {
            // Closing stdin ends the server's input, and IOException is ignored for a process
            // already gone. A server still running after ten seconds is killed.
            try { process.StandardInput.Close(); } catch (IOException) { }
            if (!process.WaitForExit(10000)) process.Kill();
        }
    }

    /// <summary>
    /// Subscribing in the constructor catches messages from the whole test, including the city
    /// entry done by Join.
    /// </summary>
    protected TwoPlayerTest() { Application.logMessageReceived += Logged; }

    void Logged(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) errors.Add(condition + "\n" + stackTrace);
        logs.Add(condition);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= Logged;
        // The session is left before the server is stopped. server is null when the test never
        // browsed.
        if (SteamP2PManager.activeManager != null) SteamGameManager.Instance.Leave();
        server?.Dispose();
        base.Dispose();
    }

    // The server hosts a new world and is in its city; this process shows the join screen listing it.
    protected void Browse()
    {
        // The server's assets folder sits beside this test's folder, with a -server suffix.
        server = new Other(name, assets + "-server");
        // cashText on the server's screen shows it reached the city's HUD once the 60-frame wait
        // after creating its world is over.
        Assert.Contains("cashText", server.Do("click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 60", "screen"));
        // Only after that does this process build its scene, run one frame and open the join list
        // from the main menu.
        Scene.Build();
        Program.Frames(1);
        Program.Do("click ButtonStartGame");
        Program.Do("click ButtonJoin");
    }

    /// <summary>
    /// Sorting by sibling index makes the array order match the list's row order, which is the
    /// index LobbyRow(Clone)#n clicks.
    /// </summary>
    protected GUIMenuJoin_LobbyScrollListElement[] Rows() => UnityEngine.Object.FindObjectsOfType<GUIMenuJoin_LobbyScrollListElement>().OrderBy(r => r.transform.GetSiblingIndex()).ToArray();

    // Both processes run frames until done() holds here.
    protected void Together(Func<bool> done, int seconds = 30)
    {
        var clock = Stopwatch.StartNew();
        // The server is kept stepping: a new wait 20 is sent only once the previous batch is
        // answered, so at most one batch is outstanding while this side runs one frame per pass.
        server.Send("wait 20");
        while (!done())
        {
            // The limit is real time, checked before each frame.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Program.Frames(1);
            if (server.Idle()) server.Send("wait 20");
        }
        // Waits out the server's last batch so its lines do not turn up in the next Do's output.
        server.Done();
    }

    // Browse, then join the server's lobby and enter its city.
    protected void Join()
    {
        Browse();
        // Finds the row by the server's unique name, among any other lobbies in the shared folder.
        int row = Array.FindIndex(Rows(), r => r.tmp_PlayerNameLobby.text.Contains(name));
        Program.Do("click LobbyRow(Clone)#" + row);
        Program.Do("click JoinGame");
        // Together calls InTheGame after every frame until it returns true.
        Together(SteamGameManager.Instance.InTheGame);
    }
}

public class TwoPlayerTests : TwoPlayerTest
{
    [Fact]
    public void JoinScreenListsTheServersLobbyAndItsOwnButtonsRefreshAndGoBack()
    {
        Browse();
        GUIMenuJoinManager join = GUIMenuManager.Instance.joinManager;
        // This is a function rather than a value because Refresh rebuilds the rows, so each call
        // must look them up anew.
        Func<GUIMenuJoin_LobbyScrollListElement> row = () => Rows().Single(r => r.tmp_PlayerNameLobby.text.Contains(name));
        // The row text ends with the host's name and its world's title, and the players column
        // shows one of four.
        Assert.EndsWith(". " + name + " (" + name + "'s World)", row().tmp_PlayerNameLobby.text);
        Assert.EndsWith(" 1/4", row().tmp_Players.text);
        GUIMenuJoin_LobbyScrollListElement before = row();
        Program.Do("click Refresh");
        Assert.NotSame(before, row()); // listed anew
        Program.Do("click Back");
        Assert.False(join.gameObject.activeSelf);
        Assert.True(GUIMenuManager.Instance.startgameManager.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void JoiningShowsTheConnectingViewThenEntersTheServersCity()
    {
        Browse();
        GUIMenuJoinManager join = GUIMenuManager.Instance.joinManager;
        Program.Do("click LobbyRow(Clone)#" + Array.FindIndex(Rows(), r => r.tmp_PlayerNameLobby.text.Contains(name)));
        Program.Do("click JoinGame");
        // These are checked right after the click, before any frame lets the connection progress.
        Assert.True(join.go_Connecting.activeSelf);
        Assert.False(join.scrollList.gameObject.activeInHierarchy);
        Assert.False(join.btnJoinGame.gameObject.activeSelf);
        Assert.StartsWith("Connecting", join.tmp_Connecting.text);

        Together(SteamGameManager.Instance.InTheGame);
        Assert.False(SteamP2PManager.isServer);
        // The joining client's local player gets net id 1.
        Assert.Equal(new SteamNetId(1), SteamP2PManager.activeManager.LocalPlayer.netId);
        Assert.False(GUIMenuManager.Instance.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheClientLeftAloneLeavesToTheMenuWithoutException()
    {
        Join();
        server.Do("key Escape", "click QuitToMenu", "wait 3");
        // After the server quits to its menu, the client waits until it is no longer in the game.
        Together(() => !SteamGameManager.Instance.InTheGame());
        // Two more frames let the teardown finish before the manager, the menu and the timeout
        // dialog are checked.
        Program.Frames(2);
        Assert.Null(SteamP2PManager.activeManager);
        Assert.True(GUIMenuManager.Instance.mainManager.gameObject.activeSelf);
        Assert.Equal(StringsManager.Get("GUIMenu_DialogManager_ConnectionTimeout"), GUIMenuManager.Instance.dialogManager.tmp_DialogText.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void ChatLinesShowOnBothScreensFromEitherSide()
    {
        Join();
        // The server types and sends a line, and its own screen shows it at once as line0 with its
        // name.
        Assert.Contains("line0: " + name + ": hello", server.Do("key T", "type inputField hello", "key Return", "wait 5", "screen"));
        var line0 = GameObject.Find("line0").GetComponent<TMPro.TextMeshProUGUI>();
        Together(() => line0.text == name + ": hello");

        Program.Do("key T");
        Program.Do("type inputField hi there");
        Program.Do("key Return");
        // The client's own line shows locally with no frame run. On the server it becomes line0
        // and pushes the earlier hello down to line1.
        Assert.Equal(SteamFriends.GetPersonaName() + ": hi there", line0.text);
        string screen = server.Do("wait 20", "screen");
        Assert.Contains("line0: " + SteamFriends.GetPersonaName() + ": hi there", screen);
        Assert.Contains("line1: " + name + ": hello", screen);
    }

    [Fact]
    public void TheServersPlayerAndTimeReachTheClient()
    {
        Join();
        // Single fails unless exactly one non-local player exists, the server's.
        SteamNetworkPlayer other = Assert.Single(SteamP2PManager.activeManager.NonLocalPlayers);
        Assert.True(GameTime.gameMinutes > 0);
        string where = server.Do("axis Vertical 1", "wait 60", "axis Vertical 0", "wait 10");
        // Takes z from the last parenthesised coordinates of the where answer, read with the
        // invariant culture. For example, a line ending in (1.0, 0.0, 3.5) gives 3.5.
        float z = float.Parse(where.Split('(')[1].Split(',')[2].TrimEnd(')', ' ', '\n', '\r'), System.Globalization.CultureInfo.InvariantCulture);
        Assert.True(z > 2f);
        // The client's latest snapshot of the server's player must come within 0.1 of that z.
        Together(() => Mathf.Abs(other.GetLatestSnapshot().position.z - z) < 0.1f);
    }

    [Fact]
    public void TheSyncManagersAreEnabledInTheClientsCity()
    {
        Join();
        Program.Frames(2);
        Assert.True(UnityEngine.Object.FindObjectOfType<NetSyncManager>().enabled); // the server's: AiTests
        Assert.NotNull(NetSyncManagerFireplace.Instance);
        Assert.NotNull(NetSyncManagerLocker.Instance);
    }

    [Fact]
    public void TheBundlesFailToDownloadAndBothSidesReadResources()
    {
        Join();
        // Both bundles stay null after the failed download, yet items still load from Resources.
        Assert.Null(NetSyncManagerBundles.Instance.TextsBundle);
        Assert.Null(NetSyncManagerBundles.Instance.ItemsBundle);
        Assert.Contains(logs, l => l.StartsWith("Unable to download strings"));
        // log is written by the stderr callback's thread, so it is read under the same lock.
        lock (server.log) Assert.Contains("Unable to download strings", server.log.ToString());
        Assert.NotEmpty(MainManager.ItemManagerData.items);
    }
}
