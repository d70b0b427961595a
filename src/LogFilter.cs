/*
 * The three flags test the current level against ordered thresholds, so a lower level enables more
 * output. Developer enables all three flags, while the default Error level enables only logError.
 */
using UnityEngine;

public class LogFilter
{
    public static bool logDev { get { return currentLogLevel <= (int)FilterLevel.Developer; } }
    public static bool logInfo { get { return currentLogLevel <= (int)FilterLevel.Info; } }
    public static bool logError { get { return currentLogLevel <= (int)FilterLevel.Error; } }

    // This configures which logs will be outputted
    public static int currentLogLevel = (int)FilterLevel.Error;

    public enum FilterLevel
    {
        Developer = 0,
        Info = 1,
        Error = 2,
    }
}
