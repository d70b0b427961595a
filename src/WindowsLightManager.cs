/*
 * Switches window lights on and off across the in-game evening, treating each window as a group of
 * glass renderers. Start wraps every object tagged Window in a SpecificWindow. Update advances a
 * phase machine only when the game's second of day changes. Once ambient intensity drops below the
 * threshold, a shuffled share of the windows is lit in small random batches over a set time, and
 * from sleepHour the lit windows are switched off the same way. Both halves run on a shared
 * countdown, actualTimeToTurnLights, and on nextOnTime, the point at which the batch held in
 * listNextOnWindows switches.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowsLightManager : MonoBehaviour
{
    private List<SpecificWindow> windows;
    /// <summary>
    /// Windows that are lit and not yet picked for switching off.
    /// </summary>
    public List<SpecificWindow> listOnWindows;
    /// <summary>
    /// Windows chosen for tonight that are still waiting to be lit.
    /// </summary>
    public List<SpecificWindow> listOffWindows;
    public int nextOnTime;
    public List<SpecificWindow> listNextOnWindows;
    [HideInInspector]
    public NightPhase nightPhase;
    [HeaderAttribute("Settings:")]
    public float defaultIntensityForTurningOn;
    public int sleepHour;
    [HideInInspector]
    public static int countGlasses;
    /// <summary>
    /// A fraction, not a percentage: with 10 windows and 0.35, the loop in startTurningOn picks 4
    /// windows. Values above 1 would index past the end of the windows list.
    /// </summary>
    public float howMuchTurnOnInPercent;

    [HideInInspector]
    public int countWindows;
    /// <summary>
    /// Length of each phase in game minutes; Start converts them to seconds, so 30 becomes 1800.
    /// </summary>
    public int timeToTurnLightsOn;
    public int timeToTurnLightsOff;
    private int timeToTurnLightsOnSeconds;
    private int timeToTurnLightsOffSeconds;
    public int actualTimeToTurnLights;
    public int actualTime;
    public float timeForOneWindow;
    public enum NightPhase
    {
        Day,
        TurningOn,
        AfterTurningOn,
        TurningOff,
        AfterTurningOff
    }
    private void Start()
    {
        // countGlasses is static, so it is reset before the SpecificWindow constructors add to it.
        countGlasses = 0;
        countWindows = 0;
        List<GameObject> windowsTemp = new List<GameObject>(GameObject.FindGameObjectsWithTag("Window"));
        windows = new List<SpecificWindow>();
        foreach (GameObject item in windowsTemp)
        {
            windows.Add(new SpecificWindow(item.GetComponentsInChildren<MeshRenderer>()));
            countWindows++;
        }

        nightPhase = NightPhase.Day;
        actualTime = GameTime.getSecondsOfDay();
        timeToTurnLightsOnSeconds = timeToTurnLightsOn * 60;
        timeToTurnLightsOffSeconds = timeToTurnLightsOff * 60;
        listOffWindows = new List<SpecificWindow>();
        listOnWindows = new List<SpecificWindow>();
        listNextOnWindows = new List<SpecificWindow>();
    }
    private void Update()
    {
        if (actualTime != GameTime.getSecondsOfDay())
        {
            // Seconds passed since the last update. Passing midnight gives a large negative
            // difference, so anything below minus one hour is taken as a wrap and a full day is
            // added. Smaller backward jumps stay negative and lengthen the countdown.
            int timeChange = GameTime.getSecondsOfDay() - actualTime;
            if (timeChange < -60 * 60)
                timeChange += GameTime.DAY_IN_HOURS * 60 * 60;

            // Only one phase step can happen per changed second, because of the else-if chain.
            // Brightness at or above the threshold sends any phase back to Day without touching
            // the windows.
            if (RenderSettings.ambientIntensity < defaultIntensityForTurningOn)
            {
                if (nightPhase == WindowsLightManager.NightPhase.Day) //prvni zapnuti svetel na zacatku
                {
                    startTurningOn();
                }

                else if (nightPhase == WindowsLightManager.NightPhase.TurningOn && actualTimeToTurnLights <= 0) // konec zapinani svetel
                {
                    nightPhase = WindowsLightManager.NightPhase.AfterTurningOn;
                    Debug.Log("vsechny okna: " + windows.Count + " zapnute svetla: " + listOnWindows.Count + " jeste nezaple svetla: " + listOffWindows.Count);
                }
                else if (nightPhase == WindowsLightManager.NightPhase.AfterTurningOn && GameTime.getHourOfDay() >= sleepHour) // spoustec zhasinani svetel
                {
                    startTurningOff();
                }

                else if (nightPhase == WindowsLightManager.NightPhase.TurningOff && actualTimeToTurnLights <= 0) // konec svetel
                {
                    nightPhase = WindowsLightManager.NightPhase.AfterTurningOff;
                }
            }
            else
            {
                nightPhase = NightPhase.Day;
            }
            switch (nightPhase)
            {
                case NightPhase.Day:
                    break;
                case NightPhase.TurningOn:
                    // When the countdown reaches nextOnTime, the pending batch is lit and the next
                    // batch is scheduled, passing on how far the countdown overshot. On the update
                    // that starts the phase, nextOnTime equals the countdown, so the first batch
                    // is picked at once.
                    actualTimeToTurnLights -= timeChange;
                    if (actualTimeToTurnLights <= nextOnTime)
                    {
                        turn(true, listNextOnWindows);
                        GenerateNextOn(nextOnTime - actualTimeToTurnLights);
                    }
                    break;
                case NightPhase.AfterTurningOn:
                    break;
                case NightPhase.TurningOff:
                    actualTimeToTurnLights -= timeChange;
                    if (actualTimeToTurnLights <= nextOnTime)
                    {
                        // Switching off adds the windows to no list; GenerateNextOff already took
                        // them out of listOnWindows.
                        turn(false, listNextOnWindows);
                        GenerateNextOff(nextOnTime - actualTimeToTurnLights);
                    }
                    break;
                case NightPhase.AfterTurningOff:
                    break;
            }
            actualTime = GameTime.getSecondsOfDay();
        }
    }
    private void startTurningOn()// spousti se pri zvoleni daneho casu/ jen jednou v noci
    {
        nightPhase = NightPhase.TurningOn;
        actualTimeToTurnLights = timeToTurnLightsOnSeconds;
        nextOnTime = actualTimeToTurnLights;
        listOffWindows.Clear();
        Shuffle(windows);
        for (int i = 0; i < windows.Count * howMuchTurnOnInPercent; i++)//listOffWindows = okna co jeste nemaj svetlo
        {
            listOffWindows.Add(windows[i]);
        }
        // Integer division happens before the float store: 1800 seconds over 7 windows gives 257,
        // not 257.14.
        timeForOneWindow = timeToTurnLightsOnSeconds / listOffWindows.Count;
    }
    private void startTurningOff()
    {
        nightPhase = NightPhase.TurningOff;
        actualTimeToTurnLights = timeToTurnLightsOffSeconds;
        nextOnTime = actualTimeToTurnLights;
        // Only the windows actually lit tonight are shuffled and switched off.
        Shuffle(listOnWindows);
        timeForOneWindow = timeToTurnLightsOffSeconds / listOnWindows.Count; // vysledek je v sekundach
    }
    // A random order for the windows to switch in (Fisher-Yates, with the engine's Random).
    internal static void Shuffle<T>(List<T> list)
    {
        for (int k = list.Count - 1; k > 0; k--)
        {
            int j = UnityEngine.Random.Range(0, k + 1);
            T tmp = list[k];
            list[k] = list[j];
            list[j] = tmp;
        }
    }
    /// <summary>
    /// zbytek is the overshoot past the previous nextOnTime, and adding it back times the next
    /// batch from the scheduled point rather than from when it was noticed. Example: countdown 995,
    /// missed target 998, 2 windows at 60 seconds each gives nextOnTime = 995 - 120 + 3 = 878,
    /// which is 998 - 120. An empty list zeroes the countdown, which ends the phase on the next
    /// changed second.
    /// </summary>
    private void GenerateNextOn(int zbytek)
    {
        if (listOffWindows.Count == 0)
        {
            actualTimeToTurnLights = 0;
            return;
        }
        int count;
        if (listOffWindows.Count > 1)
        {
            // The upper bound of the int Random.Range is exclusive, so with 5 windows left the
            // count is 1 to 4, and it is never more than 9.
            count = UnityEngine.Random.Range(1, UnityEngine.Mathf.Min(10, listOffWindows.Count));
        }
        else
        {
            count = 1;
        }
        listNextOnWindows.Clear();
        nextOnTime = actualTimeToTurnLights - count * UnityEngine.Mathf.RoundToInt(timeForOneWindow) + zbytek;
        for (int i = 0; i < count; i++)
        {
            // Batches are taken from the front of the shuffled list, so windows switch in shuffle
            // order.
            listNextOnWindows.Add(listOffWindows[0]);
            listOffWindows.RemoveAt(0);
        }
    }
    /// <summary>
    /// Same scheduling as GenerateNextOn, drawing from the lit windows; an empty list zeroes the
    /// countdown so TurningOff ends.
    /// </summary>
    private void GenerateNextOff(int zbytek)
    {
        if (listOnWindows.Count == 0)
        {
            actualTimeToTurnLights = 0;
            return;
        }
        int count;
        if (listOnWindows.Count > 1)
        {
            count = UnityEngine.Random.Range(1, UnityEngine.Mathf.Min(10, listOnWindows.Count));
        }
        else
        {
            count = 1;
        }
        listNextOnWindows.Clear();
        nextOnTime = actualTimeToTurnLights - count * UnityEngine.Mathf.RoundToInt(timeForOneWindow) + zbytek;
        for (int i = 0; i < count; i++)
        {
            listNextOnWindows.Add(listOnWindows[0]);
            listOnWindows.RemoveAt(0);
        }
    }
    /// <summary>
    /// Setting isOn flips the window's glass renderers; only switching on records the window in
    /// listOnWindows.
    /// </summary>
    public void turn(bool active, List<SpecificWindow> wins)
    {
        foreach (SpecificWindow win in wins)
        {
            win.isOn = active;
            if (active)
            {
                listOnWindows.Add(win);
            }
        }
    }
    /// <summary>
    /// One window, held as the MeshRenderers found under its tagged object; its light shows by
    /// enabling or disabling all of them together.
    /// </summary>
    public class SpecificWindow
    {
        MeshRenderer[] glasses;
        public SpecificWindow(MeshRenderer[] meshes)
        {
            glasses = meshes;
            countGlasses += glasses.Length;
            // Every window starts dark, because the setter disables all its glass renderers.
            isOn = false;
        }
        private bool _isOn;
        public bool isOn
        {
            get
            {
                return this._isOn;
            }
            set
            {
                _isOn = value;
                for (int i = 0; i < glasses.Length; i++)
                {
                    if (_isOn)
                    {
                        glasses[i].enabled = true;

                    }
                    else
                    {
                        glasses[i].enabled = false;
                    }
                }
            }
        }
    }
}
