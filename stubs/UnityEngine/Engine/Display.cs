// Stand-in for UnityEngine's Screen, Cursor, SystemLanguage, SystemInfo, QualitySettings, RenderSettings and DynamicGI: settings kept, no window or device.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Belarusian = 3, Bulgarian = 4, Czech = 7, Danish = 8, Dutch = 9, English = 10,
        Finnish = 13, French = 14, German = 15, Polish = 27, Slovak = 32
    }

    public enum CursorLockMode { None = 0, Confined = 2 }

    public enum CursorMode { Auto = 0 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        // The cursor picture is not shown.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// Width and height change at once and fullscreen is ignored, while Unity applies a new
        /// resolution after the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values, unlike Unity, which reports the real device and types graphicsDeviceType
        /// as an enum.
        /// </summary>
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture + " processor"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceType { get { return "Null"; } }
    }

    public static class QualitySettings
    {
        public static float lodBias { get; set; } = 1f;
        public static int vSyncCount { get; set; } = 1;
        // The quality levels only change how the picture is drawn: the level set is kept.
        static int level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Material skybox { get; set; } = new Material();
    }

    public static class DynamicGI
    {
        public static float updateThreshold { get; set; }
        public static bool synchronousMode { get; set; }
    }
}
