/*
 * Starts analytics when wantLogAnalytics is set, or else removes the analytics component. With
 * individualOutputLog also set, it collects error and exception messages in a static string. That
 * string can be written to a backup file. Both flags are read in Start, so they must be set before
 * it runs.
 */
using System;
using System.IO;
using UnityEngine;

public class UsingAnalytics : MonoBehaviour
{
    public static bool wantLogAnalytics = true;

    public GoogleAnalyticsV4 anal;

    public static UsingAnalytics Instance;

    public static bool individualOutputLog = false;
    public static string traceForIndividualOutputLog = string.Empty;

    public enum TypeScreen
    {
        Menu_Main,
        Menu_Host,
        Menu_Join,
        Menu_Options,
        Game_Main
    }

    void Start()
    {
        Instance = this;

        traceForIndividualOutputLog = string.Empty;

        if (wantLogAnalytics)
        {
            anal.bundleVersion = GUIMenuManager.versionJustNumber;
            anal.OnAwake();
        }
        else
        {
            // Without analytics the component is destroyed; ScreenEnter checks the same flag, so
            // it never reaches the destroyed component.
            Destroy(anal);
            if (individualOutputLog)
            {
                Application.logMessageReceived += Application_logMessageReceived;
            }
        }
    }

    private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (individualOutputLog)
        {
            if (type == LogType.Exception || type==LogType.Error)
            {
                // Both the reported trace and the trace of the current call are appended.
                traceForIndividualOutputLog += "\n" + condition + "\n" + stackTrace + UnityEngine.StackTraceUtility.ExtractStackTrace();
            }
        }
    }

    public string BackupIndividualOutputLog(string postfix)
    {
        string filename = "backupLog_" + postfix + ".txt";
        string prefix = Application.dataPath + "/LogFiles/";
        if (!Directory.Exists(prefix))
        {
            Directory.CreateDirectory(prefix);
        }
        // The file is overwritten, and the buffer is cleared afterwards; the return value is the
        // folder path, not the file path.
        File.WriteAllText(prefix + filename, traceForIndividualOutputLog);
        traceForIndividualOutputLog = string.Empty;
        return prefix;
    }

    //--------------------------------------------------------------
    //   ZAREGISTROVANI HRACE NA OBRAZOVCE
    //-------------------------------------------------------------
    public static void ScreenEnter(TypeScreen typeScreen)
    {
        if (wantLogAnalytics)
        {
            // Relies on Start having set Instance; the screen name is the enum member's name.
            Instance.anal.LogScreen(typeScreen.ToString());
        }
    }


}
