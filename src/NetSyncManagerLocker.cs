/*
 * Keeps a registry of every locker (rubbish bins, coffers and insides) keyed by ID and keeps
 * opening, closing, taking items, taking all and slot stealing in step between the host and
 * clients over Steam P2P. The local Action_ methods act on the static myLocker. On the server they
 * apply the change at once and queue messages to the other players; on a client they mostly queue
 * a request to the server. Incoming messages reach OnClientLockerMsg or OnServerLockerMsg, which
 * read a 5-bit header and dispatch to one handler per message type. Each locker's threadLock
 * guards its contents, network sends from local actions go through AsyncOperationsQueue, and GUI
 * or inventory work from handlers goes through SyncOperationsQueue. OnAwake must run before
 * anything else, because it fills the registry, applies the spawn table config and performs the
 * first scene reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Game.Audio;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class NetSyncManagerLocker : MonoBehaviour
{
    /// <summary>
    /// Singleton assigned in OnAwake; the static message handlers and Get reach the registry only
    /// through it.
    /// </summary>
    public static NetSyncManagerLocker Instance;
    /// <summary>
    /// Filled once in OnAwake from the scene's lockers, keyed by lockerID; Dictionary.Add throws if
    /// two lockers share an ID.
    /// </summary>
    public Dictionary<uint, BaseLocker> allLockers;
    public NetSyncManagerLock netSyncManagerLock;

    /// <summary>
    /// Backing field for myLocker, the locker the local player has open; only the setter writes it
    /// so the typed aliases stay consistent.
    /// </summary>
    private static BaseLocker _myLocker;

    /// <summary>
    /// Setting a locker also sets the one alias matching its type and nulls the other two. Example:
    /// assigning a Coffer leaves myCoffer pointing at it and myRubbin and myInside null.
    /// </summary>
    public static BaseLocker myLocker
    {
        get { return _myLocker;}
        set
        {
            // Closing (null) clears the base reference and all three typed aliases together.
            if (value == null)
            {
                myRubbin = null;
                myCoffer = null;
                myInside = null;
                _myLocker = null;
            }
            else
            {
                // The casts trust the type tag, so a locker whose GetLockerType disagrees with its
                // runtime class would throw InvalidCastException here.
                switch (value.GetLockerType())
                {
                    case BaseLocker.TypeLocker.Rubbin:
                        myRubbin = (RubbishBin) value;
                        myCoffer = null;
                        myInside = null;
                        break;
                    case BaseLocker.TypeLocker.Coffer:
                        myRubbin = null;
                        myCoffer = (Coffer) value;
                        myInside = null;
                        break;
                    case BaseLocker.TypeLocker.Inside:
                        myRubbin = null;
                        myCoffer = null;
                        myInside = (Inside) value;                    
                        break;
                }
                _myLocker = value;
            }
        }
    }

    /// <summary>
    /// Typed views of myLocker, written only by its setter; WantLocalShowItem and
    /// WantLocalShowWarning use myRubbin directly.
    /// </summary>
    public static RubbishBin myRubbin;
    public static Coffer myCoffer;
    public static Inside myInside;

    /// <summary>
    /// Server-side list that OnUpdate scans for expired contents; it is replaced on scene 0 and
    /// cleared when a save is loaded.
    /// </summary>
    public List<BaseLocker> generatedLockersOnServer = new List<BaseLocker>();
    /// <summary>
    /// Shared random source for item-generation seeds; seeds are drawn from 0 to 999.
    /// </summary>
    public static System.Random rnd = new System.Random();
    /// <summary>
    /// Message header values, written in BITCOUNT_FORHEAD bits. ToServer values are dispatched by
    /// OnServerLockerMsg and ToClient values by OnClientLockerMsg.
    /// </summary>
    public class LockerMsgType
    {
        public const uint ToServerWantOpenLocker = 1;
        public const uint ToClientGenerateLocker = 2;
        public const uint ToClientSendContentLocker = 3;
        public const uint ToClientOtherWantOpenLocker = 4;
        public const uint ToServerWantCloseLocker = 5;
        public const uint ToClientOtherWantCloseLocker = 6;
        public const uint ToClientOtherTakeItem = 7;
        public const uint ToServerWantTakeItem = 8;
        public const uint ToClientTakeItem = 9;
        public const uint ToClientOtherLockSlot = 10;
        public const uint ToServerWantStartSteal = 11;
        public const uint ToClientStartSteal = 12;
        public const uint ToClientOtherUnlockSlot = 13;
        public const uint ToServerWantCancelSteal = 14;
        public const uint ToClientOtherTakeAll = 15;
        public const uint ToClientTakeAll = 16;
        public const uint ToServerWantTakeAll = 17;
    }

    /// <summary>
    /// Bit widths for packed fields: 10 bits give IDs 0 to 1023, 5 header bits give 0 to 31, 10
    /// seed bits give 0 to 1023, and 7 index bits give slots 0 to 127.
    /// </summary>
    public const int BITCOUNT_FORID = 10;
    public const int BITCOUNT_FORHEAD = 5;
    public const int BITCOUNT_FORSEED = 10;
    public const int BITCOUNT_FORINDEX = 7;
    /// <summary>
    /// Slot index of the current steal or minigame, read by Action_WantCancelSteal and
    /// Action_WantStopSteal; this class does not assign it.
    /// </summary>
    public static uint minigameSlotIndex = 0;

    /// <summary>
    /// Ensures the locker has a lock in its starting state: an existing Lock is reset rather than
    /// replaced, otherwise a new Lock bound to the locker is created.
    /// </summary>
    public static void AddLock(BaseLocker locker)
    {
        locker.wantLock = true;
        var interacto = InteractoGlobalManager.Instance;
        if (locker.myLock != null)
        {
            locker.myLock.OnReset();
        }
        else
        {
            locker.myLock = new Lock(locker);
        }
    }


    /// <summary>
    /// Order matters here. The registry must exist before LoadSpawnTableKeys can look lockers up,
    /// and the scene handler is called once by hand with scene 0 so the first reset runs without
    /// waiting for the event.
    /// </summary>
    public void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        allLockers = new Dictionary<uint, BaseLocker>();
        // Each locker gets its own OnAwake right after registration, before any spawn table
        // overrides are applied to it.
        BaseLocker[] tmpLockers = Props_Manager.GetAllBaseLockers();

        for (int i = 0; i < tmpLockers.Length; i++)
        {
            allLockers.Add(tmpLockers[i].lockerID, tmpLockers[i]);
            tmpLockers[i].OnAwake();
        }
        
        LoadSpawnTableKeys();

        netSyncManagerLock.OnAwake();

        SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;
        Instance_OnSceneEntered(0);
    }
    
    /// <summary>
    /// Runs only on the server. A generated locker whose generation time plus timeout in game
    /// minutes is earlier than now is offered a restart. Example: generated at 600 with a
    /// 120-minute timeout, it expires once the time passes 720.
    /// </summary>
    public void OnUpdate()
    {
        if (SteamP2PManager.isServer)
        {
            for (int i = 0; i < generatedLockersOnServer.Count; i++)
            {
                if (generatedLockersOnServer[i].timeOfGenerating + generatedLockersOnServer[i].timeTimeoutInGameMinutes <
                    GameTime.getTime())
                {
                    // Only a successful restart removes the entry; a failed one stays and is tried
                    // again next update.
                    if (generatedLockersOnServer[i].TryRestart())
                    {
                        generatedLockersOnServer.RemoveAt(i);
                        // Stepping back after RemoveAt makes the next iteration look at the
                        // element that slid into index i, so none is skipped.
                        i--;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Per-locker overrides parsed from one spawn table line. -1 and nan mean "not set", and Load
    /// skips them; isStealable defaults to 0, so it is always applied.
    /// </summary>
    public class SpawnTableData
    {
        public string table = "default";
        public int time = -1;
        public int islock = -1;
        public int isLockPick = -1;
        public int isStealable;
        public Vector2 openHours = new Vector2(-1, -1);
        public BaseLocker.SizeType type = BaseLocker.SizeType.nan;
        public Lock.LockType lockType = Lock.LockType.nan;

        /// <summary>
        /// Applies the set fields in a fixed order, whatever the key order in the line. Lock
        /// presence comes first so that ISLOCKPICK, OPEN and LOCKTYPE see the lock. Example:
        /// LOCK=TRUE,ISLOCKPICK=FALSE on a coffer sets isLockPick true with hours (0,0), then the
        /// ISLOCKPICK step turns it back to false.
        /// </summary>
        public void Load(BaseLocker locker)
        {
            if (time != -1)
            {
                // The timeout is kept in its configured unit and also converted to game minutes,
                // which OnUpdate compares against GameTime.
                locker.GenerateTimeoutRS = time;
                locker.timeTimeoutInGameMinutes = GameTime.transform_RStoGM(time);
            }
            if (islock != -1)
            {
                // LOCK=FALSE drops any existing lock, so the later lock-dependent steps do nothing
                // for this locker.
                if (islock == 0)
                {
                    if (locker.myLock != null)
                    {
                        locker.myLock = null;
                    }
                }
                else if (islock == 1)
                {
                    // AddLock is used instead of new Lock so that wantLock is set as well.
                    if (locker.myLock == null)
                        AddLock(locker);

                    // An exact type comparison: a class derived from RubbishBin or Coffer takes
                    // the else branch and gets the default opening hours.
                    if (locker.GetType() == typeof(RubbishBin) || locker.GetType() == typeof(Coffer))
                    {
                        locker.myLock.isLockPick = true;
                        locker.myLock.unlockHours = new Vector2(0, 0);
                    }
                    else
                    {
                        locker.myLock.isLockPick = false;
                        // Lockers other than bins and coffers get the global default open and
                        // close hours and cannot be lock-picked unless ISLOCKPICK says so.
                        locker.myLock.unlockHours = new Vector2(GameConfiguration.goldenConfig.time_DefaultOpenHour, GameConfiguration.goldenConfig.time_DefaultCloseHours);
                    }
                }
            }
            if (isLockPick != -1)
            {
                if (locker.myLock != null)
                {
                    if (isLockPick == 0)
                    {
                        locker.myLock.isLockPick = false;
                    }
                    else
                    {
                        locker.myLock.isLockPick = true;
                    }
                }
            }
            // Only Inside lockers have the flag. Since the default is 0, an Inside with no
            // ISSTEALABLE key is made not stealable.
            if (isStealable != -1)
            {
                if (locker.GetLockerType() == BaseLocker.TypeLocker.Inside)
                {
                    var inside = (Inside)locker;
                    if (isStealable == 0)
                    {
                        inside.isStealable = false;
                    }
                    else
                    {
                        inside.isStealable = true;
                    }
                }
            }
            // OPEN takes effect only when both hours are given and the locker has a lock; an
            // Inside also copies the hours to its own openingHours.
            if (openHours.x != -1 && openHours.y != -1)
            {
                if (locker.myLock != null)
                {
                    locker.myLock.unlockHours = openHours;
                    if (locker.GetLockerType() == BaseLocker.TypeLocker.Inside)
                    {
                        var inside = (Inside)locker;
                        inside.openingHours = openHours;
                    }
                }
            }

            if (type != BaseLocker.SizeType.nan)
            {
                locker.mySizeType = type;
                // SetType is rerun so that the locker reflects the new size type.
                locker.SetType();
            }
            
            if (lockType != Lock.LockType.nan && locker.myLock != null)
            {
                locker.myLock.myLockType = lockType;
            }
        }
    }
    /// <summary>
    /// Builds the ID-to-override map from the config file if it exists, otherwise from the built-in
    /// resource, then assigns a spawn table to every registered locker. Line format:
    /// "id;id:KEY=VALUE,KEY=VALUE". Example: "12;13 : table=big, lock=true // x" becomes
    /// "12;13:TABLE=BIG,LOCK=TRUE", giving IDs 12 and 13 with table BIG and a lock.
    /// </summary>
    public void LoadSpawnTableKeys()
    {
        Dictionary<uint, SpawnTableData> tmp = new Dictionary<uint, SpawnTableData>();
        
        string loadPath = MainManager.GetConfigFilePath("spawntableConfig");
        string[] load;
        if (File.Exists(loadPath))
        {
            load = File.ReadAllLines(loadPath);
        }
        else
        {
            TextAsset text = Resources.Load(@"Config/spawntableConfig", typeof(TextAsset)) as TextAsset;
            string[] delimiterChars = { "\r\n" };
            // Resource text is split on CRLF line breaks only.
            load = text.text.Split(delimiterChars, System.StringSplitOptions.None);
        }

        for (int l = 0; l < load.Length; l++)
        {
            string spawnTabletmp = load[l];
            // All spaces are removed, so no key or value can contain one.
            spawnTabletmp = spawnTabletmp.Replace(" ", string.Empty);
            // Everything from the first "//" on is dropped; a line that was only a comment becomes
            // empty and is skipped.
            if (spawnTabletmp.Contains("//"))
            {
                string[] commentSplit = spawnTabletmp.Split(new string[] {"//"}, System.StringSplitOptions.None);
                spawnTabletmp = commentSplit[0];
            }
            if (spawnTabletmp == string.Empty)
                continue;

            // A line with no ':' leaves lineData[1] out of range. That exception, like any parse
            // failure, lands in the empty catch and drops the whole line silently.
            string[] lineData = spawnTabletmp.Split(':');

            try
            {
                string[] id = lineData[0].Split(';');
                uint[] ids = new uint[id.Length];

                for (int i = 0; i < ids.Length; i++)
                {
                    ids[i] = uint.Parse(id[i]);
                }

                SpawnTableData val = new SpawnTableData();
                string data = lineData[1];
                // Upper-casing makes keys case-insensitive and lets boolean values compare against
                // "TRUE"; table names are upper-cased as well.
                data = data.ToUpper();
                string[] dataSplit = data.Split(',');

                foreach (string item in dataSplit)
                {
                    string[] itemSplit = item.Split('=');
                    string key = itemSplit[0];
                    string value = itemSplit[1];
                    switch (key)
                    {
                        case "TABLE":
                            val.table = value;
                            break;
                        case "TIME":
                            val.time = int.Parse(value);
                            break;
                        case "LOCK":
                            // Any value other than TRUE, including a typo, counts as false.
                            val.islock = value == "TRUE" ? 1 : 0;
                            break;
                        case "LOCKTYPE":
                            // Enum.Parse ignores case here, and an unknown name throws, which
                            // discards the line.
                            val.lockType = (Lock.LockType)Enum.Parse(typeof(Lock.LockType), value, true);
                            break;
                        case "ISLOCKPICK":
                            val.isLockPick = value == "TRUE" ? 1 : 0;
                            break;
                        case "TYPE":
                            val.type = (BaseLocker.SizeType) Enum.Parse(typeof(BaseLocker.SizeType), value, true);
                            break;
                        case "ISSTEALABLE":
                            val.isStealable = value == "TRUE" ? 1 : 0;
                            break;
                        case "OPEN":
                            // OPEN expects "from-to", e.g. "8-20" gives (8, 20). Any other number
                            // of parts logs an error and leaves openHours unset.
                            string[] open = value.Split('-');
                            if (open.Length == 2)
                            {
                                var openHourFrom = float.Parse(open[0]);
                                var openHourTo = float.Parse(open[1]);
                                val.openHours = new Vector2(openHourFrom, openHourTo);
                            }
                            else
                            {
                                Debug.LogError((l + 1) + ": " + "na radku neplatny klic \"" + key + " \" v souboru spawntableConfig.txt radek zni: " + spawnTabletmp);
                            }
                            break;
                        // An unknown key logs an error, and continue moves on to the next pair, so
                        // the rest of the line still applies.
                        default:
                                Debug.LogError((l) + ": " + "na radku neplatny klic \"" + key + " \" v souboru spawntableConfig.txt radek zni: " + spawnTabletmp);
                            continue;
                    }
                }

                // One SpawnTableData instance is shared by every ID on the line. The first line
                // naming an ID wins, and later lines for that ID are ignored.
                for (int i = 0; i < ids.Length; i++)
                {
                    if (!tmp.ContainsKey(ids[i]))
                    {
                        tmp.Add(ids[i], val);
                    }
                }
            }
            catch
            {
            }
        }

        // Bins take tables from the bin set and every other locker type from the coffer set. The
        // key stored is the title of the table the manager returned.
        foreach (KeyValuePair<uint, BaseLocker> tmpLocker in allLockers)
        {
            if (tmp.ContainsKey(tmpLocker.Key))
            {
                BaseSpawnItemTable table;
                if (tmpLocker.Value.GetLockerType() == BaseLocker.TypeLocker.Rubbin)
                {
                    table = SpawnItemTableManager.GetSpawnTableBin(tmp[tmpLocker.Key].table);
                }
                else
                {
                    table = SpawnItemTableManager.GetSpawnTableCoffer(tmp[tmpLocker.Key].table);
                }
                tmpLocker.Value.spawnTableKey = table.GetTitle();
                tmpLocker.Value.mySpawnTable = table;
                tmp[tmpLocker.Key].Load(tmpLocker.Value);
            }
            else
            {
                // With no config entry the key is "DEFAULT", except that bins use their size type
                // name followed by "_BIN1".
                tmpLocker.Value.spawnTableKey = "DEFAULT";

                if (tmpLocker.Value.GetLockerType() == BaseLocker.TypeLocker.Rubbin)
                {
                        tmpLocker.Value.spawnTableKey = tmpLocker.Value.mySizeType + "_BIN1";
                }

                if (tmpLocker.Value.GetLockerType() == BaseLocker.TypeLocker.Rubbin)
                {
                    tmpLocker.Value.mySpawnTable = SpawnItemTableManager.GetSpawnTableBin(tmpLocker.Value.spawnTableKey);
                }
                else
                {
                    tmpLocker.Value.mySpawnTable = SpawnItemTableManager.GetSpawnTableCoffer(tmpLocker.Value.spawnTableKey);
                }
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown ID because BaseLocker is a reference type; every caller in this
    /// class checks for that except LoadLockers.
    /// </summary>
    public static BaseLocker Get(uint lockerID)
    {
        BaseLocker l;
        Instance.allLockers.TryGetValue(lockerID, out l);
        return l;
    }

    // SCENE CHANGED //

    private void Instance_OnSceneEntered(uint sceneID)
    {
        // Only scene 0 triggers a reset. Each locker has its type reapplied, its generated flag
        // cleared, its player, forced-item and locked-slot sets emptied and its lock reset. The
        // local open locker is cleared through the setter, which also nulls the aliases.
        if (sceneID == 0)
        {
            // Replaced rather than cleared; Instance is this object once OnAwake has run.
            Instance.generatedLockersOnServer = new List<BaseLocker>();
            foreach (KeyValuePair<uint, BaseLocker> lopedka in allLockers)
            {
                lopedka.Value.SetType();
                lopedka.Value.isGenerated = false;
                lopedka.Value.activePlayers.Clear();
                lopedka.Value.inAreaPlayers.Clear();
                lopedka.Value.forcedItems.Clear();
                lopedka.Value.lockedSlots.Clear();
                if (lopedka.Value.myLock != null)
                {
                    lopedka.Value.myLock.OnReset();
                }
            }

            myLocker = null;
        }
    }

    /// <summary>
    /// Only clients report area entry, by marking the area dirty; the server does nothing here.
    /// </summary>
    public void Action_AddInAreaPlayer(BaseLocker locker)
    {
        if (!SteamP2PManager.isServer)
        {
            NetSyncManagerArea.Instance.AreaIsDirty(locker, true);
        }
    }

    public void Action_DeleteInAreaPlayer(BaseLocker locker)
    {
        if (!SteamP2PManager.isServer)
        {
            NetSyncManagerArea.Instance.AreaIsDirty(locker, false);
        }
    }

    /// <summary>
    /// Opens a locker for the local player under its threadLock. The server applies everything at
    /// once: it optionally unlocks, registers the player, and either generates contents from a
    /// fresh seed or shows the existing ones and tells the other active players. A client unlocks
    /// locally, shows a GUI waiting for confirmation and asks the server, which answers with
    /// GenerateLocker or SendContentLocker.
    /// </summary>
    public void Action_WantOpenLocker(BaseLocker locker, bool unlockLocker)
    {
        lock (locker.threadLock)
        {
            SteamNetworkPlayer _localPlayer = SteamP2PManager.activeManager.LocalPlayer;
            if (SteamP2PManager.isServer)
            {
                if (unlockLocker)
                {
                    if (locker.myLock != null)
                    {
                        // Unlocking only happens on a real status change, so an already unlocked
                        // lock sends no Lock messages.
                        if (locker.myLock.actualStatus != Lock.LockStatus.Unlocked)
                        {
                            locker.myLock.actualStatus = Lock.LockStatus.Unlocked;

                            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                            {
                                // The queued lambda reads inAreaPlayers and activePlayers when the
                                // queue is processed, not at the moment of enqueueing.
                                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                                {
                                    for (int i = 0; i < locker.inAreaPlayers.Count; i++)
                                    {
                                        SteamNetworkPlayer p = locker.inAreaPlayers[i];
                                        if (p == _localPlayer)
                                            continue;
                                        // Players near the locker who are not using it get the
                                        // Lock status update; the opener and active users are
                                        // skipped.
                                        if (locker.activePlayers.Contains(p))
                                            continue;
                                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                        writer.StartMessage(MsgType.Lock);
                                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                        // Lock messages built in this class start with a single 0
                                        // bit, then the 10-bit ID and a 2-bit status, so a status
                                        // must be 0 to 3.
                                        bw.WriteBits(1, 0);

                                        bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                                        bw.WriteBits(2, (uint) locker.myLock.actualStatus);

                                        bw.WriteToNetworkWriter(writer);
                                        SteamP2PManager.activeManager.SendWriter(p.ownerId, writer,
                                            EP2PSend.k_EP2PSendReliable);
                                    }
                                });
                            }
                        }
                    }
                }


                // The player is recorded as using this locker before AddActivePlayer, and on both
                // host and client paths.
                _localPlayer.data.myLockerID = locker.lockerID;
                locker.AddActivePlayer(_localPlayer, true, true, true);
                if (!locker.isGenerated)
                {
                    // rnd.Next(0, 1000) gives 0 to 999, which fits the 10 bits used when the seed
                    // is sent to a client.
                    uint seed = (uint)rnd.Next(0, 1000);
                    locker.GenerateItems(seed);
                    locker.StartServerTimeout();
                    // The host passes true to CreateGUI and clients pass false; each client's GUI
                    // is confirmed later by GUI_ConfirmFromServer.
                    locker.CreateGUI(true);
                }
                else
                {
                    locker.CreateGUI(true);
                    lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                        {
                            for (int i = 0; i < locker.activePlayers.Count; i++)
                            {
                                if (locker.activePlayers[i] == _localPlayer)
                                    continue;
                                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                writer.StartMessage(MsgType.Locker);
                                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherWantOpenLocker);

                                bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                                bw.Write(_localPlayer.netId);
                                // Carries the opener's netId and unlock flag, read in this order
                                // by OnClientOtherWantOpenLocker.
                                bw.Write(unlockLocker);

                                bw.WriteToNetworkWriter(writer);
                                SteamP2PManager.activeManager.SendWriter(locker.activePlayers[i].ownerId, writer,
                                    EP2PSend.k_EP2PSendReliable);
                            }
                        });
                    }
                }
            }
            else
            {
                if (unlockLocker)
                {
                    if (locker.myLock != null)
                    {
                        // The client sets the status locally without waiting; the server sets it
                        // again and informs nearby players.
                        locker.myLock.actualStatus = Lock.LockStatus.Unlocked;
                    }
                }

                _localPlayer.data.myLockerID = locker.lockerID;
                locker.CreateGUI(false);
                lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Locker);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantOpenLocker);

                        bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                        // Only the ID and the unlock flag are sent; the server identifies the
                        // opener from the message sender.
                        bw.Write(unlockLocker);


                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                    });
                }
            }
        }
    }


    /// <summary>
    /// Queues the local player's slot index for the next client snapshot. The packet ID one past
    /// the last snapshot marks which packet carries it, and warning false distinguishes it from
    /// WantLocalShowWarning.
    /// </summary>
    public void ChangeLocalLockerIndex(uint newIndex)
    {
        MsgDataHolder localData = SteamP2PManager.activeManager.LocalPlayer.data;
        localData.clientSnapshotMsg.lockerIndex = newIndex;
        localData.clientSnapshotMsg.lockerIndexDirty = true;
        localData.clientSnapshotMsg.warning = false;
        localData.myLockerIndexPacketID = localData.snapshotMsg.packetID + 1;
    }

    /// <summary>
    /// Server-side record of a remote player's current slot index, which later close and steal
    /// handling reads.
    /// </summary>
    public void ChangePlayerLockerIndex(SteamNetworkPlayer player, uint newIndex)
    {
        player.data.myLockerIndex = newIndex;
    }

    /// <summary>
    /// Closes the local player's open locker; it does nothing when none is open. The player's
    /// locker ID is cleared first. If their current slot was locked (for example mid-steal),
    /// UnlockSlot frees it and the index goes into the message. The server may lock the locker,
    /// then closes locally and informs the other active players; a client does the same locally and
    /// sends the request to the server.
    /// </summary>
    public void Action_WantCloseLocker(bool isPermanent = false, bool lockLocker = false)
    {
        if (myLocker == null)
            return;
        SteamNetworkPlayer _localPlayer = SteamP2PManager.activeManager.LocalPlayer;
        _localPlayer.data.myLockerID = 0;
        lock (myLocker.threadLock)
        {
            uint index = SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex;
            // Only when UnlockSlot reports a released slot is the 7-bit index appended to the
            // outgoing message.
            bool unlockSlot = myLocker.UnlockSlot(index);
            if (SteamP2PManager.isServer)
            {
                if (lockLocker)
                {
                    if (myLocker.myLock != null)
                    {
                        if (myLocker.myLock.actualStatus != Lock.LockStatus.Locked)
                        {
                            myLocker.myLock.actualStatus = Lock.LockStatus.Locked;
                            // Locking also clears the lock's generated flag.
                            myLocker.myLock.isGenerated = false;
                            BaseLocker _lockedLocker = myLocker; // the queued work runs after myLocker is reset
                            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                            {
                                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                                {
                                    for (int i = 0; i < _lockedLocker.inAreaPlayers.Count; i++)
                                    {
                                        SteamNetworkPlayer p = _lockedLocker.inAreaPlayers[i];
                                        if (p == _localPlayer)
                                            continue;
                                        if (_lockedLocker.activePlayers.Contains(p))
                                            continue;
                                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                        writer.StartMessage(MsgType.Lock);
                                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                        bw.WriteBits(1, 0);

                                        bw.WriteBits(BITCOUNT_FORID, _lockedLocker.lockerID);
                                        bw.WriteBits(2, (uint) _lockedLocker.myLock.actualStatus);

                                        bw.WriteToNetworkWriter(writer);
                                        SteamP2PManager.activeManager.SendWriter(p.ownerId, writer,
                                            EP2PSend.k_EP2PSendReliable);
                                    }
                                });
                            }
                            // Clears the interaction entry at the current index so the interaction
                            // state is refreshed after locking.
                            InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                        }
                    }
                }
                // The local player is removed before the broadcast runs, so the player list the
                // queued lambda walks no longer contains them.
                myLocker.DeleteActivePlayer(_localPlayer.netId, true);
                BaseLocker _localLocker = myLocker;
                myLocker.CloseGUI(isPermanent);

                // Through the setter, this also nulls myRubbin, myCoffer and myInside.
                myLocker = null;
                lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                    {
                        for (int i = 0; i < _localLocker.activePlayers.Count; i++)
                        {
                            if (_localLocker.activePlayers[i] == _localPlayer)
                                continue;
                            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Locker);
                            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                            bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherWantCloseLocker);

                            bw.WriteBits(BITCOUNT_FORID, _localLocker.lockerID);
                            bw.Write(_localPlayer.netId);
                            // Wire order: header, ID, closer netId, lock flag, unlock flag, then
                            // an index only if the unlock flag is set.
                            // OnClientOtherWantCloseLocker and OnServerWantCloseLocker read in
                            // this order.
                            bw.Write(lockLocker);
                            bw.Write(unlockSlot);
                            if (unlockSlot)
                            {
                                bw.WriteBits(BITCOUNT_FORINDEX, index);
                            }

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(_localLocker.activePlayers[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
                        }
                    });
                }
                
            }
            else
            {
                if (lockLocker)
                {
                    if (myLocker.myLock != null)
                    {
                        // The client applies the lock status locally; the server repeats it and
                        // informs the others.
                        myLocker.myLock.actualStatus = Lock.LockStatus.Locked;
                        InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                    }
                }
                // The ID is taken before myLocker is cleared, because the queued lambda runs
                // afterwards.
                uint lockerId = myLocker.lockerID;
                myLocker.DeleteActivePlayer(SteamP2PManager.activeManager.LocalPlayer.netId, true);
                myLocker.CloseGUI(isPermanent);

                myLocker = null;
            


                lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Locker);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantCloseLocker);
                        bw.WriteBits(BITCOUNT_FORID, lockerId);
                        bw.Write(_localPlayer.netId);
                        bw.Write(lockLocker);
                        bw.Write(unlockSlot);
                        if (unlockSlot)
                        {
                            bw.WriteBits(BITCOUNT_FORINDEX, index);
                        }

                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                    });
                }
               
            }
        }
    }


    /// <summary>
    /// Starts a steal (coffer or inside) or a minigame (bin) on a slot. The server locks the slot,
    /// starts the matching GUI and tells active players the slot is locked. A client only asks; the
    /// server grants with ToClientStartSteal or stays silent if the slot is taken.
    /// </summary>
    void Action_WantTakeItem_StartSteal(uint myIndex)
    {
        if (SteamP2PManager.isServer)
        {
            myLocker.LockSlot(myIndex);
            if (myLocker.GetTypeInteracto() == BaseInteracto.TypeInteracto.Coffer ||
                myLocker.GetTypeInteracto() == BaseInteracto.TypeInteracto.Inside)
            {
                GUIManager.GUICloset.StartSteal(myIndex);
            }
            else
            {
                GUIManager.GUIRubBin.StartMinigame(myIndex);
            }


            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                {
                    for (int i = 0; i < myLocker.activePlayers.Count; i++)
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Locker);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        
                            bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherLockSlot);

                        bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                        bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(myLocker.activePlayers[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
                    }
                });
            }
        }
        else
        {
            // No local state changes on a client until the server grants the slot.
            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
            {
                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                {
                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                    writer.StartMessage(MsgType.Locker);
                    BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                    
                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantStartSteal);

                    bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                    bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                    bw.WriteToNetworkWriter(writer);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                });
            }
        }
    }

    /// <summary>
    /// Cancels the current steal or minigame at minigameSlotIndex. Nothing happens unless
    /// UnlockSlot actually frees that slot, so a second cancel sends no second message.
    /// </summary>
    public void Action_WantCancelSteal()
    {
        if (myLocker == null)
            return;
        lock (myLocker.threadLock)
        {
            // A local copy of the static index is captured by the queued lambda, so a later change
            // to the static does not alter the queued message.
            uint minigameSlotIndex = NetSyncManagerLocker.minigameSlotIndex;
            if (SteamP2PManager.isServer)
            {
                if (myLocker.UnlockSlot(minigameSlotIndex))
                {
                    // Bins run a minigame, while coffers and insides use the closet steal GUI.
                    if (myLocker.GetLockerType() == BaseLocker.TypeLocker.Rubbin)
                    {
                        GUIManager.GUIRubBin.StopMinigame();
                    }
                    else
                    {
                        GUIManager.GUICloset.StopSteal();
                    }

                    lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                        {
                            for (int i = 0; i < myLocker.activePlayers.Count; i++)
                            {
                                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                writer.StartMessage(MsgType.Locker);
                                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                
                                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherUnlockSlot);

                                bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                                bw.WriteBits(BITCOUNT_FORINDEX, minigameSlotIndex);

                                bw.WriteToNetworkWriter(writer);
                                SteamP2PManager.activeManager.SendWriter(myLocker.activePlayers[i].ownerId, writer,
                                    EP2PSend.k_EP2PSendReliable);
                            }
                        });
                    }
                }

            }
            else
            {
                if (myLocker.UnlockSlot(minigameSlotIndex))
                {
                    if (myLocker.GetLockerType() == BaseLocker.TypeLocker.Rubbin)
                    {
                        GUIManager.GUIRubBin.StopMinigame();
                    }
                    else
                    {
                        GUIManager.GUICloset.StopSteal();
                    }

                    lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                        {
                            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Locker);
                            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                            
                                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantCancelSteal);

                            bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                            bw.WriteBits(BITCOUNT_FORINDEX, minigameSlotIndex);

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer,
                                EP2PSend.k_EP2PSendReliable);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes one item from the open locker, or starts a steal instead. A bin item with buffetGame
    /// set, or a stealable item in any other locker, goes to Action_WantTakeItem_StartSteal.
    /// Otherwise the server moves the item into the inventory and tells other active players. A
    /// client only sends the request, and its inventory changes when ToClientTakeItem arrives.
    /// </summary>
    public void Action_WantTakeItem(uint myIndex)
    {
        if (myLocker == null)
            return;
        lock (myLocker.threadLock)
        {
            // An empty slot in range ends the call without any message.
            if (myLocker.ItemsPosition.Length > myIndex)
            {
                if (myLocker.ItemsPosition[myIndex] == null)
                {
                    return;
                }
            }

            BaseItem item = myLocker.ItemsPosition[myIndex];

            switch (myLocker.GetLockerType())
            {
                case BaseLocker.TypeLocker.Rubbin:
                    if (item.buffetGame)
                    {
                        Action_WantTakeItem_StartSteal(myIndex);
                        return;
                    }
                    break;
                default:
                    if (item.isStealable)
                    {
                        Action_WantTakeItem_StartSteal(myIndex);
                        return;
                    }
                    break;
            }

            // The item is resolved to its included item and then processed before it reaches the
            // inventory, the same two steps the take-all and client-confirmation paths use.
            item = BaseItem.GetInclusedItem(item);
            item = BaseItem.ProcessInclusedItem(item);


                AudioEffects.instance.PlayUISound(AudioHashDatabase.HashClicked);

            GUISheetItemDetail.Show(null);

            if (SteamP2PManager.isServer)
            {
                // The host updates its inventory, the locker and the notification immediately,
                // then queues the broadcast.
                Character.AddItemToInventory(item);
                myLocker.DeleteItem(myIndex);
                NotificationManager.RecieveItem(item);
                lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                    {
                        for (int i = 0; i < myLocker.activePlayers.Count; i++)
                        {
                            if (myLocker.activePlayers[i] == SteamP2PManager.activeManager.LocalPlayer)
                                continue;
                            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Locker);
                            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                            bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherTakeItem);

                            bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                            bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(myLocker.activePlayers[i].ownerId, writer,
                                EP2PSend.k_EP2PSendReliable);
                        }
                    });
                }
            }
            else
            {
                lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Locker);

                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantTakeItem);

                        bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                        bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer,
                            EP2PSend.k_EP2PSendReliable);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Takes every item whose isStealable is false, leaving stealable items in place. oneStealable
    /// becomes true once any such item exists. Example: slots [coin (false), empty, ring (true)]
    /// take the coin, leave the ring, and the message is sent. With nothing takeable, no sound and
    /// no message.
    /// </summary>
    public void Action_WantTakeAll()
    {
        if (myLocker == null)
            return;
        lock (myLocker.threadLock)
        {
            if (SteamP2PManager.isServer)
            {
                bool oneStealable = false;
                for (int i = 0; i < myLocker.ItemsPosition.Length; i++)
                {
                    BaseItem item = myLocker.ItemsPosition[i];
                    if (item == null)
                        continue;
                    if (item.isStealable == false)
                    {
                        oneStealable = true;
                        item = BaseItem.GetInclusedItem(item);
                        item = BaseItem.ProcessInclusedItem(item);
                        GUISheetItemDetail.Show(null);
                        Character.AddItemToInventory(item);
                        myLocker.DeleteItem((uint) i);
                        NotificationManager.RecieveItem(item);
                    }
                }

                if (oneStealable)
                {
                        AudioEffects.instance.PlayUISound(AudioHashDatabase.HashClicked);
                    lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                        {
                            for (int i = 0; i < myLocker.activePlayers.Count; i++)
                            {
                                if (myLocker.activePlayers[i] == SteamP2PManager.activeManager.LocalPlayer)
                                    continue;
                                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                writer.StartMessage(MsgType.Locker);
                                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherTakeAll);

                                bw.WriteBits(NetSyncManagerLocker.BITCOUNT_FORID, myLocker.lockerID);

                                bw.WriteToNetworkWriter(writer);
                                SteamP2PManager.activeManager.SendWriter(myLocker.activePlayers[i].ownerId, writer,
                                    EP2PSend.k_EP2PSendReliable);
                            }
                        });
                    }
                }
            }
            else
            {
                // A client only checks whether anything would be taken before asking the server;
                // removal and the inventory change wait for ToClientTakeAll.
                bool oneStealable = false;
                for (int i = 0; i < myLocker.ItemsPosition.Length; i++)
                {
                    BaseItem item = myLocker.ItemsPosition[i];
                    if (item == null)
                        continue;
                    if (item.isStealable == false)
                    {
                        oneStealable = true;
                    }
                }

                if (oneStealable)
                {
                    // The ID is captured now because the queued lambda may run after myLocker
                    // changes.
                    uint lockerId = myLocker.lockerID;
                    lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                        {
                            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Locker);

                            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                            bw.WriteBits(NetSyncManagerLocker.BITCOUNT_FORHEAD, NetSyncManagerLocker.LockerMsgType.ToServerWantTakeAll);

                            bw.WriteBits(NetSyncManagerLocker.BITCOUNT_FORID, lockerId);

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer,
                                EP2PSend.k_EP2PSendReliable);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a successful steal or minigame on minigameSlotIndex. For a bin, buffetGame is cleared,
    /// the minigame stops and the slot is unlocked and announced. For other lockers the item's
    /// isStealable is cleared, so the take that follows the lock block goes through the normal take
    /// path instead of starting another steal.
    /// </summary>
    public void Action_WantStopSteal()
    {
        if (myLocker == null)
            return;

        bool takeLastItem;
        lock (myLocker.threadLock)
        {
            uint myIndex = NetSyncManagerLocker.minigameSlotIndex;
            takeLastItem = false;
            // An emptied slot ends the call, so takeLastItem stays false.
            if (myLocker.ItemsPosition[myIndex] == null)
                return;
            switch (myLocker.GetLockerType())
            {
                case BaseLocker.TypeLocker.Rubbin:
                    myLocker.ItemsPosition[myIndex].buffetGame = false;
                    GUIManager.GUIRubBin.StopMinigame();
                    if (myLocker.UnlockSlot(myIndex))
                    {
                        if (SteamP2PManager.isServer)
                        {
                            // The server sends right away on the calling thread using the Sync
                            // writer pair, addressing the locker's active players with the list
                            // overload of SendWriter.
                            SteamNetworkWriter writer = SteamP2PManager.activeManager.SyncNetWriter;
                            writer.StartMessage(MsgType.Locker);
                            BitWriter bw = SteamP2PManager.activeManager.SyncBw;
                            bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherUnlockSlot);
                            bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                            bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(myLocker.activePlayers, writer, EP2PSend.k_EP2PSendReliable);
                        }
                        else
                        {
                            // A client reports the end of a bin minigame as a cancel, so the
                            // server unlocks the slot for everyone else.
                            lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
                            {
                                SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
                                {
                                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                                    writer.StartMessage(MsgType.Locker);
                                    BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToServerWantCancelSteal);
                                    bw.WriteBits(BITCOUNT_FORID, myLocker.lockerID);
                                    bw.WriteBits(BITCOUNT_FORINDEX, myIndex);

                                    bw.WriteToNetworkWriter(writer);
                                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer,
                                        EP2PSend.k_EP2PSendReliable);
                                });
                            }
                        }
                    }

                    break;
                default:
                    takeLastItem = true;
                    myLocker.ItemsPosition[myIndex].isStealable = false;
                    GUIManager.GUICloset.StopSteal();
                    break;
            }
        }

        if (takeLastItem)
        {
            // Uses the local player's current slot index, which is sent in snapshots via
            // ChangeLocalLockerIndex.
            Action_WantTakeItem(SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex);
        }
    }

    /// <summary>
    /// Writes only the 10-bit locker ID. OnServerAddInAreaPlayer and OnServerDeleteInAreaPlayer
    /// read exactly this field.
    /// </summary>
    public void InsertAreaData(BaseLocker locker, BitWriter bw)
    {
        bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
    }

    /// <summary>
    /// Loads the payload into the shared AsyncBr, reads the 5-bit header and dispatches to the
    /// client handler. ToServer or unknown headers are ignored, and for GenerateLocker the 10-bit
    /// field that follows is passed on as the seed.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnClientLockerMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);

        uint msgIndex = br.ReadBits(BITCOUNT_FORHEAD);
        switch (msgIndex)
        {
            case LockerMsgType.ToClientGenerateLocker:
                Instance.OnClientGenerateLocker(br.ReadBits(BITCOUNT_FORID));
                break;
            case LockerMsgType.ToClientSendContentLocker:
                Instance.OnClientSendContentLocker(br);
                break;
            case LockerMsgType.ToClientOtherWantOpenLocker:
                Instance.OnClientOtherWantOpenLocker( br);
                break;
            case LockerMsgType.ToClientOtherWantCloseLocker:
                Instance.OnClientOtherWantCloseLocker(br);
                break;
            case LockerMsgType.ToClientOtherTakeItem:
                Instance.OnClientOtherTakeItem(br);
                break;
            case LockerMsgType.ToClientTakeItem:
                Instance.OnClientTakeItem( br);
                break;
            case LockerMsgType.ToClientOtherTakeAll:
                Instance.OnClientOtherTakeAll(br);
                break;
            case LockerMsgType.ToClientTakeAll:
                Instance.OnClientTakeAll( br);
                break;
            case LockerMsgType.ToClientOtherLockSlot:
                Instance.OnClientOtherLockSlot(br);
                break;
            case LockerMsgType.ToClientStartSteal:
                Instance.OnClientStartSteal(br);
                break;
            case LockerMsgType.ToClientOtherUnlockSlot:
                Instance.OnClientOtherUnlockSlot(br);
                break;
        }
    }

    /// <summary>
    /// Like the other client handlers, this reads the 10-bit ID first and drops the message unless
    /// it names the locker this client has open; the remaining bits are then left unread.
    /// </summary>
    private void OnClientOtherUnlockSlot(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;


        uint myIndex = br.ReadBits(BITCOUNT_FORINDEX);

        lock (myLocker.threadLock)
        {
            myLocker.UnlockSlot(myIndex);
        }
    }

    /// <summary>
    /// The server granted this client's steal. The slot is locked at once under the locker lock,
    /// and starting the GUI is queued on SyncOperationsQueue like the other GUI work from handlers.
    /// </summary>
    private void OnClientStartSteal(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;

        lock (myLocker.threadLock)
        {
            uint lockerIndex = br.ReadBits(BITCOUNT_FORINDEX);

            myLocker.LockSlot(lockerIndex);

            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() =>
                {
                    // Coffers and insides use the closet steal, and everything else gets the bin
                    // minigame, matching Action_WantTakeItem_StartSteal.
                    if (myLocker.GetTypeInteracto() == BaseInteracto.TypeInteracto.Coffer || myLocker.GetTypeInteracto() == BaseInteracto.TypeInteracto.Inside)
                    {
                        GUIManager.GUICloset.StartSteal(lockerIndex);
                    }
                    else
                    {
                        GUIManager.GUIRubBin.StartMinigame(lockerIndex);
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Another player is stealing from this slot, so it is only marked locked here.
    /// </summary>
    private void OnClientOtherLockSlot(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;

        lock (myLocker.threadLock)
        {
            uint myIndex = br.ReadBits(BITCOUNT_FORINDEX);

            myLocker.LockSlot(myIndex);
        }
    }

    /// <summary>
    /// The server confirmed this client's take. The item is resolved and removed from the locker
    /// under the lock, while processing, the inventory add and the notification are queued on
    /// SyncOperationsQueue. An out-of-range index or empty slot changes nothing.
    /// </summary>
    private void OnClientTakeItem(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;


        lock (myLocker.threadLock)
        {
            uint myIndex = br.ReadBits(BITCOUNT_FORINDEX);

            if (myLocker.ItemsPosition.Length > myIndex)
            {
                BaseItem myItem = myLocker.ItemsPosition[myIndex];
                if (myItem == null)
                    return;

                myItem = BaseItem.GetInclusedItem(myItem);

                myLocker.DeleteItem(myIndex);

                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() =>
                    {
                        myItem = BaseItem.ProcessInclusedItem(myItem);
                        Character.AddItemToInventory(myItem);
                        NotificationManager.RecieveItem(myItem);
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Another player took the item; only the locker's slot is cleared here.
    /// </summary>
    private void OnClientOtherTakeItem(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;


        lock (myLocker.threadLock)
        {
            uint myIndex = br.ReadBits(BITCOUNT_FORINDEX);

            myLocker.DeleteItem(myIndex);
        }
    }

    /// <summary>
    /// Mirrors the server's take-all rule on this client's copy: every item whose isStealable is
    /// false is removed.
    /// </summary>
    private void OnClientOtherTakeAll(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;


        lock (myLocker.threadLock)
        {
            for (int i = 0; i < myLocker.ItemsPosition.Length; i++)
            {
                BaseItem item = myLocker.ItemsPosition[i];
                if (item == null)
                    continue;
                if (item.isStealable == false)
                {
                    myLocker.DeleteItem((uint) i);
                }
            }
        }
    }

    /// <summary>
    /// The server confirmed this client's take-all. Matching items are resolved and removed under
    /// the lock, then one sound plus the inventory additions and notifications run later on
    /// SyncOperationsQueue.
    /// </summary>
    private void OnClientTakeAll(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;


        lock (myLocker.threadLock)
        {
            bool oneStealable = false;
            List<BaseItem> takenItems = new List<BaseItem>();
            for (int i = 0; i < myLocker.ItemsPosition.Length; i++)
            {
                BaseItem item = myLocker.ItemsPosition[i];
                if (item == null)
                    continue;
                if (item.isStealable == false)
                {
                    oneStealable = true;
                    item = BaseItem.GetInclusedItem(item);
                    myLocker.DeleteItem((uint) i);
                    takenItems.Add(item);
                }
            }

            if (oneStealable)
            {
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() =>
                    {
                            AudioEffects.instance.PlayUISound(AudioHashDatabase.HashClicked);
                        for (int i = 0; i < takenItems.Count; i++)
                        {
                            GUISheetItemDetail.Show(null);
                            takenItems[i] = BaseItem.ProcessInclusedItem(takenItems[i]);
                            Character.AddItemToInventory(takenItems[i]);
                            NotificationManager.RecieveItem(takenItems[i]);
                        }
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Another player closed the same locker. Their netId is matched among the non-local players
    /// and their locker ID cleared. Then they are removed from the active list, the lock flag is
    /// applied, and a slot they held is unlocked if the optional index is present. If the netId is
    /// unknown, the rest of the message is not read.
    /// </summary>
    private void OnClientOtherWantCloseLocker(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;

        lock (myLocker.threadLock)
        {
            SteamNetId netID = br.ReadNetId();
            SteamNetworkPlayer _leavePlayer = null;
            for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netID)
                {
                    _leavePlayer = SteamP2PManager.activeManager.NonLocalPlayers[i];
                    _leavePlayer.data.myLockerID = 0;
                    break;
                }
            }

            if (_leavePlayer == null)
                return;

            myLocker.DeleteActivePlayer(netID, false);
            bool lockLocker = br.ReadBool();
            if (lockLocker)
            {
                if (myLocker.myLock != null)
                {
                    if (myLocker.myLock.actualStatus != Lock.LockStatus.Locked)
                    {
                        myLocker.myLock.actualStatus = Lock.LockStatus.Locked;
                    }
                }
            }

            bool unlock = br.ReadBool();
            if (unlock)
            {
                uint myIndex = br.ReadBits(BITCOUNT_FORINDEX);
                myLocker.UnlockSlot(myIndex);
            }
        }
    }

    /// <summary>
    /// Another player opened the same locker. They are recorded with this locker's ID and starting
    /// slot index, added as active, and the lock is unlocked if they unlocked it. An unknown netId
    /// stops processing before the unlock flag is read.
    /// </summary>
    void OnClientOtherWantOpenLocker(BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        if (myLocker == null || myLocker.lockerID != LockerID)
            return;

        lock (myLocker.threadLock)
        {
            SteamNetId netID = br.ReadNetId();
            SteamNetworkPlayer _newPlayer = null;
            for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netID)
                {
                    _newPlayer = SteamP2PManager.activeManager.NonLocalPlayers[i];
                    break;
                }
            }

            if (_newPlayer == null)
            {
                return;
            }

            _newPlayer.data.myLockerID = myLocker.lockerID;
            _newPlayer.data.myLockerIndex = NetSyncManagerLocker.myLocker.STARTINDEX;

            myLocker.AddActivePlayer(_newPlayer, false, true, true);

            bool unlockLocker = br.ReadBool();

            if (unlockLocker)
            {
                if (myLocker.myLock != null)
                {
                    if (myLocker.myLock.actualStatus != Lock.LockStatus.Unlocked)
                    {
                        myLocker.myLock.actualStatus = Lock.LockStatus.Unlocked;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the full contents serialized by the server with Serialize. No ID is read, so it is
    /// applied to whichever locker this client has open, then the waiting GUI is confirmed.
    /// </summary>
    private void OnClientSendContentLocker(BitReader br)
    {
        if (myLocker == null)
            return;
        lock (myLocker.threadLock)
        {
            myLocker.Init(br);
            myLocker.GUI_ConfirmFromServer();
        }
    }

    /// <summary>
    /// Receives the server's seed and calls GenerateItems with it, so the client's contents match
    /// the server's as long as generation is deterministic for a seed. The local player is then
    /// added as active and the GUI confirmed.
    /// </summary>
    private void OnClientGenerateLocker(uint seed)
    {
        if (myLocker == null)
            return;

        lock (myLocker.threadLock)
        {
            myLocker.GenerateItems(seed);
            myLocker.AddActivePlayer(SteamP2PManager.activeManager.LocalPlayer, false, true, false);
            myLocker.GUI_ConfirmFromServer();
        }
    }



    /// <summary>
    /// Reads one area entry written by OnServerAddInAreaPlayer: locker ID, then lock status. The
    /// server writes entries only for lockers that have a lock, so myLock is used here without a
    /// null check. The interaction refresh is queued on SyncOperationsQueue.
    /// </summary>
    public void OnClientAddInAreaPlayer(BitReader br)
    {
        uint lockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker locker = Get(lockerID);
        if (locker == null)
            return;
        lock (locker.threadLock)
        {
            locker.myLock.actualStatus = (Lock.LockStatus) br.ReadBits(NetSyncManagerLock.BITCOUNT_FORSTATUS);
        }

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() =>
            {
                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
            }));
        }
    }

    /// <summary>
    /// Server counterpart of OnClientLockerMsg; the sender's Steam ID goes to each handler so
    /// replies and exclusions can target it.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerLockerMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);

        uint msgIndex = br.ReadBits(BITCOUNT_FORHEAD);
        switch (msgIndex)
        {
            case LockerMsgType.ToServerWantOpenLocker:
                Instance.OnServerWantOpenLocker(msg.sender, br);
                break;
            case LockerMsgType.ToServerWantCloseLocker:
                Instance.OnServerWantCloseLocker(msg.sender, br);
                break;
            case LockerMsgType.ToServerWantTakeItem:
                Instance.OnServerWantTakeItem(msg.sender, br);
                break;
            case LockerMsgType.ToServerWantTakeAll:
                Instance.OnServerWantTakeAll(msg.sender, br);
                break;
            case LockerMsgType.ToServerWantStartSteal:
                Instance.OnServerWantStartSteal(msg.sender, br);
                break;
            case LockerMsgType.ToServerWantCancelSteal:
                Instance.OnServerWantCancelSteal(msg.sender, br);
                break;
        }
    }

    /// <summary>
    /// A client cancelled or finished a steal. The slot is unlocked whether or not it was locked,
    /// and every other active player is told; the sender is skipped because it already unlocked
    /// locally.
    /// </summary>
    private void OnServerWantCancelSteal(CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker _locker = Get(LockerID);
        if (_locker == null) return;

        uint slotIndex = br.ReadBits(BITCOUNT_FORINDEX);
        lock (_locker.threadLock)
        {
            _locker.UnlockSlot(slotIndex);

            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

            SteamNetworkPlayer _senderPlayer = SteamP2PManager.activeManager.Peers[sender];
            for (int i = 0; i < _locker.activePlayers.Count; i++)
            {
                if (_locker.activePlayers[i].ownerId == _senderPlayer.ownerId)
                    continue;
                writer.StartMessage(MsgType.Locker);

                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherUnlockSlot);

                bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);
                bw.WriteBits(BITCOUNT_FORINDEX, slotIndex);

                bw.WriteToNetworkWriter(writer);

                SteamP2PManager.activeManager.SendWriter(_locker.activePlayers[i].ownerId, writer,
                    EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Grants a steal only if the index is in range, the slot holds an item and the slot is not
    /// already locked. Under the locker lock, the first request wins, and a later request for the
    /// same slot gets no reply. The requester receives ToClientStartSteal, and other clients
    /// receive ToClientOtherLockSlot.
    /// </summary>
    private void OnServerWantStartSteal(CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker _locker = Get(LockerID);
        if (_locker == null) return;

        uint slotIndex = br.ReadBits(BITCOUNT_FORINDEX);
        lock (_locker.threadLock)
        {
            if (_locker.ItemsPosition.Length <= slotIndex)
                return;

            if (_locker.ItemsPosition[slotIndex] == null || _locker.lockedSlots.Contains(slotIndex))
                return;

            _locker.LockSlot(slotIndex);

            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

            for (int i = 0; i < _locker.activePlayers.Count; i++)
            {
                SteamNetworkPlayer _player = _locker.activePlayers[i];
                if (_player.ownerId == sender)
                {
                    writer.StartMessage(MsgType.Locker);

                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientStartSteal);
                    bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);
                    bw.WriteBits(BITCOUNT_FORINDEX, slotIndex);

                    bw.WriteToNetworkWriter(writer);
                }
                else if (_player.ownerId != SteamP2PManager.serverID)
                {
                    writer.StartMessage(MsgType.Locker);

                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherLockSlot);
                    bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);
                    bw.WriteBits(BITCOUNT_FORINDEX, slotIndex);

                    bw.WriteToNetworkWriter(writer);
                }

                SteamP2PManager.activeManager.SendWriter(_locker.activePlayers[i].ownerId, writer,
                    EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Validates the index, the item and that the sender has the locker open, then removes the
    /// item. The sender gets ToClientTakeItem, which adds it to their inventory, and the other
    /// clients get ToClientOtherTakeItem. A failed check sends nothing, so the client's inventory
    /// is unchanged.
    /// </summary>
    private void OnServerWantTakeItem(CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker _locker = Get(LockerID);
        if (_locker == null)
            return;
        uint slotIndex = br.ReadBits(BITCOUNT_FORINDEX);
        lock (_locker.threadLock)
        {
            if (_locker.ItemsPosition.Length <= slotIndex)
                return;

            if (_locker.ItemsPosition[slotIndex] == null)
            {
                return;
            }
            SteamNetworkPlayer _senderPlayer = SteamP2PManager.activeManager.Peers[sender];
            if (!_locker.activePlayers.Contains(_senderPlayer))
                return;
            _locker.DeleteItem(slotIndex);
            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

            for (int i = 0; i < _locker.activePlayers.Count; i++)
            {
                SteamNetworkPlayer _player = _locker.activePlayers[i];
                if (_player.ownerId == sender)
                {
                    writer.StartMessage(MsgType.Locker);

                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientTakeItem);
                    bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);
                    bw.WriteBits(BITCOUNT_FORINDEX, slotIndex);

                    bw.WriteToNetworkWriter(writer);
                }
                else if (_player.ownerId != SteamP2PManager.serverID)
                {
                    writer.StartMessage(MsgType.Locker);

                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherTakeItem);
                    bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);
                    bw.WriteBits(BITCOUNT_FORINDEX, slotIndex);

                    bw.WriteToNetworkWriter(writer);
                }

                SteamP2PManager.activeManager.SendWriter(_locker.activePlayers[i].ownerId, writer,
                    EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Removes every item whose isStealable is false; if any were removed, the sender gets
    /// ToClientTakeAll and the other clients ToClientOtherTakeAll. With nothing to take, no message
    /// is sent.
    /// </summary>
    private void OnServerWantTakeAll(CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker _locker = Get(LockerID);
        if (_locker == null)
            return;

        lock (_locker.threadLock)
        {
            bool oneStealable = false;
            for (int i = 0; i < _locker.ItemsPosition.Length; i++)
            {
                BaseItem item = _locker.ItemsPosition[i];
                if (item == null)
                    continue;
                if (item.isStealable == false)
                {
                    oneStealable = true;
                    _locker.DeleteItem((uint) i);
                }
            }

            if (oneStealable)
            {
                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

                for (int i = 0; i < _locker.activePlayers.Count; i++)
                {
                    SteamNetworkPlayer _player = _locker.activePlayers[i];
                    if (_player.ownerId == sender)
                    {
                        writer.StartMessage(MsgType.Locker);

                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientTakeAll);
                        bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);

                        bw.WriteToNetworkWriter(writer);
                    }
                    else if (_player.ownerId != SteamP2PManager.serverID)
                    {
                        writer.StartMessage(MsgType.Locker);

                        bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherTakeAll);
                        bw.WriteBits(BITCOUNT_FORID, _locker.lockerID);

                        bw.WriteToNetworkWriter(writer);
                    }

                    SteamP2PManager.activeManager.SendWriter(_locker.activePlayers[i].ownerId, writer,
                        EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Handles a client opening a locker. The sender's slot index is set to STARTINDEX and its
    /// locker ID recorded. If an unlock changes the status, nearby non-active players get a Lock
    /// message at once, and the host's interaction refresh is queued. The sender then receives
    /// either a seed to generate from or the full serialized contents.
    /// </summary>
    void OnServerWantOpenLocker( CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker locker = Get(LockerID);
        if (locker == null)
            return;

        lock (locker.threadLock)
        {
            SteamNetworkPlayer _newPlayer = SteamP2PManager.activeManager.Peers[sender];
            _newPlayer.data.myLockerIndex = locker.STARTINDEX;
            _newPlayer.data.myLockerID = locker.lockerID;
            _newPlayer.data.myLockLockerID = 0;

            bool unlockLocker = br.ReadBool();
            if (unlockLocker)
            {
                if (locker.myLock != null)
                {
                    if (locker.myLock.actualStatus != Lock.LockStatus.Unlocked)
                    {
                        locker.myLock.actualStatus = Lock.LockStatus.Unlocked;
                        for (int i = 0; i < locker.inAreaPlayers.Count; i++)
                        {
                            if (locker.inAreaPlayers[i] == _newPlayer ||
                                locker.activePlayers.Contains(locker.inAreaPlayers[i]))
                                continue;

                            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                            writer.StartMessage(MsgType.Lock);
                            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                            bw.WriteBits(1, 0);

                            bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                            bw.WriteBits(2, (uint)locker.myLock.actualStatus);

                            bw.WriteToNetworkWriter(writer);
                            SteamP2PManager.activeManager.SendWriter(locker.inAreaPlayers[i].ownerId, writer,
                                EP2PSend.k_EP2PSendReliable);
                        }

                        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                        {
                            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() => {
                                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                            }));
                        }
                    }
                }
            }

            if (!locker.isGenerated)
            {
                // Seeds are 0 to 999, so they fit the 10-bit field used below.
                uint seed = (uint)rnd.Next(0, 1000);

                locker.GenerateItems(seed);
                locker.StartServerTimeout();
                // The player is added only after generation, so the new contents exist before the
                // seed is sent.
                locker.AddActivePlayer(_newPlayer, false, true, true);

                //send seed to client for generating items
                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                writer.StartMessage(MsgType.Locker);
                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientGenerateLocker);

                // The seed goes in a BITCOUNT_FORID-wide field, and OnClientLockerMsg reads it
                // back with the same width.
                bw.WriteBits(BITCOUNT_FORID, seed);


                bw.WriteToNetworkWriter(writer);
                SteamP2PManager.activeManager.SendWriter(sender, writer, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                _newPlayer.data.myLockerIndex = locker.STARTINDEX;
                locker.AddActivePlayer(_newPlayer, false, true, true);

                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                writer.StartMessage(MsgType.Locker);
                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientSendContentLocker);
                // The locker serializes itself after the header; OnClientSendContentLocker passes
                // the reader to Init to rebuild it.
                locker.Serialize(bw, true);

                bw.WriteToNetworkWriter(writer);
                SteamP2PManager.activeManager.SendWriter(
                    SteamP2PManager.activeManager.Peers[sender].ownerId,
                    writer, EP2PSend.k_EP2PSendReliable);


                // Other clients using the locker are told about the newcomer; the newcomer and the
                // host are skipped.
                for (int i = 0; i < locker.activePlayers.Count; i++)
                {
                    if (locker.activePlayers[i] == _newPlayer ||
                        locker.activePlayers[i] == SteamP2PManager.activeManager.LocalPlayer)
                        continue;
                    writer = SteamP2PManager.activeManager.NetWriter;
                    writer.StartMessage(MsgType.Locker);
                    bw = SteamP2PManager.activeManager.AsyncBw;

                    bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherWantOpenLocker);
                    
                    bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                    bw.Write(_newPlayer.netId);
                    bw.Write(unlockLocker);

                    bw.WriteToNetworkWriter(writer);
                    SteamP2PManager.activeManager.SendWriter(locker.activePlayers[i].ownerId, writer,
                        EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Handles a client closing a locker. The sender is removed from the active players and their
    /// locker fields cleared if they are a known peer. An optional lock is applied and announced to
    /// nearby non-active players, and a held slot is unlocked. The close is then forwarded to the
    /// remaining active clients in the same field order.
    /// </summary>
    void OnServerWantCloseLocker(CSteamID sender, BitReader br)
    {
        uint LockerID = br.ReadBits(BITCOUNT_FORID);
        BaseLocker locker = Get(LockerID);
        if (locker == null)
            return;

        // The closer's netId from the payload, not the Steam sender, decides which active player
        // is removed.
        SteamNetId _senderNetID = br.ReadNetId();

        SteamNetworkPlayer _senderPlayer;
        if (SteamP2PManager.activeManager.Peers.TryGetValue(sender, out _senderPlayer))
        {
            _senderPlayer.data.myLockerID = 0;
            _senderPlayer.data.myLockLockerID = 0;
        }

        

        lock (locker.threadLock)
        {
            locker.DeleteActivePlayer(_senderNetID, false);
            bool lockLocker = br.ReadBool();
            if (lockLocker)
            {
                if (locker.myLock != null)
                {
                    locker.myLock.actualStatus = Lock.LockStatus.Locked;
                    locker.myLock.isGenerated = false;
                    for (int i = 0; i < locker.inAreaPlayers.Count; i++)
                    {
                        SteamNetworkPlayer p = locker.inAreaPlayers[i];
                        if (p == _senderPlayer)
                            continue;
                        if (locker.activePlayers.Contains(p))
                            continue;
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        writer.StartMessage(MsgType.Lock);
                        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
                        bw.WriteBits(1, 0);

                        bw.WriteBits(BITCOUNT_FORID, locker.lockerID);
                        bw.WriteBits(2, (uint) locker.myLock.actualStatus);

                        bw.WriteToNetworkWriter(writer);
                        SteamP2PManager.activeManager.SendWriter(p.ownerId, writer, EP2PSend.k_EP2PSendReliable);
                    }

                    lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                    {
                        SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue((() => {
                            InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                        }));
                    }
                }
            }

            bool unlockSlot = br.ReadBool();
            // Stays 0 unless an index is present, and is only written out again when unlockSlot is
            // true.
            uint myIndex = 0;
            if (unlockSlot)
            {
                myIndex = br.ReadBits(BITCOUNT_FORINDEX);
                locker.UnlockSlot(myIndex);
            }


            // The sender was already removed from activePlayers, so the echo reaches only the
            // other clients; the host is skipped explicitly.
            for (int i = 0; i < locker.activePlayers.Count; i++)
            {
                if (locker.activePlayers[i] == SteamP2PManager.activeManager.LocalPlayer)
                    continue;
                SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                writer.StartMessage(MsgType.Locker);
                BitWriter bw = SteamP2PManager.activeManager.AsyncBw;

                bw.WriteBits(BITCOUNT_FORHEAD, LockerMsgType.ToClientOtherWantCloseLocker);
                
                bw.WriteBits(BITCOUNT_FORID, LockerID);
                bw.Write(_senderNetID);
                bw.Write(lockLocker);
                bw.Write(unlockSlot);

                if (unlockSlot)
                {
                    bw.WriteBits(BITCOUNT_FORINDEX, myIndex);
                }


                bw.WriteToNetworkWriter(writer);
                SteamP2PManager.activeManager.SendWriter(locker.activePlayers[i].ownerId, writer,
                    EP2PSend.k_EP2PSendReliable);
            }

        }
    }


    /// <summary>
    /// Appends one reply entry (category, ID, lock status) for a locker that has a lock. It also
    /// records the locker among the sender's locked lockers and adds the sender to the locker's
    /// area. answersCount counts the entries written; lockers without a lock add nothing.
    /// </summary>
    public void OnServerAddInAreaPlayer(CSteamID sender, BitReader br, BitWriter bw, ref int answersCount)
    {
        uint lockerID = br.ReadBits(BITCOUNT_FORID);

        BaseLocker locker = Get(lockerID);
        if (locker == null)
            return;

        lock (locker.threadLock)
        {
            if (locker.myLock != null)
            {
                bw.WriteBits(NetSyncManagerArea.BITCOUNT_FORTYPE, (uint)BaseInteracto.CategoryInteracto.Locker); // unsigned: the int overload puts a sign bit first
                bw.WriteBits(BITCOUNT_FORID, lockerID);
                SteamP2PManager.activeManager.Peers[sender].data.myLockedLockers.Add(locker);
                locker.AddPlayerInArea(SteamP2PManager.activeManager.Peers[sender]);


                bw.WriteBits(NetSyncManagerLock.BITCOUNT_FORSTATUS, (uint) locker.myLock.actualStatus);

                answersCount++;
            }
        }
    }

    /// <summary>
    /// Undoes OnServerAddInAreaPlayer for the sender: the locker leaves their locked list and they
    /// leave its area.
    /// </summary>
    public void OnServerDeleteInAreaPlayer(CSteamID sender, BitReader br)
    {
        uint lockerID = br.ReadBits(BITCOUNT_FORID);

        BaseLocker locker = Get(lockerID);
        if (locker == null)
            return;

        lock (locker.threadLock)
        {
            SteamP2PManager.activeManager.Peers[sender].data.myLockedLockers.Remove(locker);
            locker.DeletePlayerInArea(SteamP2PManager.activeManager.Peers[sender].netId);
        }
    }


    /// <summary>
    /// Works only while a bin is open, since myRubbin is null otherwise.
    /// </summary>
    public void WantLocalShowItem(uint index)
    {
        myRubbin.ShowItem(index, true);
        GUIManager.GUIRubBin.ShowItem(index, true);
    }

    /// <summary>
    /// Shows the warning on the open bin and its GUI, then queues the slot index for the next
    /// snapshot with warning true, the same way ChangeLocalLockerIndex does with warning false.
    /// </summary>
    public void WantLocalShowWarning(uint index)
    {
        myRubbin.ShowWarning(index, true);
        GUIManager.GUIRubBin.ShowWarning(index);
        MsgDataHolder localData = SteamP2PManager.activeManager.LocalPlayer.data;
        localData.clientSnapshotMsg.lockerIndex = index;
        localData.clientSnapshotMsg.lockerIndexDirty = true;
        localData.clientSnapshotMsg.warning = true;
        localData.myLockerIndexPacketID = localData.snapshotMsg.packetID + 1;
    }
    /// <summary>
    /// Save layout: locker count, then per locker its ID, its generated flag, the locker's own data
    /// only if generated, then its forced items. LoadLockers reads in the same order.
    /// </summary>
    public static void SaveLockers(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, Instance.allLockers.Count);
        foreach (KeyValuePair<uint, BaseLocker> locker in Instance.allLockers)
        {
            bf.Serialize(stream, locker.Value.lockerID);
            bf.Serialize(stream, locker.Value.isGenerated);
            if (locker.Value.isGenerated)
            {
                locker.Value.Save(bf, stream);
            }
            locker.Value.SaveForceItems(bf, stream);
        }
    }

    /// <summary>
    /// Lockers are found by the saved ID rather than by position, so the dictionary's enumeration
    /// order at save time does not matter. The server's generated list is cleared before loading,
    /// and the format version is passed to each locker's loaders.
    /// </summary>
    public static void LoadLockers(BinaryFormatter bf, FileStream stream, float version)
    {
        int count = (int) bf.Deserialize(stream);
        Instance.generatedLockersOnServer.Clear();
        for (int i = 0; i < count; i++)
        {
            uint id = (uint) bf.Deserialize(stream);
            bool isGenerated = (bool) bf.Deserialize(stream);
            var locker = Get(id);
            if (isGenerated)
            {
                locker.Load(bf, stream, version);
            }

            locker.LoadForceitems(bf, stream, version);
        }
    }
}
