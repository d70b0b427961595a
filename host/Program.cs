// The start: does the engine player's part and no more. It creates the objects of the game's one
// scene, runs the frame loop, passes the user's input in (one action a line on standard input) and
// prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        // The quitting event sets the flag that stops both the read loop and Frames, so a quit
        // reached inside the game ends the run after the current action.
        Application.quitting += () => quit = true;
        Scene.Build();
        // One frame runs before any input is read, so the first action meets a scene that has
        // already had an update.
        PlayerLoop.RunFrame();
        string line;
        while (!quit && (line = System.Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo. Every other line
            // is echoed with "> ", so the output shows each action above its result.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            System.Console.WriteLine("> " + line);
            Do(line);
        }
        Application.Quit();
        return 0;
    }

    static bool quit;

    public static void Frames(int n)
    {
        // Frames stop early once quit is set, so a wait after a quit runs no further frames.
        for (int i = 0; i < n && !quit; i++) PlayerLoop.RunFrame();
    }

    public static void Do(string line)
    {
        // The line splits into at most three parts, and rest keeps its spaces. For "type chatInput
        // hello world", arg is "chatInput" and rest is "hello world".
        string[] words = line.Split(new[] { ' ' }, 3);
        string verb = words[0], arg = words.Length > 1 ? words[1] : "", rest = words.Length > 2 ? words[2] : "";
        switch (verb)
        {
            case "key":
                // The key name's case is ignored. An unknown name makes Enum.Parse throw, and
                // nothing here catches it.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                // The key is held for exactly one frame. Together with the frame after the switch,
                // a key action takes two frames.
                Input.SetKey(key, true);
                Frames(1);
                Input.SetKey(key, false);
                break;
            case "press":
                TeamUtility.IO.InputManager.SetButton(arg, true);
                Frames(1);
                TeamUtility.IO.InputManager.SetButton(arg, false);
                break;
            case "axis":
                // The axis keeps this value until another action sets it. The number is parsed in
                // the invariant culture, so 0.5 is written with a dot.
                TeamUtility.IO.InputManager.SetAxis(arg, float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "click":
                GameObject target = Find(arg);
                if (target == null) System.Console.WriteLine("no active object named " + arg);
                else if (!EventSystem.Click(target)) System.Console.WriteLine("nothing on " + arg + " takes a click");
                break;
            case "drag":
                GameObject from = Find(arg), to = Find(rest);
                if (from == null || to == null) { System.Console.WriteLine("no active objects named " + arg + " and " + rest); break; }
                // A drag expands into four actions, each running its own frame through Do. It then
                // returns, so no extra frame follows.
                foreach (string step in new[] { "mouse " + arg, "hold 0", "mouse " + rest, "release 0" }) Do(step);
                return;
            case "mouse":
                float x, y;
                // Two numbers give a screen position. Anything else is taken as an object name:
                // "mouse 10 20" moves to coordinates, while "mouse buttonStart" moves onto that
                // object.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Input.SetMousePosition(new Vector3(x, y, 0f));
                    EventSystem.MovePointer(null);
                    break;
                }
                GameObject onto = Find((arg + " " + rest).Trim());
                if (onto == null) { System.Console.WriteLine("no active object named " + (arg + " " + rest).Trim()); break; }
                // The mouse goes to the object's world position.
                Input.SetMousePosition(onto.transform.position);
                EventSystem.MovePointer(onto);
                break;
            case "hold":
            case "release":
                int button = int.Parse(arg);
                Input.SetMouseButton(button, verb == "hold");
                // Only button 0 drives the EventSystem press and release. Other buttons change
                // only the Input state.
                if (button == 0 && verb == "hold") EventSystem.PressPointer();
                else if (button == 0) EventSystem.ReleasePointer();
                break;
            case "slide":
                GameObject bar = Find(arg);
                Slider slider = bar == null ? null : bar.GetComponentInChildren<Slider>();
                if (slider == null) { System.Console.WriteLine("no slider named " + arg); break; }
                if (!slider.interactable) { System.Console.WriteLine("the slider " + arg + " is not interactable"); break; }
                // The value is set directly rather than by dragging. A malformed number throws
                // from float.Parse.
                slider.value = float.Parse(rest, CultureInfo.InvariantCulture);
                break;
            case "type":
                GameObject field = Find(arg);
                TMP_InputField input = field == null ? null : field.GetComponentInChildren<TMP_InputField>();
                if (input == null) { System.Console.WriteLine("no input field named " + arg); break; }
                // Focus is tried once; if the field still has no focus, the action reports this
                // and types nothing.
                if (!input.isFocused) input.ActivateInputField();
                if (!input.isFocused) { System.Console.WriteLine("the input field " + arg + " takes no text"); break; }
                // All characters are typed within the same frame, one by one.
                foreach (char c in rest) input.TypeCharacter(c);
                break;
            case "look":
                GameObject thing = Find(arg);
                Camera camera = Camera.main;
                if (thing == null || camera == null) { System.Console.WriteLine("nothing to look at named " + arg); break; }
                // As a user turns: mouse moves (Mouse X turns, Mouse Y tilts), each frame most of the way left, for up to 30 frames.
                for (int i = 0; i < 30; i++)
                {
                    Vector3 toward = thing.transform.position - camera.transform.position, ahead = camera.transform.forward;
                    // Turn is the difference of the two headings in the horizontal plane. For a
                    // camera facing +z and a target along +x, it is atan2(1,0) − atan2(0,1), which
                    // is 90°.
                    float turn = Mathf.Atan2(toward.x, toward.z) * Mathf.Rad2Deg - Mathf.Atan2(ahead.x, ahead.z) * Mathf.Rad2Deg;
                    float tilt = (float)(Math.Asin(toward.normalized.y) - Math.Asin(ahead.y)) * Mathf.Rad2Deg;
                    // Wrapped into −180 to 180, so 350° becomes −10° and the shorter way round is
                    // taken. Tilt needs no wrap, since Asin stays within ±90°.
                    turn = Mathf.DeltaAngle(0f, turn);
                    // The loop stops once both angles are within half a degree, or after 30
                    // frames.
                    if (Mathf.Abs(turn) < 0.5f && Mathf.Abs(tilt) < 0.5f) break;
                    TeamUtility.IO.InputManager.SetAxis("Mouse X", turn * 2f);
                    TeamUtility.IO.InputManager.SetAxis("Mouse Y", tilt * 2f);
                    Frames(1);
                }
                // Both axes go back to 0, so the camera stops turning after the look.
                TeamUtility.IO.InputManager.SetAxis("Mouse X", 0f);
                TeamUtility.IO.InputManager.SetAxis("Mouse Y", 0f);
                break;
            case "wait":
                // A wait returns so that exactly N frames run, with no extra frame after it.
                Frames(int.Parse(arg));
                return;
            case "screen":
                PrintScreen();
                return;
            case "where":
                PrintWhere();
                return;
            default:
                System.Console.WriteLine("unknown action: " + verb);
                return;
        }
        // Every other action is followed by one frame, so its effects show before the next line is
        // read.
        Frames(1);
    }

    // An active object by name, or by path from a root ("GUIMenuManager/mainManager/buttonStart").
    static GameObject Find(string name)
    {
        // NAME#N: the N-th (from 0) of the siblings of that name, in their order (an item table's slots).
        int hash = name.LastIndexOf('#'), n;
        // hash > 0 means a name that starts with # is not read as an index, and a suffix that is
        // not a number falls through to the plain lookup. For "slot#2", the result is the third
        // "slot" by sibling index, or null if there are fewer.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name.Substring(0, hash))
                .OrderBy(t => t.GetSiblingIndex()).Select(t => t.gameObject).ElementAtOrDefault(n);
        // An exact name or path is tried first, then any active object whose name matches ignoring
        // case, taking the first one found.
        GameObject found = GameObject.Find(name);
        if (found != null) return found;
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .FirstOrDefault(g => g.name.Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    // The local player's position.
    static void PrintWhere()
    {
        var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (player == null) { System.Console.WriteLine("no player"); return; }
        Vector3 at = player.transform.position;
        // For example, −0.004 rounds to −0 and prints as 0.00.
        Func<float, double> cm = v => Math.Round(v, 2) + 0.0; // to the centimetre, -0 as 0
        System.Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "player at ({0:F2}, {1:F2}, {2:F2})", cm(at.x), cm(at.y), cm(at.z)));
    }

    // The cursor, then each active window (a child of a scene root) with its visible texts, its bars' fill
    // and the objects that take a click, then the texts of the immediate-mode GUI.
    static void PrintScreen()
    {
        System.Console.WriteLine("== screen, frame " + Time.frameCount + ", cursor " + (Cursor.visible ? "shown" : "hidden") + " (" + Cursor.lockState + ") ==");
        // Roots are transforms without a parent, and windows are their direct children. Deeper
        // objects count toward their window through GetComponentsInChildren.
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            foreach (Transform window in root.transform)
            {
                // A TMP text must be enabled, have nonzero alpha and not be empty. A legacy Text
                // is checked only for being enabled and not empty.
                var texts = window.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled && t.color.a > 0f && !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text)
                    .Concat(window.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text)).ToList();
                var bars = window.GetComponentsInChildren<ImageSlider>().Select(b => b.name + " " + b.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).ToList();
                // Components that take a click are listed by object name, each name once, so an
                // object with two handlers appears once.
                var buttons = window.GetComponentsInChildren<IPointerClickHandler>().OfType<Component>().Select(c => c.name).Distinct().ToList();
                // Windows with no text, bar or button are left out.
                if (texts.Count == 0 && bars.Count == 0 && buttons.Count == 0) continue;
                System.Console.WriteLine("[" + root.name + "/" + window.name + "]");
                // Newlines become " | ", so each text stays on one line.
                foreach (string text in texts) System.Console.WriteLine("  " + text.Replace("\n", " | "));
                if (bars.Count > 0) System.Console.WriteLine("  bars: " + string.Join(", ", bars));
                if (buttons.Count > 0) System.Console.WriteLine("  buttons: " + string.Join(", ", buttons));
            }
        // What the immediate-mode GUI (OnGUI) showed in the last frame.
        foreach (string text in GUILayout.shown) System.Console.WriteLine("[OnGUI]\n  " + text.TrimEnd('\n').Replace("\n", " | "));
    }
}
