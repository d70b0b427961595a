/*
 * Lights a random share of child window meshes one by one as the ambient light drops and switches
 * them off again from a set hour, by enabling and disabling their renderers. Start wraps every
 * child MeshRenderer in a SpecificWindow, which starts hidden. Update acts only when the game
 * clock's second of day changes, advances a phase machine and moves windows between listOffWindows
 * and listOnWindows as their scheduled times pass. Both lists are kept sorted by scheduled time so
 * only the head needs checking.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowsLightManager2 : MonoBehaviour
{
    private List<SpecificWindow> windows;

    public List<SpecificWindow> listOnWindows;
    public List<SpecificWindow> listOffWindows;

    public enum NightPhase { Day, TurningOn, AfterTurningOn, TurningOff, AfterTurningOff}
    [HideInInspector]
    public NightPhase nightPhase;

    [Header("Settings:")]
    public float defaultIntensityForTurningOn;

    /// <summary>
    /// Game hour from which lit windows start turning off, compared with &gt;= against the hour of
    /// day.
    /// </summary>
    public int sleepHour;

    [HideInInspector]
    public static int countGlasses = 0;
    public float howMuchTurnOnInPercent;

    /// <summary>
    /// Lengths of the turning-on and turning-off spreads in minutes, converted to seconds in Start.
    /// </summary>
    public int timeToTurnLightsOn;
    public int timeToTurnLightsOff;

    private int timeToTurnLightsOnSeconds;
    private int timeToTurnLightsOffSeconds;

    [HideInInspector]
    public int countWindows;
    /// <summary>
    /// actualTime is the last seen second of day; actualTimeToTurnLights counts seconds since the
    /// current turning phase began.
    /// </summary>
    public int actualTime;
    public int actualTimeToTurnLights;

    private void Start()
    {
        // countGlasses is static and shared by every manager; each Start zeros it before the
        // SpecificWindow constructors count its own windows.
        countGlasses = 0;
        countWindows = 0;

        List<MeshRenderer> _listMeshRenders = new List<MeshRenderer>( gameObject.GetComponentsInChildren<MeshRenderer>() );

        windows = new List<SpecificWindow>( );
        foreach ( var windowMech in _listMeshRenders )
        {
            windows.Add( new SpecificWindow( windowMech ) );
            countWindows++;
        }

        nightPhase = NightPhase.Day;
        actualTime = GameTime.getSecondsOfDay();

        timeToTurnLightsOnSeconds = timeToTurnLightsOn * 60;
        timeToTurnLightsOffSeconds = timeToTurnLightsOff * 60;

        listOffWindows = new List<SpecificWindow>( );
        listOnWindows = new List<SpecificWindow>( );
    }

    private void Update()
    {
        if ( actualTime != GameTime.getSecondsOfDay() )
        {
            // The correction turns a midnight rollover into a small forward step: with a 24-hour
            // day, going from 86390 to 10 gives -86380 plus 86400, that is 20. Backward moves of
            // an hour or less stay negative.
            int _diff = GameTime.getSecondsOfDay() - actualTime;
            if ( _diff < -60 * 60 )
                _diff += GameTime.DAY_IN_HOURS * 60 * 60;

            // Each tick makes at most one phase move: Day to TurningOn, TurningOn to
            // AfterTurningOn once every chosen window is lit, AfterTurningOn to TurningOff at
            // sleepHour, TurningOff to AfterTurningOff once all are dark; brightness at or above
            // the threshold sends any phase back to Day.
            if ( RenderSettings.ambientIntensity < defaultIntensityForTurningOn )
            {
                if ( nightPhase == NightPhase.Day )
                {
                    startTurningOn( );
                }
                else if ( nightPhase == NightPhase.TurningOn && listOffWindows.Count == 0 )
                {
                    nightPhase = NightPhase.AfterTurningOn;

                }
                else if ( nightPhase == NightPhase.AfterTurningOn && GameTime.getHourOfDay( ) >= sleepHour )
                {
                    startTurningOff( );
                }
                else if ( nightPhase == NightPhase.TurningOff && listOnWindows.Count == 0 )
                {
                    nightPhase = NightPhase.AfterTurningOff;
                }
            }
            else
            {
                nightPhase = NightPhase.Day;
            }

            switch ( nightPhase )
            {
                case NightPhase.Day: break;
                case NightPhase.TurningOn:

                    // Since the list is sorted by TimeToTurnOn, the loop lights every window whose
                    // time has passed, so a large clock jump can light several in one tick; turn
                    // removes the head, so each pass sees a new first element.
                    actualTimeToTurnLights += _diff;

                    while ( true )
                    {
                        if ( listOffWindows.Count != 0 && actualTimeToTurnLights >= listOffWindows[0].TimeToTurnOn )
                        {
                            turn( true, listOffWindows[0] );
                            continue;
                        }
                        break;
                    }
                    
                    break;
                case NightPhase.AfterTurningOn: break;
                case NightPhase.TurningOff:

                    actualTimeToTurnLights += _diff;
                    while ( true )
                    {
                        if ( listOnWindows.Count != 0 && actualTimeToTurnLights >= listOnWindows[0].TimeToTurnOff )
                        {
                            turn( false, listOnWindows[0] );
                            continue;
                        }
                        break;
                    }

                    break;
                case NightPhase.AfterTurningOff: break;
            }

            actualTime = GameTime.getSecondsOfDay();
        }
    }

    private void startTurningOff()
    {
        nightPhase = NightPhase.TurningOff;
        actualTimeToTurnLights = 0;

        listOnWindows.Sort( delegate ( SpecificWindow a, SpecificWindow b ) { return 1 - 2 * (Random.Range( 0, 1 )); } );

        // Turn-off times count from zero again, each a random second below
        // timeToTurnLightsOffSeconds, and the list is then ordered by them so Update can stop at
        // the first window not yet due.
        for ( int i = 0; i < listOnWindows.Count; i++ )
        {
            listOnWindows[i].TimeToTurnOff = Random.Range(0, timeToTurnLightsOffSeconds);
        }

        listOnWindows.Sort( delegate ( SpecificWindow a, SpecificWindow b ) { return a.TimeToTurnOff > b.TimeToTurnOff ? 1 : -1; } );
    }

    private void startTurningOn()
    {
        nightPhase = NightPhase.TurningOn;
        actualTimeToTurnLights = 0;

        listOffWindows.Clear();
        
        // Windows pass through WindowsLightManager.Shuffle before the leading part of the list is
        // taken, and listOffWindows is rebuilt from scratch each time lights start turning on.
        WindowsLightManager.Shuffle( windows );

        // howMuchTurnOnInPercent is multiplied directly with the count, so it acts as a fraction:
        // 0.35 with 10 windows gives a bound of 3.5, selecting indices 0 to 3, four windows.
        for ( int i = 0; i < windows.Count * howMuchTurnOnInPercent; i++ )
        {
            windows[i].TimeToTurnOn = Random.Range(0, timeToTurnLightsOnSeconds);
            listOffWindows.Add( windows[i] );
        }

        // Sorting by TimeToTurnOn lets Update check only the head of the list.
        listOffWindows.Sort( delegate ( SpecificWindow a, SpecificWindow b ) { return a.TimeToTurnOn > b.TimeToTurnOn ? 1 : -1; } );

    }

    public void turn(bool active, SpecificWindow item)
    {
        // Setting isOn toggles the renderer at once; lit windows move to listOnWindows, while dark
        // ones are only removed and wait for the next startTurningOn to be chosen again.
        item.isOn = active;
        if (active)
        {
            listOffWindows.Remove(item);
            item.TimeToTurnOn = 0;

            listOnWindows.Add(item);
        }
        else
        {
            listOnWindows.Remove( item );
            item.TimeToTurnOff = 0;
        }
    }

    /// <summary>
    /// Wraps one window's glass renderer with its scheduled on and off times, in seconds from the
    /// start of the current turning phase.
    /// </summary>
    public class SpecificWindow
    {
        private MeshRenderer glass;
        public int TimeToTurnOn;
        public int TimeToTurnOff;

        private bool _isOn;                         // Colour on or off

        public SpecificWindow(MeshRenderer mesh)
        {
            glass = mesh;
            // Each new window increments the shared countGlasses, and setting isOn to false
            // disables the renderer, so every window starts dark.
            countGlasses++;
            isOn = false;              //zde se nastartuje to samotne pole 
            
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                _isOn = value;
                if ( _isOn )
                {
                    glass.enabled = true;
                }
                else
                {
                    glass.enabled = false;
                }
            }
        }

    }
}
