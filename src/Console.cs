/*
 * Keeps an on-screen log in static state that any caller can use. Log adds timestamped entries to
 * a list and prepends them to a newest-first text block, which OnGUI draws while displayConsole is
 * on; Left Alt toggles it. AddLog builds a separate LOG string, and LogFromThread only appends to
 * its own list. Start destroys its object when more than one Console exists, builds time-named
 * file paths and survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using log4net;

public class Console : MonoBehaviour
{
    public bool displayConsole;
    public static string LOG = string.Empty;
    public static int actualRows = 0;
    public static string text = "Welcome!" + "\n";
    public static bool shown = true;

    public static List<string> strings = new List<string>();
    public static List<string> stringsThread = new List<string>();

    public static string logFilePath;
    public static string logFilePathThread;

    public static void ResetLog()
    {
        LOG = string.Empty;
        actualRows = 0;
    }

    //Adding log cycles rows in the log
    public static void AddLog(string val)
    {
        LOG += val + "\n";
        actualRows++;
        // Once 100 rows build up, the whole LOG is cleared rather than trimmed, so it is empty
        // again after each hundredth call.
        if (actualRows >= 100)
        {
            ResetLog();
        }
    }

    void Start()
    {
        if (FindObjectsOfType(typeof(Console)).Length > 1)
        {
            //If another instance is found, we will delete it.
            Destroy(gameObject);
        }

        shown = true;
        logFilePath = "Assets/DEBUG/Log/" + System.DateTime.Now.ToString("HHmmss") + ".txt";
        logFilePathThread = "Assets/DEBUG/Log/" + System.DateTime.Now.ToString("HHmmss") + "_Thread.txt";
        DontDestroyOnLoad(gameObject);
    }

    public static void Log(string input)
    {
        strings.Add(System.DateTime.Now.ToString("HH:mm:ss.fff") + " - " + input);

        // Below 100 entries only the raw input is prepended. At 100, the oldest 50 are dropped and
        // text is rebuilt from the 50 remaining timestamped entries, and each one is prepended so
        // the newest ends on top.
        if (strings.Count >= 100)
        {
            strings.RemoveRange(0, 50);
            text = string.Empty;
            for (int i = 0; i < strings.Count; i++)
            {
                text = strings[i] + "\n" + text;
            }
        }
        else
        {
            text = input + "\n" + text;
        }
    }

    public static void LogToFile(int stringsRange, string path, List<string> strings)
    {
    }

    void OnDestroy()
    {
    }

    public static void LogFromThread(string input)
    {
        stringsThread.Add(System.DateTime.Now.ToString("HH:mm:ss.fff") + " - " + input);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            shown = !shown;
        }

        if (Input.GetKeyDown(KeyCode.LeftAlt))
        {
            displayConsole = !displayConsole;
        }
    }

    void OnGUI()
    {
        if (displayConsole)
        {
            // The area is capped at the screen width minus 60 and a quarter of the screen height
            // minus 20.
            GUILayout.TextArea(text, GUILayout.MaxWidth(Screen.width - 60), GUILayout.MaxHeight((Screen.height / 4) - 20), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(false));
        }
    }
}
