/*
 * Provides an in-game developer console drawn with Unity's immediate-mode GUI. Update opens it on
 * the backquote key, and OnGUI draws a scrollable log above a text field. On Return, OnGUI hands
 * the typed line to CheckCommand, which splits it on spaces and runs the static handler found
 * under the first word in the commands dictionary. Handlers read and change game state through
 * static managers such as Character, GUIManager, SteamP2PManager and GameTime, and report by
 * appending rich-text lines to the shared static content string that the label shows. Entered
 * commands are kept newest first in historyCommand and recalled with the arrow keys.
 */
using AmplifyTexture;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class CheatConsole : MonoBehaviour
{
    /// <summary>
    /// Entered command lines, newest at index 0 because AddCommToHistory inserts at the front. The
    /// list is static, so it is shared by every instance and outlives any single component.
    /// </summary>
    public static List<string> historyCommand = new List<string>();
    /// <summary>
    /// Cursor into historyCommand for the arrow keys. Up moves it toward older entries and Down
    /// toward newer ones. It can step to -1 or to Count, and OnGUI clamps it back into range before
    /// the next read. CheckCommand resets it to 0 after each command.
    /// </summary>
    public static int commandIndexFromHistory = 0;

    /// <summary>
    /// Static handle that static handlers use to reach instance members: visible in Record, the
    /// styles in ShowTypeHelp, and ConvResetAll in "conv resetall".
    /// </summary>
    public static CheatConsole Instance;

    /// <summary>
    /// GUIStyle for the log label; fieldStyle is used for the input field. ShowTypeHelp switches
    /// word wrap on for both, and the change stays for later frames.
    /// </summary>
    public GUIStyle style;
    public GUIStyle fieldStyle;

    /// <summary>
    /// Gates all drawing in OnGUI. Update sets it on backquote; OnGUI clears it on backquote, and
    /// Record clears it after setting up a scene.
    /// </summary>
    public bool visible = false;

    /// <summary>
    /// Set by CheckCommand after output is appended. OnGUI then moves the scroll position to the
    /// bottom once and clears the flag, so the newest lines come into view.
    /// </summary>
    private bool contentDirty = false;
    private Vector2 scrollPosition;
    /// <summary>
    /// Placeholder text shown when the console opens. OnGUI replaces it with an empty string once
    /// the field has focus, so typing does not add to the hint.
    /// </summary>
    private const string entryMsg = "Enter command...";
    private string command = entryMsg;
    /// <summary>
    /// Accumulated log text with Unity rich-text tags. Every handler appends to it, it grows
    /// without limit, and only "consclear" empties it.
    /// </summary>
    private static string content = string.Empty;

    /// <summary>
    /// Maps the exact, case-sensitive first word of a line to its handler. Each handler gets the
    /// whole split array with the command word at index 0, so real arguments start at index 1.
    /// "respawn", "res", "spawn" and "port" are aliases for the same Respawn handler.
    /// </summary>
    private static Dictionary<string, Action<string[]>> commands = new Dictionary<string, Action<string[]>>
    {
        { "help", args => ShowHelp(args) },
        { "conn", args => ShowConnection(args) },
        { "consclear", args => ClearConsole(args) },
        { "timescale", args => SetTimeScale(args) },
        { "char", args => ActionChar(args) },
        { "conv", args => ActionConv(args) },
        { "resetbools", args => ActionResetBools(args) },
        { "sk", args => ActionSK(args) },
        { "god", args => ActionGod(args) },
        { "load", args => ActionConfigLoad(args) },
        { "autosave", args => AutoSave(args) },
        { "fps", args => DisplayFPS(args) },
        { "system", args => System(args) },
        { "respawn", args => Respawn(args) },
        { "res", args => Respawn(args) },
        { "spawn", args => Respawn(args) },
        { "port", args => Respawn(args) },
        { "stream", args => Stream(args) },
        { "time", args => SetTime(args) },
        { "heaven", args => ChangeSceneToTestKonverz(args) },
        { "testy", args => SetTesterBool(args) },
        { "hideout", args => SetHideoutSave(args) },
        { "build", args => InventoryBuild(args) },
        { "record", args => Record(args) },
        { "item", args => ItemAdd(args) },
        { "items", args => AddItems(args) },
        { "weather", args => SetWeather(args) },
        { "debug", args => SetDebugBool(args) },
        { "resetho", args => ResetHOBehaviour(args) },
        { "itemy", args => GetTestingItems(args) },
        { "resetpar", args => ResetParameters(args) },
        { "ai", args => SetAI(args) },
        { "find", args => Find(args) },
        { "set", args => Set(args) },
        { "wantitemsfor", args => WantItemsForRecipe(args) },
        { "setconfigday", args => SetConfigDay(args) },
        { "log", args => BackupLog(args) },
        { "upgrade", args => UpgradeInterior(args) },
        { "bool", args => ActionBool(args) },
        { "rep", args => SetReputation(args) }
    };
    /// <summary>
    /// Handlers for "help X", keyed by the second word. They also get the full array, so "help char
    /// show" reaches ShowCharHelp with "show" at index 2.
    /// </summary>
    private static Dictionary<string, Action<string[]>> commandsHelp = new Dictionary<string, Action<string[]>>
    {
        { "conn", args => ShowConnHelp(args) },
        { "conv", args => ShowConversationHelp(args)},
        { "char", args => ShowCharHelp(args)},
        { "type", args => ShowTypeHelp(args) },
        { "respawn", args => ShowRespawnHelp(args) }
    };
    private static Dictionary<string, int> vs;

    public static void Log(string log)
    {
    }

    public static void AddCommToHistory(string comm)
    {
        // Inserting at index 0 keeps the newest line first, so the first Up press recalls the last
        // command. Repeated and empty lines are stored as well.
        historyCommand.Insert(0, comm);
    }

    void Awake()
    {
        // Destroy(this) removes only this component, not its GameObject, and Unity carries it out
        // at the end of the current frame.
        Destroy(this);
    }

    /// <summary>
    /// Resets the active conversation NPC. It takes the NPC reference before closing the
    /// conversation, then restores the NPC's patience to the archetype default and resets its
    /// active conversation. Update calls it on Keypad1 during a conversation; "conv resetall" calls
    /// it through Instance.
    /// </summary>
    void ConvResetAll()
    {
        ITalkable myNPC = GUIManager.GUIConversation.activeConversation.myNPC;
        GUIManager.GUIConversation.WantCloseConversation();
        myNPC.SetPatiencePoints(Character.GetDefaultPatiencePoints(myNPC.Archetype()));
        content += "<color=green>xml of Archetype " + myNPC.Archetype().ToString() + " was reseted</color>\n";
        myNPC.ResetActiveConversation();
    }

    /// <summary>
    /// "bool on" or "bool off" sets every global condition to the same value; any other second word
    /// changes nothing.
    /// </summary>
    static void ActionBool(string[] args)
    {
        if(args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        if(args[1] == "on" || args[1] == "off")
        {
            bool option;
            if (args[1] == "on")
            {
                option = true;
            }
            else
            {
                option = false;
            }
            // The keys are copied into a list first, so the loop does not enumerate the dictionary
            // itself while ChangeGlobalCondition updates conditions by key.
            List<string> keys = new List<string>(Character.BoolGlobalCondition.Keys);

            for (int i = 0; i < keys.Count; i++)
            {
                Character.ChangeGlobalCondition(keys[i] , option);
            }

        }
    }

    /// <summary>
    /// Polls keys every frame. The keypad shortcuts work only while a conversation GUI is active:
    /// Keypad1 runs ConvResetAll and Keypad2 clears the global bools. Backquote opens the console
    /// only while it is hidden; closing is handled in OnGUI.
    /// </summary>
    void Update()
    {
        if (GUIManager.isGUIConversationActive)
        {
            if (Input.GetKeyDown(KeyCode.Keypad1))
            {
                ConvResetAll();
            }
            if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                ActionResetBools(new string[] {});
            }
        }
        if (!visible && Input.GetKeyDown(KeyCode.BackQuote))
        {
            visible = true;
            // Putting back the placeholder means a reopened console shows the hint instead of the
            // last partly typed text.
            command = entryMsg;
            // Called after the visibility change so the cursor state can take the now-open console
            // into account.
            GUIManager.CheckCursor();
        }
    }

    /// <summary>
    /// Echoes the line with a "&gt; " prefix and dispatches on its first word. Split(' ') keeps
    /// empty entries, so "char  show" gives args[1] == "", and an empty line gives a single "" that
    /// matches no key and is reported as not found.
    /// </summary>
    void CheckCommand(ref string str)
    {
        contentDirty = true;
        content += "> " + str + "\n";

        // Split command into words
        var args = str.Split(' ');
        Action<string[]> cmdExe;
        if (commands.TryGetValue(args[0], out cmdExe))
        {
            cmdExe(args);
        }
        else
        {
            InvalidCmd(ref args[0]);
        }
        // str refers to the command field, so this stores the same text that was just run. Running
        // it first and only then clearing the field keeps the text available to the handlers.
        AddCommToHistory(command);
        commandIndexFromHistory = 0;
        command = string.Empty;
    }

    /// <summary>
    /// "set" subcommands: vsync count, fullscreen resolution ("set res 1920 1080" calls
    /// SetResolution(1920, 1080, true)), a GameObject's active flag by name, and two DynamicGI
    /// settings. A missing word, a failed parse or a null object throws into the catch, which
    /// reports the whole line. An unknown subcommand does nothing.
    /// </summary>
    static void Set(string[] args)
    {
        try
        {
            if (args[1] == "vsync")
            {
                QualitySettings.vSyncCount = int.Parse(args[2]);
            }
            else if (args[1] == "res")
            {
                Screen.SetResolution(int.Parse(args[2]), int.Parse(args[3]), true);
            }
            else if (args[1] == "g_obj")
            {
                // GameObject.Find returns only active objects, so for an inactive name it returns
                // null and the call ends in the catch.
                GameObject.Find(args[2]).SetActive(bool.Parse(args[3]));
            }
            else if (args[1] == "gi")
            {
                DynamicGI.updateThreshold = float.Parse(args[2]);
            }
            else if (args[1] == "gi_s")
            {
                DynamicGI.synchronousMode = bool.Parse(args[2]);
            }
        }
        catch
        {
            InvalidCmd(ref args);
        }
    }

    /// <summary>
    /// "weather N" stores N as the forecaster index, then runs WeatherForecaster once with this
    /// frame's delta time so the change applies now. It prints the resulting weatherString; a
    /// non-numeric value is reported through the catch.
    /// </summary>
    static void SetWeather(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        try
        {
            int newState = int.Parse(args[1]);
            UniStormWeatherSystem_C.instance.weatherForecaster = newState;
            UniStormWeatherSystem_C.instance.WeatherForecaster(Time.deltaTime);
            content += "<color=green> " + UniStormWeatherSystem_C.instance.weatherString + "</color>\n";
        }
        catch
        {
            InvalidCmd(ref args);
        }
    }

    /// <summary>
    /// "rep N" passes N to ChangeReputation on the focused conversation's active conversation, then
    /// prints the value Character.GetReputation reads back. Outside a focused conversation it
    /// prints a refusal instead.
    /// </summary>
    static void SetReputation(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        try
        {
            if (GUIManager.GUIConversation.isFocused)
            {
                GUIManager.GUIConversation.npc.GetActiveConversation().ChangeReputation(int.Parse(args[1]));
                content += "<color=green> Reputation was change to: " + Character.GetReputation(GUIManager.GUIConversation.npc.GetActiveConversation()) + "</color>\n";

            }
            else
            {
                content += "<color=red> YOu have to be in covnersation</color>\n";
            }
        }
        catch
        {
            InvalidCmd(ref args);
        }
    }

    /// <summary>
    /// Only prints a fixed message; it changes no game state.
    /// </summary>
    static void UpgradeInterior(string[] args)
    {
        content += "<color=red> nefunguje promin, to much pressure </color>\n";
    }

    /// <summary>
    /// "log name" backs up the individual output log under the given name and prints the path that
    /// BackupIndividualOutputLog returns. It acts only when that log is enabled and its trace is
    /// not empty; when the log is disabled, nothing is printed.
    /// </summary>
    static void BackupLog(string[] args)
    {
        if(args.Length != 2)
        {
            InvalidCmd(ref args);
            return;
        }
        if (UsingAnalytics.individualOutputLog)
        {
            if (UsingAnalytics.traceForIndividualOutputLog != string.Empty)
            {
                string back = UsingAnalytics.Instance.BackupIndividualOutputLog(args[1]);
                content += "<color=green>Backupfrom errors was created into: " + back + "</color>\n";
            }
            else
            {
                content += "<color=red>Stack Errors is empty</color>\n";
            }
        }
    }

    /// <summary>
    /// "item 42" parses an unsigned id, fetches that item with a count of 1 and adds it to the
    /// inventory. A non-numeric or negative id throws in uint.Parse and is reported through the
    /// catch.
    /// </summary>
    static void ItemAdd(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        try
        {
            uint itemID = uint.Parse(args[1]);
            BaseItem item = ItemDatabase.GetItem(itemID, 1);
            Character.AddItemToInventory(item);
            content += "<color=green>Added item " + item.title + " s id "+itemID+"</color>\n";
        }
        catch
        {
            InvalidCmd(ref args);
        }
    }

    /// <summary>
    /// "items N" adds N random items. Random.Range with int bounds excludes the upper bound, so
    /// randid is 0 to 3: 0 and 1 give a consumable, 2 gear and 3 scrap, about 50/25/25 percent. A
    /// non-numeric N leaves count at 0, nothing is added, and "Added 0 items" is still printed.
    /// </summary>
    static void AddItems(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        int count = 0;
        int.TryParse(args[1],out count);
        if (count != 0)
        {
            for(int i = 0; i < count; i++)
            {
                int randid = UnityEngine.Random.Range(0, 4);
                switch (randid)
                {
                    case 0:
                    case 1:
                        Character.AddItemToInventory(ItemDatabase.GetItem(BaseItem.Type.Consumable));
                        break;
                    case 2:
                        Character.AddItemToInventory(ItemDatabase.GetItem(BaseItem.Type.Gear));
                        break;
                    case 3:
                        Character.AddItemToInventory(ItemDatabase.GetItem(BaseItem.Type.Scrap));
                        break;
                }
            }

        }
        content += "<color=green>Added " + count + " items</color>\n";
    }

    /// <summary>
    /// "build N" adds N random HideoutInterior items. As in AddItems, a failed TryParse leaves
    /// count at 0 and only the message is printed.
    /// </summary>
    static void InventoryBuild(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        int count = 0;
        int.TryParse(args[1], out count);
        if (count != 0)
        {
            for (int i = 0; i < count; i++)
            {
                Character.AddItemToInventory(ItemDatabase.GetItem(BaseItem.Type.HideoutInterior));
            }

        }
        content += "<color=green>Added " + count + " buulding components</color>\n";
    }

    /// <summary>
    /// "record N" prepares one of three fixed recording setups on the local player. TryParse leaves
    /// scene at 0 for non-numeric input, so any such word runs setup 0. Each case adds a Recorder
    /// component when none exists and switches it to the matching scene. The console is hidden at
    /// the end through Instance.
    /// </summary>
    static void Record(string[] args)
    {
        if (args.Length != 2)
        {
            InvalidCmd(ref args);
        }
        int scene = 0;
        int.TryParse(args[1], out scene);
        SteamNetworkPlayer player = SteamP2PManager.activeManager.LocalPlayer;
        Recorder recorder = player.GetComponent<Recorder>();
        switch (scene)
        {
            case 0:
                // Setup 0 hides the "HUDParts" object, sets day 0 at hour 12, clears the day-0
                // crisis list and blanks the TextMeshPro text under every non-local player.
                GameObject.Find("HUDParts").SetActive(false);
                GameTime.setDay(0);
                GameTime.setHour(12);
                UniStormWeatherSystem_C.instance.weatherCrises.days[0].dayCrises.Clear();
                if (recorder == null)
                {
                    recorder = player.gameObject.AddComponent<Recorder>();
                    recorder.ChangeScene(0);
                }
                else
                {
                    recorder.ChangeScene(0);
                }
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    SteamP2PManager.activeManager.NonLocalPlayers[i].GetComponentInChildren<TMPro.TextMeshProUGUI>().text = string.Empty;
                }
                break;
            case 1:
                // Setup 1 only sets the clock, to day 6 at hour 22, before selecting recorder
                // scene 1.
                GameTime.setDay(6);
                GameTime.setHour(22);
                if (recorder == null)
                {
                    recorder = player.gameObject.AddComponent<Recorder>();
                    recorder.ChangeScene(1);
                }
                else
                {
                    recorder.ChangeScene(1);
                }
                break;
            case 2:
                // Setup 2 hides the HUD and leaves the game time unchanged.
                GameObject.Find("HUDParts").SetActive(false);
                if (recorder == null)
                {
                    recorder = player.gameObject.AddComponent<Recorder>();
                    recorder.ChangeScene(2);
                }
                else
                {
                    recorder.ChangeScene(2);
                }
                break;
            default:
                break;
        }
        Instance.visible = false;
    }

    /// <summary>
    /// With a second word, looks that word up in commandsHelp and passes the full array on; an
    /// unknown word is reported as missing help. Without one, it prints a fixed list that is
    /// written here by hand, not generated from the commands dictionary.
    /// </summary>
    static void ShowHelp(string[] args)
    {
        if (args.Length > 1)
        {
            Action<string[]> cmdExe;
            if (commandsHelp.TryGetValue(args[1], out cmdExe))
            {
                cmdExe(args);
            }
            else
            {
                InvalidHelpCmd(ref args[1]);
            }
        }
        else
        {
            content += "<b>Available Commands</b>\n" +
               "<b>  conn</b> - Display networking connection settings\n" +
               "<b>  consclear</b> - Clear history of this console\n" +
               "<b>  consinput </b> - Chenging of reseting/noreseting input row\n" +
               "<b>  ai</b> - Display AI data\n" +
               "<b>  timescale</b> - Set time scale\n" +
               "<b>  conv</b> - Show commands in conv\n" +
               "<b>  char</b> - Show commands in char\n" +
               "<b>  type</b> -Show all types\n" +
               "<b>  resetbools</b> -Reset all bools\n" +
               "<b>  sk on/off</b> -set all SK to on or off\n" +
               "<b>  save</b> -save actual configuration\n"+
               "<b>  load</b> -load config.txt\n"+
               "<b>  heaven </b> - testovani konverzaci\n" +
               "<b> time </b> - nastaveni casu\n" +
               "<b> wantitemsfor RecipeID</b> - ziskani predmetu pro dany recept\n"
            ;
        }
    }

    static void ShowConnection(string[] args)
    {
    }

    /// <summary>
    /// Empties the log. The "&gt; consclear" echo that CheckCommand added before dispatching is
    /// removed too, so the console ends up blank.
    /// </summary>
    static void ClearConsole(string[] args)
    {
        content = string.Empty;
    }

    /// <summary>
    /// "ai setpath 3" finds the GameObject named "S_NPC3" and writes its NavMeshAgent state to the
    /// Unity log, not to the console. It then disables and re-enables the agent. Convert.ToInt32
    /// normalises the number, so "03" also finds "S_NPC3". A missing object, a missing word or a
    /// bad number ends in the catch.
    /// </summary>
    static void SetAI(string[] args)
    {
        try
        {
            if (args.Length > 1 && args[1] == "setpath")
            {
                GameObject NPCVid = GameObject.Find("S_NPC" + Convert.ToInt32(args[2]));
                UnityEngine.AI.NavMeshAgent agent = NPCVid.GetComponent<UnityEngine.AI.NavMeshAgent>();
                Debug.Log("velocity " + agent.velocity + ", dest " + agent.destination + ", hasPath " + agent.hasPath + ", onNavMesh " + agent.isOnNavMesh + ", pathStale " + agent.isPathStale + ", stopped " + agent.isStopped + ", pending " + agent.pathPending + ", status " + agent.pathStatus);
                agent.enabled = false;
                agent.enabled = true;
            }
        }
        catch
        {
            content += "<b><color=red>Type mismatch. Value '" + args[1] + "' is invalid for this cmd</color></b>\n";
        }
    }

    /// <summary>
    /// "timescale 0.5" makes game time run at half speed. Convert.ToSingle parses with the current
    /// culture, so the decimal separator depends on the system locale.
    /// </summary>
    static void SetTimeScale(string[] args)
    {
        try
        {
            Time.timeScale = Convert.ToSingle(args[1]);
        }
        catch
        {
            content += "<b><color=red>Type mismatch. Value '" + args[1] + "' is invalid for this cmd</color></b>\n";
        }
    }

    /// <summary>
    /// The argument's characters are split into digits and everything else, so order does not
    /// matter: "12h" and "h12" both give val "12" and type "h". "d3" sets day 3. Hours below 6 or
    /// above 24 throw into the catch, other type strings do nothing, and an argument with no digits
    /// makes Convert.ToInt32("") throw.
    /// </summary>
    static void SetTime(string[] args)
    {
        try
        {
            string val = string.Empty;
            string type = string.Empty;
            for (int index = 0; index < args[1].Length; ++index)
            {
                if (Char.IsDigit(args[1][index]))
                    val += args[1][index];
                else
                    type += args[1][index];
            }
            int setValue = Convert.ToInt32(val);
            if (type == "d")
            {
                GameTime.setDay(setValue);
                return;
            }
            if (type == "h")
            {
                if (setValue < 6 || setValue > 24) throw new Exception();
                GameTime.setHour(setValue);
            }
        }
        catch
        {
            content += "<b><color=red>Type mismatch. Value '" + args[1] + "' is invalid for this cmd</color></b>\n";
        }
    }

    /// <summary>
    /// "hideout on" or "hideout of" sets whether hideouts are saved, and only the server may do it.
    /// Any other word is rejected with a message. A wrong word count prints nothing.
    /// </summary>
    static void SetHideoutSave(string[] args)
    {
        if (args.Length == 2)
        {
            if (SteamP2PManager.isServer)
            {
                if (args[1] == "on" || args[1] == "of")
                {
                    // Saving is on only for the exact word "on"; "of" turns it off.
                    NetSyncManagerHideout.wantSaveHO = args[1] == "on" ? true : false;
                    if (NetSyncManagerHideout.wantSaveHO) content += "<b><color=green>Nyní se ti ukládají Hideouty</color></b>\n";
                    else content += "<b><color=green>Nyní se ti NEukládají Hideouty</color></b>\n";
                }
                else
                {
                    content += "<color=red><b>only hideout on/of is allowed </b></color>\n";
                    return;
                }
            }
            else
            {
                content += "<color=red><b>You are not server, you are not allowed to set this</b></color>\n";
                return;
            }
        }
    }

    /// <summary>
    /// Toggles the "testy" global condition, reading its current value first so the message states
    /// the new state.
    /// </summary>
    static void SetTesterBool(string[] args)
    {
        if (Character.CheckGlobalCondition("testy"))
        {
            Character.ChangeGlobalCondition("testy", false);
            content += "<b><color=green>Bool testy was disabled</color></b>\n";
        }
        else
        {
            Character.ChangeGlobalCondition("testy", true);
            content += "<b><color=green>Bool testy was activated</color></b>\n";
        }
    }

    /// <summary>
    /// Toggles Character.IsDebug and prints the new state.
    /// </summary>
    static void SetDebugBool(string[] args)
    {
        if (Character.IsDebug)
        {
            Character.IsDebug = false;
            content += "<b><color=green>Debug was disabled</color></b>\n";
        }
        else
        {
            Character.IsDebug = true;
            content += "<b><color=green>Debug was activated</color></b>\n";
        }
        return;
    }

    /// <summary>
    /// Clears the behaviour list of the player's hideout and refreshes the HUD behaviour tree so it
    /// shows the empty list. Without a hideout, nothing happens and nothing is printed.
    /// </summary>
    static void ResetHOBehaviour(string[] args)
    {
        if (Character.myHideout != null)
        {
            Character.myHideout.hideoutBehaviours.Clear();
            HUDMainManager.Instance.HO_BehaviourTree.Actualize();
            content += "<b><color=green>Hideout was reseted</color></b>\n";
        }
        return;
    }

    /// <summary>
    /// Reloads each character parameter with fixed values. Stamina through wetness get 100 as the
    /// first argument; illness, toxicity, alcohol, greatneed and both smells get 0. All share the
    /// same second argument, and the third is 100 except for gearSmell, which gets 400.
    /// </summary>
    static void ResetParameters(string[] args)
    {
        Character.Instance.stamina.LoadValues(100f, 0f, 100f);
        Character.Instance.health.LoadValues(100f, 0f, 100f);
        Character.Instance.food.LoadValues(100f, 0f, 100f);
        Character.Instance.morale.LoadValues(100f, 0f, 100f);
        Character.Instance.freshness.LoadValues(100f, 0f, 100f);
        Character.Instance.warm.LoadValues(100f, 0f, 100f);
        Character.Instance.wet.LoadValues(100f, 0f, 100f);
        Character.Instance.illness.LoadValues(0f, 0f, 100f);
        Character.Instance.toxicity.LoadValues(0f, 0f, 100f);
        Character.Instance.alcohol.LoadValues(0f, 0f, 100f);
        Character.Instance.greatneed.LoadValues(0f, 0f, 100f);
        Character.Instance.smell.LoadValues(0f,0f,100f);
        Character.Instance.gearSmell.LoadValues(0f,0f,400f);
        content += "<b><color=green>Parameters reseted</color></b>\n";
    }

    /// <summary>
    /// "setconfigday N" passes N to the golden configuration's ActualizeConfig. A wrong word count
    /// returns silently, while a non-integer is reported through the catch.
    /// </summary>
    static void SetConfigDay(string[] args)
    {
        if (args.Length != 2) return;
        try
        {
            GameConfiguration.goldenConfig.ActualizeConfig(int.Parse(args[1]));
            return;
        }
        catch (Exception)
        {
            InvalidCmd(ref args);
            return;
        }
    }

    /// <summary>
    /// "wantitemsfor ID" looks up the recipe and adds every primary and secondary required item
    /// with its own count, so the recipe's requirements are met. A bad id is reported as an invalid
    /// token, and an unknown recipe prints a red message.
    /// </summary>
    static void WantItemsForRecipe(string[] args)
    {
        if (args.Length != 2) return;
        uint recipeID;
        try
        {
            recipeID = uint.Parse(args[1]);
        }
        catch
        {
            InvalidCmd(ref args[1]);
            return;
        }
        Recipe rec = RecipeDatabase.GetRecipe(recipeID);
        if(rec == null)
        {
            content += "<b><color=red>Recept s danym id neexistuje</color></b>\n";
            return;
        }
        for(int i = 0; i < rec.requireItemsPrimary.Count; i++)
        {
            Character.AddItemToInventory(ItemDatabase.GetItem(rec.requireItemsPrimary[i].itemID , rec.requireItemsPrimary[i].itemCount));
        }
        for (int i = 0; i < rec.requireItemsSecondary.Count; i++)
        {
            Character.AddItemToInventory(ItemDatabase.GetItem(rec.requireItemsSecondary[i].itemID, rec.requireItemsSecondary[i].itemCount));
        }
        content += "<b><color=green>Predmety na recept :" + rec.title + " byly pridany</color></b>\n"; 
    }

    /// <summary>
    /// Only "find locker ID" is handled; other types are reported as invalid, and fewer than three
    /// words return silently. It collects every locker with a matching lockerID, since ids may
    /// repeat, and prints one line per match. Rubbish bins add their icon position, coffers and
    /// insides add their data setter index, and other types print only the type name.
    /// </summary>
    static void Find(string[] args)
    {
        if(args.Length < 3)
        {
            return;
        }
        switch (args[1])
        {
            case "locker":
                uint lockerID;
                try
                {
                    lockerID = uint.Parse(args[2]);
                }
                catch
                {
                    InvalidCmd(ref args[2]);
                    return;
                }

                BaseLocker[] lockers = Props_Manager.GetAllBaseLockers();
                List<BaseLocker> findLockers = new List<BaseLocker>();
                for (int i = 0; i<lockers.Length; i++)
                {
                    if(lockers[i].lockerID == lockerID)
                    {
                        findLockers.Add(lockers[i]);
                    }
                }
                for(int i = 0; i < findLockers.Count; i++)
                {
                    string txt = "   <b>" + findLockers[i].GetLockerType().ToString() + "</b>:";
                    switch (findLockers[i].GetLockerType())
                    {
                        case BaseLocker.TypeLocker.Rubbin:
                            RubbishBin rubbishBin = (RubbishBin)findLockers[i];
                            txt += rubbishBin.iconPosition.ToString();
                            break;
                        case BaseLocker.TypeLocker.Coffer:
                            Coffer coffer = (Coffer)findLockers[i];
                            txt +="kostka ("+ coffer.cofferDataSetterIndex+")";
                            break;
                        case BaseLocker.TypeLocker.Inside:
                            Inside inside = (Inside)findLockers[i];
                            txt += "kostka (" + inside.insideDataSetterIndex + ")";
                            break;
                        default:
                            break;
                    }
                    txt += "\n";
                    content += txt;
                }

                break;
            default:
                InvalidCmd(ref args);
                break;
        }
    }

    /// <summary>
    /// Reads the testing-items file and adds one item stack per line written as "id;count". Empty
    /// lines are skipped, and text after "//" is dropped. For example "105;2 // note" keeps "105;2
    /// ", giving id 105 and count 2, since uint.Parse and int.Parse accept surrounding spaces.
    /// Lines that fail to parse are skipped without a message.
    /// </summary>
    static void GetTestingItems(string[] args)
    {
        if (global::System.IO.File.Exists(GameConfiguration.pathConfig.file_defaultTestingItems))
        {
            string[] commands = global::System.IO.File.ReadAllLines(GameConfiguration.pathConfig.file_defaultTestingItems);
            for (int i = 0; i < commands.Length; i++)
            {
                if (commands[i] == string.Empty)
                {
                    continue;
                }
                // The copy without spaces is used only to find "//". When a comment is found, the
                // split uses the original line, so a line holding only spaces before "//" is not
                // empty and later fails to parse.
                string refactor = commands[i].Replace(" ", string.Empty);
                if (refactor.Contains("//"))
                {
                    string[] splitForComment = commands[i].Split(new string[] { "//" }, StringSplitOptions.None);
                    if (splitForComment[0] == string.Empty)
                    {
                        continue;
                    }
                    refactor = splitForComment[0];
                }
                string[] values = refactor.Split(';');
                try
                {
                    uint id = uint.Parse(values[0]);
                    int count = int.Parse(values[1]);
                    Character.AddItemToInventory(ItemDatabase.GetItem(id, count));
                }
                catch
                {
                }
            }
        }
        else
        {
            content += "<b><color=red>nelze najit soubor s default itemama s cestou: " + GameConfiguration.pathConfig.file_defaultTestingItems + "</color></b>\n";
        }
    }

    /// <summary>
    /// Sets every global condition to false except "EarlyAccess", which keeps its value. The keys
    /// are copied into a list for the same reason as in ActionBool.
    /// </summary>
    static void ActionResetBools(string[] args)
    {
        List<string> BoolKeys = new List<string>(Character.BoolGlobalCondition.Keys);

        for(int i = 0; i < BoolKeys.Count; i++)
        {
            if (BoolKeys[i] == "EarlyAccess") continue;
            Character.ChangeGlobalCondition(BoolKeys[i], false);
        }
        content += "<b><color=green>GlobalBoolConditions were reseted</color></b>\n";

    }
    /// <summary>
    /// Initialises the GUIManager's temporary NPC manager when one exists, then moves the local
    /// player to a fixed position.
    /// </summary>
    static void ChangeSceneToTestKonverz(string[] args)
    {
        if(GUIManager.Instance.tempNPCManager != null)
        {
            GUIManager.Instance.tempNPCManager.Init();
        }

        SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-270, 15, 9);
    }

    static void ActionConfigLoad(string[] args)
    {
        GameConfiguration.Instance.Load();
    }

    static void AutoSave(string[] args)
    {
        // Passes whether this peer is the server, so SaveLoadManager can save according to its
        // network role.
        SaveLoadManager.AutoSave(SteamP2PManager.isServer);
    }

    /// <summary>
    /// Toggles the FPS display. The active state is read before the change, so the message reports
    /// the new state; without an FPSDisplay instance it prints an error and stops.
    /// </summary>
    static void DisplayFPS(string[] args)
    {
        if(FPSDisplay.instance == null)
        {
            content += "<color=red><b>FPSDisplay is not includedNOT</b></color>\n";
            return;
        }
        bool isActive = FPSDisplay.instance.isActiveAndEnabled;
        FPSDisplay.instance.SetActive(!isActive);
        if (isActive)
        {
            content += "<color=green><b>FPSDisplay disabled</b></color>\n";
        }
        else
        {
            content += "<color=green><b>FPSDisplay enabled</b></color>\n";
        }
    }
    static void System(string[] args)
    {
        // Prints the processor, the graphics device name, the graphics memory size as Unity
        // reports it in megabytes, and the graphics API in use.
        content += "CPU: " + SystemInfo.processorType + "\nGPU: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize + "\nAPI: " + SystemInfo.graphicsDeviceType + "\n";
    }

    /// <summary>
    /// With no argument, moves the local player to the first spawn point. A known keyword moves it
    /// to that keyword's fixed coordinates, and "player N" moves it to the non-local player with
    /// that network id. The comparisons are case-sensitive, and an unknown keyword leaves the
    /// player where it is.
    /// </summary>
    public static void Respawn(string[] args)
    {
        if(args.Length == 1)
        {
            SteamP2PManager.activeManager.LocalPlayer.transform.position = SteamGameManager.Instance.spawnPoints[0].position;
        }
        else
        {
            if(args[1] == "master")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-394.44f, -62.82f, 132.26f);
            }
            else if (args[1] == "kostel")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-411.46f, -62.82f, 31.18f);
            }
            else if (args[1] == "nadrazi")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-539.90f, -62.95f, 237.40f);
            }
            else if (args[1] == "HO1")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-330.46f, -62.82f, -32.30f);
            }
            else if (args[1] == "HO2")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-424.81f, -72.32f, 288.7f);
            }
            else if (args[1] == "HO3")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-561.46f, -62.98f, -56.1f);
            }
            else if (args[1] == "monty")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-665.52f, -64.11f, 162.43f);
            }
            else if (args[1] == "drax")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-273.39f, -71.50f, 272.94f);
            }
            else if (args[1] == "rejsek")
            {
                SteamP2PManager.activeManager.LocalPlayer.transform.position = new Vector3(-590.14f, -62.61f, 22.83f);
            }
            else if (args[1] == "player")
            {
                // The typed number is cast to SteamNetId and compared with each remote player's
                // netId. The loop does not stop at a match, so if several match, the last one
                // wins.
                uint playerID = uint.Parse(args[2]);
                SteamNetId id = (SteamNetId)playerID;
                for(int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    SteamNetworkPlayer p = SteamP2PManager.activeManager.NonLocalPlayers[i];
                    if(p.netId == id)
                    {
                        // localPosition equals the world position only when the target transform
                        // has no parent.
                        SteamP2PManager.activeManager.LocalPlayer.transform.position = p.transform.localPosition;
                    }
                }
            }
        }
        

    }

    /// <summary>
    /// "stream N" maps a size in megabytes to the matching AmplifyTexture PhysicalCache.Size on the
    /// local player's AmplifyTextureCamera. Only 64, 128, 256, 512 and 1024 are accepted; any other
    /// number prints the allowed list. A missing or non-numeric argument is reported through the
    /// catch.
    /// </summary>
    static void Stream(string[] args)
    {
        try
        {
            switch (int.Parse(args[1]))
            {
                case 64:
                    SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<AmplifyTextureCamera>().CacheSize = PhysicalCache.Size._64MB_4K;
                    break;
                case 128:
                    SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<AmplifyTextureCamera>().CacheSize = PhysicalCache.Size._128MB_4K;
                    break;
                case 256:
                    SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<AmplifyTextureCamera>().CacheSize = PhysicalCache.Size._256MB_8K;
                    break;
                case 512:
                    SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<AmplifyTextureCamera>().CacheSize = PhysicalCache.Size._512MB_8K;
                    break;
                case 1024:
                    SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<AmplifyTextureCamera>().CacheSize = PhysicalCache.Size._1024MB_16K;
                    break;
                default:
                    content += "<color=red>Use only 64, 128, 256, 512 and 1024!</color>\n";
                    break;
            }
        }
        catch
        {
            InvalidCmd(ref args);
        }
    }

    /// <summary>
    /// "god on" grants every street-knowledge key, every recipe in the database, and for each skill
    /// type AddMasteris(1, …) with experience reset to 0 and the level-10 skill data. Any other
    /// form prints a refusal and changes nothing.
    /// </summary>
    static void ActionGod(string[] args)
    {
        if (args.Length == 2 && args[1] == "on")
        {
            foreach (string sk in StreetKnowledgeManager.possibleKeys)
            {
                Character.AddSK(sk, false, true);
            }
            foreach (Skill.Type type in Enum.GetValues(typeof(Skill.Type)))
            {
                Skill skill = Character.GetSkill(type);
                skill.AddMasteris(1, false, true);
                skill.actualExp = 0;
                skill.actualSkill = skill.GetSpecificSkillByLvl(10);
            }
            foreach (uint recipeId in RecipeDatabase.recipes.Keys)
            {
                Character.AddRecipe(recipeId);
            }
            content += "<color=green>Welcome <b>Lorravo</b>, my lord.. at your service</color>\n";
        }
        else
        {
            content += "<color=red>You are <b>NOT</b> allowed to become a <b>God</b>!!</color>\n";
            return;
        }
    }

    /// <summary>
    /// zpracovani konzolovych commandu
    /// </summary>
    /// <param name="args"></param>
    static void ActionSK(string[] args)
    {
        // "sk on" adds every possible street-knowledge key, while "sk off" clears the character's
        // collection directly. The confirmation line is reached only by these two, because every
        // other path returns early.
        if (args.Length == 2)
        {
            switch (args[1])
            {
                case "on":
                    for (int i = 0; i < StreetKnowledgeManager.possibleKeys.Count; i++)
                    {
                        Character.AddSK(StreetKnowledgeManager.possibleKeys[i], false, true);
                    }
                    break;
                case "off":
                    Character.StreetKnowledges.Clear();
                    break;
                default:
                    InvalidCmd(ref args);
                    return;
            }
        }
        else
        {
            InvalidCmd(ref args);
            return;
        }
        content += "<b><color=green>SK were set to " + args[1] + "</color></b>\n";
    }

    /// <summary>
    /// Conversation tools, available only while the conversation GUI is active. Each subcommand
    /// checks its exact word count: show and resetall/resetbt need 2, changebt and sethfactor need
    /// 3. A mismatch or an unknown subcommand is reported as invalid.
    /// </summary>
    static void ActionConv(string[] args)
    {
        if (!GUIManager.isGUIConversationActive)
        {
            content += "<color=red>You cant use command conv outside Conversation.</color>";
            return;
        }
        if (args.Length == 1)
        {
            InvalidCmd(ref args);
            return;
        }
        switch (args[1])
        {
            case "show":
                if (args.Length != 2)
                {
                    InvalidCmd(ref args);
                    return;
                }
                // "conv show" needs a current reaction. It prints the archetype, tree title,
                // hFactor and reputation, then the reaction and every current option.
                if(GUIManager.GUIConversation.activeConversation.currentReaction == null)
                {
                    content += "<color=red>Not showed any reaction</color>";
                    return;
                }
                ConversationNodeReaction reaction = GUIManager.GUIConversation.activeConversation.currentReaction;
                List<ConversationNodeOption> options = GUIManager.GUIConversation.activeConversation.currentOptions;

                content += " archetype:" + GUIManager.GUIConversation.activeConversation.myNPC.Archetype().ToString() + "\n";
                content += " ConversationTree:" + GUIManager.GUIConversation.activeConversation.myConversationTree.title + "\n";
                content += " actualHfactor:" + GUIManager.GUIConversation.activeConversation.hFactor + "\n";
                content += " reputation:" + Character.GetReputation(GUIManager.GUIConversation.activeConversation) + "\n";
                content += "<b>R:</b>" + reaction.GetString() + "\n";
                for (int i = 0; i < options.Count; i++)
                {
                    content += options[i].GetString() + "\n";
                }
                break;
            case "changebt":
                if (args.Length != 3)
                {
                    InvalidCmd(ref args);
                    return;
                }
                try
                {
                    int value = int.Parse(args[2]);
                    // The parsed value goes straight to ChangePatiencePoints on the active
                    // conversation.
                    GUIManager.GUIConversation.activeConversation.ChangePatiencePoints(value);
                    content += "<color=green>BT was changed</color>\n";
                    return;
                }
                catch
                {
                    InvalidCmd(ref args);
                    return;
                }
            case "resetall":
                if (args.Length != 2)
                {
                    InvalidCmd(ref args);
                    return;
                }
                // ConvResetAll is an instance method, so the static handler calls it through
                // Instance; unlike "resetbt", it also closes the conversation.
                Instance.ConvResetAll();
                return;
            case "resetbt":
                if (args.Length != 2)
                {
                    InvalidCmd(ref args);
                    return;
                }
                // Restores only the patience points to the archetype default and keeps the
                // conversation open.
                ITalkable myNPC = GUIManager.GUIConversation.activeConversation.myNPC;
                myNPC.SetPatiencePoints(Character.GetDefaultPatiencePoints(myNPC.Archetype()));
                return;
            case "sethfactor":
                if (args.Length != 3)
                {
                    InvalidCmd(ref args);
                    return;
                }
                try
                {
                    int value  = int.Parse(args[2]);
                    // The parsed integer replaces hFactor directly.
                    GUIManager.GUIConversation.activeConversation.hFactor = value;
                    content += "<color=green>HFactor was changed to " + value + "</color>";
                }
                catch
                {
                    InvalidCmd(ref args);
                    return;
                }
                return;

            default:
                InvalidCmd(ref args);
                return;
        }
    }

    /// <summary>
    /// "char show|change|set …" inspects and edits the character. The show categories only print.
    /// change applies increments or toggles, while set writes absolute values by working out the
    /// difference where needed. Type names for par and skill go through a case-insensitive
    /// Enum.Parse.
    /// </summary>
    static void ActionChar(string[] args)
    {
        switch (args[1])
        {
            case "show":
                if (args.Length != 3)
                {
                    InvalidCmd(ref args);
                    return;
                }

                content += "<b><color=cyan>" + args[2] + ":</color></b>\n";

                switch (args[2])
                {
                    case "pars":
                        foreach (BaseParameter.Type type in Enum.GetValues(typeof(BaseParameter.Type)))
                        {
                            BaseParameter par = Character.GetParameter(type);
                            content += "  " + par.GetString() + "\n";
                        }
                        break;
                    case "skills":
                        foreach (Skill.Type type in Enum.GetValues(typeof(Skill.Type)))
                        {
                            Skill skill = Character.GetSkill(type);
                            content += "  " + skill.GetString() + "\n";
                        }
                        break;
                    case "sks":
                        for(int i = 0; i < StreetKnowledgeManager.possibleKeys.Count; i++)
                        {
                            content += "  <b>" + StreetKnowledgeManager.possibleKeys[i] + "</b> :" +
                                (Character.HasSK(StreetKnowledgeManager.possibleKeys[i]) ? "<color=green>active</color>" : "passive") + "\n";
                        }
                        break;
                    case "bools":
                        foreach (string key in Character.BoolGlobalCondition.Keys)
                        {
                            content += "  <b>" + key + "</b> :" +
                                (Character.BoolGlobalCondition[key] ? "<color=green>active</color>" : "passive") + "\n";
                        }
                        break;
                    case "statuses":
                        for (int i = 0; i < Character.Instance.statuses.Count; i++)
                        {
                            content += "  <b>" + Character.Instance.statuses[i].type.ToString() + "</b> \n";
                        }
                        break;
                    case "buffs":
                        foreach (CharacterBuff.BuffType type in Enum.GetValues(typeof(CharacterBuff.BuffType)))
                        {
                            content += "  <b>" + Character.GetBuff(type).buffType.ToString() + "</b> " + Character.GetBuff(type).sumaPercent + " \n";
                        }
                        break;
                    // actualMasteris of -1 means no mastery is chosen; otherwise it indexes the
                    // skill's masterises array.
                    case "masteries":
                        foreach (Skill.Type type in Enum.GetValues(typeof(Skill.Type)))
                        {
                            int actMast = Character.GetSkill(type).actualMasteris;
                            content += "  Skill <b>" + type.ToString() + "</b> has " + (actMast != -1 ? Character.GetSkill(type).masterises[actMast].ToString() : "Nothing");
                        }
                        break;
                    case "nums":
                        foreach(string key in Character.NumHolder.PossibleKeys)
                        {
                            content += "  <b>" + key + "</b> :" + Character.Instance.numHolder.GetNum(key) + "\n"; ;
                        }
                        break;
                    default:
                        InvalidCmd(ref args);
                        return;
                }
                return;

            // "change" needs at least four words. Each target marks isCorrect false on a wrong
            // count or an exception, and a single invalid-command message is printed after the
            // switch.
            case "change":
                bool isCorrect = true;
                if (args.Length <= 3)
                {
                    InvalidCmd(ref args);
                    return;
                }
                switch (args[2])
                {
                    case "par":
                        if (args.Length != 5)
                        {
                            isCorrect = false;
                            break;
                        }
                        try
                        {
                            BaseParameter.Type setType = (BaseParameter.Type)Enum.Parse(typeof(BaseParameter.Type), args[3], true);
                            int setValue = int.Parse(args[4]);
                            // The integer goes to ChangeBaseValue as given, so "char change par X
                            // 10" shifts the value by 10, unlike "set par", which works out the
                            // difference first.
                            Character.GetParameter(setType).ChangeBaseValue(setValue);
                            content += "<b><color=green>Parameter was changed</color></b>: " + Character.GetParameter(setType).GetString() + "\n";
                        }
                        catch
                        {
                            isCorrect = false;
                            break;
                        }
                        break;
                    case "skill":
                        if (args.Length != 5)
                        {
                            isCorrect = false;
                            break;
                        }
                        try
                        {
                            Skill.Type setType = (Skill.Type)Enum.Parse(typeof(Skill.Type), args[3], true);
                            int setValue = int.Parse(args[4]);
                            // A negative amount prints a warning and leaves isCorrect true, so no
                            // invalid-command message follows.
                            if (setValue < 0)
                            {
                                content += "<color=red>VALUE HAS TO BE POSITIVE</color>";
                                break;
                            }
                            Character.GetSkill(setType).AddExp(setValue);
                            content += "<b><color=green>Skill was changed</color></b>: " + Character.GetSkill(setType).GetString() + "\n";
                        }
                        catch
                        {
                            isCorrect = false;
                            break;
                        }
                        break;
                    case "sk":
                        if (args.Length != 4)
                        {
                            isCorrect = false;
                            break;
                        }
                        try
                        {
                            string setType = args[3];
                            // Toggles one street-knowledge key, then reads it back to report the
                            // state that actually resulted.
                            if (Character.HasSK(setType)) Character.DeleteSK(setType);
                            else Character.AddSK(setType, false, true);
                            content += "StreertKnowledge " + setType + " is now " + (Character.HasSK(setType) ? "active" : "passive") + "\n";
                        }
                        catch
                        {
                            isCorrect = false;
                            break;
                        }
                        break;
                    case "bool":
                        if (args.Length != 4)
                        {
                            isCorrect = false;
                            break;
                        }
                        try
                        {
                            string setType = args[3];
                            // Flips an existing bool. A key that is not in the dictionary throws
                            // KeyNotFoundException on the read and is reported as invalid, so this
                            // form cannot create new keys.
                            Character.BoolGlobalCondition[setType] = !Character.BoolGlobalCondition[setType];
                            content += "Global Bool " + setType + " is now " + (Character.BoolGlobalCondition[setType] ? "active" : "passive") + "\n";
                        }
                        catch
                        {
                            isCorrect = false;
                            break;
                        }
                        break;
                    case "num":
                        if (args.Length != 5)
                        {
                            isCorrect = false;
                            break;
                        }
                        try
                        {
                            string setTypeKey = args[3];
                            // The value is parsed as a float and cast to int, which truncates
                            // toward zero: "2.9" becomes 2 and "-2.9" becomes -2. The result is
                            // passed to ChangeNum as an amount to apply.
                            float setAsFloat = float.Parse(args[4]);
                            Character.Instance.numHolder.ChangeNum(args[3], (int)setAsFloat);
                            content += "<b><color=green>Global Num was changed</color></b>: " + setTypeKey + " has value " + Character.Instance.numHolder.GetNum(setTypeKey) + "\n";
                        }
                        catch
                        {
                            isCorrect = false;
                            break;
                        }
                        break;
                    default:
                        isCorrect = false;
                        break;
                }
                if (!isCorrect)
                {
                    InvalidCmd(ref args);
                }
                return;

            // "set" needs at least three words. An unknown target falls into the empty default,
            // which leaves _isCorrect true, so such a line prints nothing.
            case "set":
                bool _isCorrect = true;
                if (args.Length < 3)
                {
                    InvalidCmd(ref args);
                    return;
                }
                switch (args[2])
                {
                    case "par":
                        if (args.Length != 5)
                        {
                            _isCorrect = false;
                            break;
                        }
                        try
                        {
                            BaseParameter.Type setType = (BaseParameter.Type)Enum.Parse(typeof(BaseParameter.Type), args[3], true);
                            int setValue = int.Parse(args[4]);
                            BaseParameter par = Character.GetParameter(setType);
                            float actualValue = par.GetValue();
                            if (setValue < 0)
                            {
                                content += "<color=red>VALUE HAS TO BE POSITIVE</color>\n";
                                break;
                            }
                            // Passes the difference between the target and the current GetValue,
                            // so ChangeBaseValue ends on the target. For example, a current 40 and
                            // "set par X 70" call ChangeBaseValue(30).
                            par.ChangeBaseValue(-actualValue + setValue);
                            content += "<b><color=green>Parameter was changed</color></b>: " + Character.GetParameter(setType).GetString() + "\n";
                        }
                        catch
                        {
                            _isCorrect = false;
                            break;
                        }
                        break;
                    case "skill":
                        if (args.Length != 5)
                        {
                            _isCorrect = false;
                            break;
                        }
                        try
                        {
                            Skill.Type setType = (Skill.Type)Enum.Parse(typeof(Skill.Type), args[3], true);
                            int setValue = int.Parse(args[4]);
                            // Accepts levels 1 to 10 only. It resets experience to 0 and replaces
                            // actualSkill with that level's skill data.
                            if(setValue < 1 || setValue > 10)
                            {
                                content += "<color=red>VALUE HAS TO BE Between 1 and 10</color>\n";
                                break;
                            }
                            Skill skill = Character.GetSkill(setType);
                            skill.actualExp = 0;
                            skill.actualSkill = skill.GetSpecificSkillByLvl(setValue);
                            content += "<b><color=green>Skill was changed</color></b>: " + Character.GetSkill(setType).GetString() + "\n";
                        }
                        catch
                        {
                            _isCorrect = false;
                            break;
                        }
                        break;
                    case "masteries":
                        if (args.Length != 5)
                        {
                            _isCorrect = false;
                            break;
                        }
                        try
                        {
                            Skill.Type setType = (Skill.Type)Enum.Parse(typeof(Skill.Type), args[3], true);
                            int setValue = int.Parse(args[4]);
                            if(setValue < 0 || setValue > 2)
                            {
                                content += "<color=red>VALUE HAS TO BE 0 or 1 or 2</color>\n";
                                break;
                            }
                            // The user's 0/1/2 becomes -1/0/1 before AddMasteris, so "char set
                            // masteries X 0" passes -1. Reading actualMasteris back as -1 is
                            // printed as "Nothing".
                            setValue = setValue - 1;
                            Character.GetSkill(setType).AddMasteris(setValue, false, true);
                            int actMast = Character.GetSkill(setType).actualMasteris;
                            if(actMast != -1)
                            {
                                content += "Masteries " + setType + " is now " + Character.GetSkill(setType).masterises[actMast] + "\n";
                            }
                            else
                            {
                                content += "Masteries " + setType + " is now Nothing \n";
                            }

                        }
                        catch
                        {
                            _isCorrect = false;
                            break;
                        }
                        break;
                    case "num":
                        if (args.Length != 5)
                        {
                            _isCorrect = false;
                            break;
                        }
                        try
                        {
                            string setTypeKey = args[3];
                            float setAsFloat = float.Parse(args[4]);
                            // Passes the target minus the current value, so a current 5 and "set
                            // num K 8" call ChangeNum(K, 3) and the num ends at 8. The float is
                            // truncated to int first.
                            Character.Instance.numHolder.ChangeNum(setTypeKey, ((int)setAsFloat) - Character.Instance.numHolder.GetNum(setTypeKey));
                            content += "<b><color=green>Global Num was changed</color></b>: " + setTypeKey + " has value " + Character.Instance.numHolder.GetNum(setTypeKey) + "\n";
                        }
                        catch
                        {
                            _isCorrect = false;
                            break;
                        }
                        break;
                    case "bool":
                        if (args.Length != 5)   //set bool trigger_ruzkachaos 1
                        {
                            _isCorrect = false;
                            break;
                        }
                        try
                        {
                            string setTypeKey = args[3];
                            int setAsInt = int.Parse(args[4]);
                            // Any non-zero integer means true. The indexer assignment adds the key
                            // if it is missing, so unlike "change bool", this form can create a
                            // new global bool.
                            Character.BoolGlobalCondition[setTypeKey] = setAsInt == 0 ? false : true;
                            content += "Global Bool " + setTypeKey + " is now " + (Character.BoolGlobalCondition[setTypeKey] ? "active" : "passive") + "\n";
                        }
                        catch
                        {
                            _isCorrect = false;
                            break;
                        }
                        break;
                    default:
                        break;
                }
                if (!_isCorrect)
                {
                    InvalidCmd(ref args);
                }
                return;
            default:
                InvalidCmd(ref args);
                return;
        }
    }

    static void ShowConnHelp(string[] args)
    {
        content += "<b>Connection Commands</b>\n" +
                   "<b>  connsetd {bool}</b> - Set Connect Directly\n" +
                   "<b>  connsetp {bool}</b> - Set Connect Punchthrough\n" +
                   "<b>  connsetr {bool}</b> - Set Connect Relay\n"
        ;
    }

    /// <summary>
    /// Lists only some of the keywords that Respawn accepts; "null" here stands for giving no
    /// argument, which uses the first spawn point.
    /// </summary>
    static void ShowRespawnHelp(string[] args)
    {
        content += "<b>Respawn Commands - respawn {string}</b>\n" +
                   "<b>  null</b> - Start Position (Jama) \n" +
                   "<b>  HO1</b> - Prior hideout \n" +
                   "<b>  HO2</b> - Jama hideout \n" +
                   "<b>  HO3</b> - Staveniste hideout \n" +
                   "<b>  master</b>\n" +
                   "<b>  kostel</b>\n"
        ;
    }
    static void ShowConversationHelp(string[] args)
    {
        content += "<b>Commands In Conversation (available only in conversation):</b>\n";
        content += "<b>  conv show</b> - Show actual reaction and options\n";
        content += "<b>  conv changebt int</b> - Set BT\n";
        content += "<b>  conv sethfactor int</b> - Set actual hFactor\n";
    }
    /// <summary>
    /// Lists every value usable as a type argument: the parameter and skill enum names that
    /// Enum.Parse accepts, street-knowledge keys, global bool keys and num keys, each followed by
    /// ", ". Word wrap is switched on for both styles first, because these lines get long.
    /// </summary>
    static void ShowTypeHelp(string[] args)
    {
        Instance.style.wordWrap = true;
        Instance.fieldStyle.wordWrap = true;
        content += "<b>Types:</b>\n";
        content += "<b><color=green>ParameterType:</color></b>\n  ";
        foreach (BaseParameter.Type item in Enum.GetValues(typeof(BaseParameter.Type)))
        {
            content += item.ToString() + ", ";
        }
        content += "\n\n";

        content += "<b><color=green>SkillType:</color></b>\n  ";
        foreach (Skill.Type item in Enum.GetValues(typeof(Skill.Type)))
        {
            content += item.ToString() + ", ";
        }
        content += "\n\n";

        content += "<b><color=green>StreetKnowledgeType:</color></b>\n  ";
        for(int i = 0; i < StreetKnowledgeManager.possibleKeys.Count; i++)
        {
            content += StreetKnowledgeManager.possibleKeys[i] + ", ";
        }
        content += "\n\n";

        content += "<b><color=green>BoolType:</color></b>\n  ";
        foreach (string type in Character.BoolGlobalCondition.Keys)
        {
            content += type + ", ";
        }
        content += "\n\n";

        content += "<b><color=green>NumType:</color></b>\n  ";
        foreach (string type in Character.NumHolder.PossibleKeys)
        {
            content += type + ", ";
        }
        content += "\n\n";
    }
    static void ShowCharHelp(string[] args)
    {
        // Two words ("help char") print the overview, while three words ("help char
        // show|change|set") print that group's detail. A different third word is reported with the
        // whole line.
        if (args.Length == 2)
        {
            content += "<b>Character Commands:</b>\n";
            content += "<b>  char show</b> - Show values\n";
            content += "<b>  char change</b> - Change Values\n";
            content += "<b>  char set</b> - Set values\n";
        }
        else if (args.Length == 3)
        {
            switch (args[2])
            {
                case "show":
                    content += "<b>Help for: char show </b>\n";
                    content += "<b>  char show pars</b> - Show all character parameters\n";
                    content += "<b>  char show skills</b> - Show all skills\n";
                    content += "<b>  char show sks</b> - Show all street knowledge\n";
                    content += "<b>  char show bools</b> - Show all bools\n";
                    content += "<b>  char show nums</b> - Show all nums\n";
                    content += "<b>  char show statuses</b> - Show active statuses\n";
                    content += "<b>  char show buffs</b> - Show all buffs\n";
                    content += "<b>  char show reps</b> - Show all hobo reputations\n";
                    content += "<b>  char show masteries</b> - Show all Masteries\n";
                    break;
                case "change":
                    content += "<b>Help for: char change </b>\n";
                    content += "<b>  char change par parameterType int</b> - changing value of parameter \n";
                    content += "<b>  char change skill skillType int</b> - changing experience of skill (only positive)\n";
                    content += "<b>  char change rep reputationType int</b> - changing reputation\n";
                    content += "<b>  char change sk skType</b> - changing streetknowledge\n";
                    content += "<b>  char change bool boolType</b> - changing bool\n";
                    content += "<b>  char change num numType int</b> - changing num\n";
                    break;
                case "set":
                    content += "<b>Help for: char set </b>\n";
                    content += "<b>  char set num numType int</b> - set value of num\n";
                    content += "<b>  char set par parameterType int</b> - set Parameter\n";
                    content += "<b>  char set masteries skillType 0/1/2</b> - set Masteries to character (0-normal, 1-expert, 2-master)\n";
                    content += "<b>  char set skill skillType int</b> - set lvl of Skill\n";
                    break;
                default:
                    InvalidHelpCmd(ref args);
                    break;
            }
        }
    }
    /// <summary>
    /// Reports a single token, used for an unknown first word or for one argument that failed to
    /// parse.
    /// </summary>
    private static void InvalidCmd(ref string str)
    {
        content += "<b><color=red>Command '" + str + "' not found</color></b>\n";
    }
    /// <summary>
    /// Joins every word with a trailing space, so {"char","show","x"} is shown as "char show x ".
    /// </summary>
    private static void InvalidCmd(ref string[] strs)
    {
        string helpCmd = string.Empty;
        for(int i = 0; i < strs.Length; i++)
        {
            helpCmd += strs[i] + " ";
        }
        content += "<b><color=red>Help for cmd '" + helpCmd + "' not found</color></b>\n";
    }
    private static void InvalidHelpCmd(ref string str)
    {
        content += "<b><color=red>Help for cmd '" + str + "' not found</color></b>\n";
    }
    /// <summary>
    /// Same joining as the array overload of InvalidCmd; used when "help char" gets an unknown
    /// third word.
    /// </summary>
    private static void InvalidHelpCmd(ref string[] strs)
    {
        string helpCmd = string.Empty;
        for(int i = 0; i < strs.Length; i++)
        {
            helpCmd += strs[i] + " ";
        }
        content += "<b><color=red>Help for cmd '" + helpCmd + "' not found</color></b>\n";
    }
    /// <summary>
    /// Runs once per GUI event, so each key test checks for a KeyDown event to act once per press.
    /// It handles closing, history and submit, then lays out the log and the input field.
    /// </summary>
    void OnGUI()
    {
        if (!visible) return;
        Event e = Event.current;
        // Closing lives here, while opening lives in Update, and this check runs only while
        // visible; the same press therefore cannot both open and close the console.
        if (e.type == EventType.KeyDown && (e.keyCode == (KeyCode.BackQuote)))
        {
            visible = false;
            GUIManager.CheckCursor();
        }
        // Down walks toward newer entries. With history [c, b, a] (c newest) after three Up
        // presses the index is 3: Down clamps it to 2 and shows a, then the index becomes 1.
        // Further presses show b and then c. Once the index has gone below 0, the next Down
        // empties the field.
        if (e.type == EventType.KeyDown && e.keyCode == KeyCode.DownArrow)
        {
            if (commandIndexFromHistory >= 0)
            {
                commandIndexFromHistory = Mathf.Clamp(commandIndexFromHistory, 0, historyCommand.Count - 1);
                command = historyCommand[commandIndexFromHistory];
                commandIndexFromHistory--;
            }
            else
            {
                command = string.Empty;
            }
        }
        // Up walks toward older entries. From index 0, with [c, b, a], it shows c, b and a and
        // leaves the index at 3. After that the Count check stops further moves, and the field
        // keeps a.
        if (e.type == EventType.KeyDown && e.keyCode == KeyCode.UpArrow)
        {
            if (commandIndexFromHistory < historyCommand.Count)
            {
                commandIndexFromHistory = Mathf.Clamp(commandIndexFromHistory, 0, historyCommand.Count - 1);
                command = historyCommand[commandIndexFromHistory];
                commandIndexFromHistory++;
            }
        }
        if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Return)
        {
            // The command is passed by reference, so CheckCommand's clearing of it empties the
            // field drawn below in the same pass.
            CheckCommand(ref command);
        }
        // A full-height vertical group with flexible space first pushes the scroll view and field
        // to the bottom, and the log takes half the screen height.
        GUILayout.BeginVertical(GUILayout.Height(Screen.height));
        GUILayout.FlexibleSpace();
        scrollPosition = GUILayout.BeginScrollView(scrollPosition,
        GUILayout.Width(Screen.width), GUILayout.Height(Screen.height / 2));
        if (contentDirty)
        {
            // Set mutates the scrollPosition field in place. A y of float.MaxValue is clamped by
            // the scroll view to its end on the next BeginScrollView, which keeps the newest
            // output visible.
            scrollPosition.Set(scrollPosition.x, float.MaxValue);
            contentDirty = false;
        }
        GUILayout.Label(content, style);
        GUILayout.EndScrollView();
        // Naming the field and focusing it on every event keeps keyboard input in the console
        // while it is open.
        GUI.SetNextControlName("textField");
        command = GUILayout.TextField(command, fieldStyle
            , GUILayout.Width(Screen.width));
        GUI.FocusControl("textField");
        if (GUI.GetNameOfFocusedControl() == "textField")
        {
            // The placeholder is removed only once the field actually has focus, so it stays
            // visible until typing can start.
            if (command == entryMsg)
            {
                command = string.Empty;
            }
        }
        GUILayout.EndVertical();
    }
}
