// Stand-in for the engine's Application, Time, Debug and StackTraceUtility: paths, quitting, the frame clock and logging to standard error.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        /// <summary>Raised by Quit, so that the host can end its loop.</summary>
        public static event Action quitting;

        /// <summary>The project's Assets folder, as in the editor; UNITY_DATA_PATH points it elsewhere.</summary>
        public static string dataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                return string.IsNullOrEmpty(env) ? projectAssets.Value : Path.GetFullPath(env);
            }
        }

        // The project's own Assets folder, looked for once: up from the working folder or the program's.
        static readonly Lazy<string> projectAssets = new Lazy<string>(() =>
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets")) && Directory.Exists(Path.Combine(dir.FullName, "src")))
                        return Path.Combine(dir.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        });
        /// <summary>
        /// Same folder as dataPath here, unlike the engine, which gives a separate writable
        /// per-user folder.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
        /// <summary>
        /// Always true here, unlike the editor, where it is false outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Fixed to English here, unlike the engine, which reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            PlayerLoop.Quit();
            if (quitting != null) quitting();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
            if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        /// <summary>Length of one frame of the stand-in's loop, in seconds.</summary>
        public static float frameLength = 1f / 30f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return frameLength; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        // Real time follows the frame clock, so that a run goes the same however fast the machine is.
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void Advance()
        {
            frameCount++;
            // Each frame lasts a fixed frameLength here, unlike the engine, which measures the
            // real time between frames.
            deltaTime = frameLength * timeScale;
            time += deltaTime;
            unscaledTime += frameLength;
        }
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("[" + type + "] " + text);
            // Plain logs get an empty stack trace and context arguments are dropped here, unlike
            // Unity, which can attach a trace to every log and uses the context to point at an
            // object.
            Application.RaiseLog(text, type == LogType.Log ? "" : StackTraceUtility.ExtractStackTrace(), type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return new StackTrace(2, true).ToString(); }
    }
}
