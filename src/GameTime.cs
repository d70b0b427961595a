/*
 * Keeps the game clock as a count of game minutes since start, with an 18-hour day of 1080
 * minutes. Displayed hours add a six-hour offset, so minute 0 shows as 6:00. Only the server
 * advances gameMinutes from real time; every instance recomputes the day or night part each frame
 * and notifies listeners when it changes. The sky system is synced on scene entry and on each
 * setTime. The first 12 game hours map one-to-one onto sky hours. The last 6 game hours map onto
 * 12 sky hours at double speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameTime : MonoBehaviour
{
    // Pro hodiny INSPECTOR
    [SerializeField]
    private UniStormWeatherSystem_C unistorm;
    /// <summary>
    /// Static copy of the inspector field, so the static setTime overloads can reach the sky
    /// system.
    /// </summary>
    private static UniStormWeatherSystem_C UNISTORM;

    // Pro dalsi classy jako je NeedTemperature
    public const int DAY = 0;
    public const int NIGHT = 1;

    /// <summary>
    /// Day and night are judged on the raw hour (0 to 18, no offset); a raw hour of 12.25 is 18:15
    /// on the display.
    /// </summary>
    public const float DAY_START_TIME = 0f;
    public const float DAY_END_TIME = 12.25f;
    public const int NIGHT_START_HOUR = 13;
    public const int NIGHT_END_HOUR = 18;

    public static int DAY_IN_HOURS = 18;
    public static int HOUR_IN_MINUTES = 60;
    /// <summary>
    /// 18 hours of 60 minutes give 1080 minutes per game day.
    /// </summary>
    public static int DAY_IN_MINUTES = DAY_IN_HOURS * HOUR_IN_MINUTES;

    // Variables for accessing time related stuffs
    private static float updateInterval;	// Kdy provede akci
    public static int gameSeconds = 0;
    private static int allGameSeconds;
    private static int lastGameMinutes = GameTime.DAY_IN_MINUTES;
    public static int gameMinutes = GameTime.DAY_IN_MINUTES;
    private static float lastUpdateTime = 0;	// Kdy se prevzorkoval cas
    private static bool running = true; // Indikace, zda hra bezi nebo je v pozastaveni

    private static int gameMinutesIncement = 0;

    private static int GAMETIME_HOUR_OFFSET = 6;
    private static int SEASON_IN_DAYS = 30;

    private static int lastDayPart = DAY;

    private static List<PartOfDayListener> partOfDayListeners = new List<PartOfDayListener>();

    /// <summary>
    /// 80 minutes is raw 1:20, which shows as 7:20 after the six-hour offset.
    /// </summary>
    public const int newGameTime = 80; // 7:20

    public static int CurrentDayPart
    {
        set
        {
            // Listeners are called only when the part actually changes, even though SetPartOfDay
            // assigns it every frame.
            if (value != lastDayPart)
            {
                for (int i = 0; i < partOfDayListeners.Count; ++i)
                {
                    partOfDayListeners[i].NewPartOfDay(value);
                }
            }
            lastDayPart = value;
        }

        get
        {
            return lastDayPart;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Real seconds per game minute; with a time speed of 30, one game minute passes every 2
        // real seconds.
        updateInterval = 60f / GameConfiguration.goldenConfig.timeSpeed; // 60f je pocet sekund, kolik trva jedna herni minuta

        lastUpdateTime = Time.time;
        gameMinutes = newGameTime;
        gameSeconds = 0;
        lastDayPart = -1; // no part yet, so that the first SetPartOfDay tells every listener

        if(unistorm != null)
        {
            UNISTORM = unistorm;
            unistorm.yearCounter = 2015;
            unistorm.monthCounter = 10;

            // Sky day and night lengths keep a 2:1 ratio, matching 12 day hours and 6 night hours.
            unistorm.dayLength = 60f / GameConfiguration.goldenConfig.timeSpeed * 12f;
            unistorm.nightLength = 60f / GameConfiguration.goldenConfig.timeSpeed * 6f;
        }

        Steamworks.SteamGameManager.Instance.OnSceneEntered += OnSceneEntered;
    }

    void OnSceneEntered(uint sceneID) // SteamGameManager.OnSceneEntered
    {
        if (sceneID == 1) // PlayGround
        {
            updateInterval = 60f / GameConfiguration.goldenConfig.timeSpeed;
            gameSeconds = 0;
            if (unistorm != null) // Posune kameru co cas
            {
                unistorm.dayCounter = 1;
                int futureGameMinutesInOneDay = gameMinutes % DAY_IN_MINUTES;
                // Up to raw minute 720 the sky uses the displayed time; beyond that, minutes are
                // doubled from 18:00. Minute 900 gives (18 + 1800/60) % 24 = 0, that is 0:00, and
                // minute 1080 gives 6:00.
                if (futureGameMinutesInOneDay <= (DAY_IN_HOURS - GAMETIME_HOUR_OFFSET) * 60)
                {
                    unistorm.startTimeHour = getHourOfDay();
                    unistorm.startTimeMinute = getMinuteOfHour();
                }
                else
                {
                    unistorm.startTimeHour = (DAY_IN_HOURS + ((futureGameMinutesInOneDay * 2) / 60)) % 24;
                    unistorm.startTimeMinute = (futureGameMinutesInOneDay * 2) % 60;
                }
                unistorm.LoadTime();
            }
            lastUpdateTime = Time.time;

            SetPartOfDay();
        }
    }

    void Update()
    {
        // Vyjimka pro serveru - time plati jen pro server vsechny ostatni postava se musi prizpusobit
        if (!Steamworks.SteamP2PManager.isServer)
        {
            SetPartOfDay();
            return;
        }

        if (running)
        {
            if (Time.time > lastUpdateTime + updateInterval)
            {
                lastGameMinutes = gameMinutes;
                // Several elapsed intervals are added in one step. After 2.5 intervals, 2 minutes
                // are added and lastUpdateTime moves by two intervals, so the half interval
                // carries over.
                gameMinutesIncement = (int)Math.Floor((Time.time - lastUpdateTime) / updateInterval);
                gameMinutes += gameMinutesIncement;
                lastUpdateTime += updateInterval * gameMinutesIncement;
            }
        }
        // Seconds come from the real clock times the time speed, not from gameMinutes.
        gameSeconds = (int)Mathf.Floor(Time.time * GameConfiguration.goldenConfig.timeSpeed % 60);
        

        SetPartOfDay();
    }

    //------------------------------------------------------------------------------------------------------
    //  Internal
    //------------------------------------------------------------------------------------------------------
    internal static int getSeconds()
    {
        // Total game seconds since start: minutes times 60 plus the current second.
        return getTime() * 60 + getSecondOfMinute();
    }

    public static void setRunning(bool running)
    {
        lastUpdateTime = Time.time;
        GameTime.running = running;
    }

    public static bool isRunning()
    {
        return running;
    }

    //----------------------------------------------------------------------
    //  Time functions
    //----------------------------------------------------------------------
    public static int getTime()
    {
        return gameMinutes;
    }

    public static int getDay()
    {
        // Integer division already floors for non-negative minutes; 2200 minutes is day 2.
        return (int)Math.Floor((double)(gameMinutes / DAY_IN_MINUTES));
    }

    public static int getDay(int minutes)
    {
        return (int)Math.Floor((double)(minutes / DAY_IN_MINUTES));
    }

    public static int getHourOfDay()
    {
        // For minute 80: 80 / 60 = 1, plus the offset gives hour 7.
        return (int)Math.Floor((double)((gameMinutes % DAY_IN_MINUTES) / HOUR_IN_MINUTES)) + GAMETIME_HOUR_OFFSET;
    }

    public static float getRawHourOfDay()
    {
        return (float)(gameMinutes % DAY_IN_MINUTES) / (float)HOUR_IN_MINUTES;
    }

    private static int getHourOfDay(int minutes)
    {
        return (int)Math.Floor((double)((minutes % DAY_IN_MINUTES) / HOUR_IN_MINUTES )) + GAMETIME_HOUR_OFFSET;
    }

    public static int getMinuteOfHour()
    {
        return (gameMinutes % HOUR_IN_MINUTES);
    }

    public static int GetDayOfSeason()
    {
        // Days from 30 onward all count as the last day of the season, 29.
        if (getDay() >= SEASON_IN_DAYS)
        {
            return SEASON_IN_DAYS - 1;
        }

        return getDay() % SEASON_IN_DAYS;
    }


    public static int GetMinutesOfSeason()
    {
        if (getDay() >= SEASON_IN_DAYS)
        {
            // Past the season length, whole days are removed so the result stays within day 29.
            // Day 31 at minute 100 of the day gives 29 * 1080 + 100.
            int a = ((getDay() - (SEASON_IN_DAYS - 1)) * DAY_IN_MINUTES);
            return (gameMinutes - a);
        }

        return (gameMinutes % (SEASON_IN_DAYS * DAY_IN_MINUTES));
    }

    //-----------------------------------------------------------------------
    //  Operacni funkce pro nastavani casu
    //------------------------------------------------------------------------
    public static void setTime(int time)
    {
        gameMinutes = time;
        gameSeconds = 0;
        if (UNISTORM != null)
        {
            int futureGameMinutesInOneDay = gameMinutes % DAY_IN_MINUTES;
            if (futureGameMinutesInOneDay <= (DAY_IN_HOURS - GAMETIME_HOUR_OFFSET) * 60)
            {
                UNISTORM.startTimeHour = getHourOfDay();
                UNISTORM.startTimeMinute = getMinuteOfHour();
            }
            else
            {
                UNISTORM.startTimeHour = (DAY_IN_HOURS + ((futureGameMinutesInOneDay * 2) / 60)) % 24;
                UNISTORM.startTimeMinute = (futureGameMinutesInOneDay * 2) % 60;
            }
            UNISTORM.LoadTime();
        }
        lastUpdateTime = Time.time;
    }

    public static void setTime(int minutes , int seconds)
    {
        // The sky is reloaded only when the minute changes; unlike setTime(int), lastUpdateTime is
        // not reset.
        bool rewriteHour = minutes != gameMinutes ? true : false;

        gameMinutes = minutes;
        gameSeconds = seconds;
        if (UNISTORM != null && rewriteHour)
        {
            int futureGameMinutesInOneDay = gameMinutes % DAY_IN_MINUTES;
            if (futureGameMinutesInOneDay <= (DAY_IN_HOURS - GAMETIME_HOUR_OFFSET) * 60)
            {
                UNISTORM.startTimeHour = getHourOfDay();
                UNISTORM.startTimeMinute = getMinuteOfHour();
            }
            else
            {
                UNISTORM.startTimeHour = (DAY_IN_HOURS + ((futureGameMinutesInOneDay * 2) / 60)) % 24;
                UNISTORM.startTimeMinute = (futureGameMinutesInOneDay * 2) % 60;
            }
            UNISTORM.LoadTime();
        }
    }

    public static void setDay(int day)
    {
        // Keeps the whole raw hour and drops its minutes. At minute 80, setDay(3) gives 3 * 1080 +
        // 60 = 3300.
        setTime(day * DAY_IN_HOURS * HOUR_IN_MINUTES + (int)getRawHourOfDay() * HOUR_IN_MINUTES);
        GameConfiguration.goldenConfig.ActualizeConfig(-1);
    }

    /// <summary>
    /// Example: hour 8 on day 1 gives 1080 + 2 * 60 = 1200.
    /// </summary>
    public static void setHour(int hour)
    {
        // Takes the hour as displayed (6 = day start) and keeps the current day.
        setTime(getDay() * DAY_IN_HOURS * HOUR_IN_MINUTES + (hour - GAMETIME_HOUR_OFFSET) * HOUR_IN_MINUTES);
    }

    public static void addTime(int timeDifference)
    {
        gameMinutes += timeDifference;
        // Negative results are clamped to minute 0.
        if (gameMinutes < 0)
        {
            gameMinutes = 0;
        }
    }

    //--------------------------------------------------------------------------
    //   OpeningHours
    //--------------------------------------------------------------------------
    public static bool IsOpened(ref Vector2 openingHours, bool defaultStaus = true)
    {
        // Equal bounds mean no hours are set, so the caller's default applies.
        if (openingHours.x == openingHours.y)
        {
            return defaultStaus;
        }

        bool isOpened = false;

        float smaller, bigger;

        // Bounds are raw hours without the offset. With x greater than y the range wraps: for (8,
        // 3), raw hours 3 to 8 are closed and raw hour 10 is open. Both bounds are inclusive.
        bool isReverse = openingHours.x >= openingHours.y;

        if (isReverse)
        {
            smaller = openingHours.y;
            bigger = openingHours.x;
        }
        else
        {
            smaller = openingHours.x;
            bigger = openingHours.y;
        }

        // The raw hour is truncated, so raw 8.9 counts as 8.
        int currentHour = (int)getRawHourOfDay();

        if (smaller <= currentHour && currentHour <= bigger)
        {
            isOpened = !isReverse;
        }
        else
        {
            isOpened = isReverse;
        }

        return isOpened;
    }

    //--------------------------------------------------------------------------
    //  Vypocet casu
    //--------------------------------------------------------------------------
    public static float getRealSecondsFromGameMinutes(int gameMinutes)
    {
        // Example: with a time speed of 30, 10 game minutes last 20 real seconds.
        return (gameMinutes * 60) / GameConfiguration.goldenConfig.timeSpeed;
    }

    public static int transform_RStoGM(float realSec)
    {
        // Truncates partial minutes, so 59 real seconds at speed 1 give 0.
        return (int)((realSec * GameConfiguration.goldenConfig.timeSpeed) / 60);
    }

    public static int transform_RMtoGM(float realMinutes)
    {
        return (int)(realMinutes * GameConfiguration.goldenConfig.timeSpeed);
    }

    //----------------------------------------------------------------------
    //  Get^/Set^
    //----------------------------------------------------------------------
    public static int getSecondOfMinute()
    {
        return gameSeconds;
    }

    public static void AddNewPartOfDayListener(GameTime.PartOfDayListener listener)
    {
        // The list allows duplicates; each copy is notified, and Remove drops only the first
        // match.
        partOfDayListeners.Add(listener);
    }

    public static void RemovePartOfDayListener(GameTime.PartOfDayListener listener)
    {
        partOfDayListeners.Remove(listener);
    }

    //------------------------------------------------------------------------------------------------------
    //  Private functions
    //------------------------------------------------------------------------------------------------------
    private static void SetPartOfDay()
    {
        float hourOfDay = getRawHourOfDay();
        // Both bounds are inclusive, so raw hour 12.25 is still day.
        if (hourOfDay >= DAY_START_TIME && hourOfDay <= DAY_END_TIME)
        {
            CurrentDayPart = DAY;
        }
        else
        {
            CurrentDayPart = NIGHT;
        }

        GameConfiguration.goldenConfig.ActualizeConfig(-1);
    }

    public interface PartOfDayListener
    {
        void NewPartOfDay(int newPartOfDay);
    }

    internal static int getSecondsOfDay()
    {
        // Uses the displayed hour with the offset, so 7:20:00 gives 26400.
        return getHourOfDay() * 60 * 60 + getMinuteOfHour() * 60 + getSecondOfMinute();
    }
}
