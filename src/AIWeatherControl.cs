/*
 * At startup, looks up the weather system object by name and caches its weather script; if none
 * exists, weatherMode becomes NO_WEATHER (-1) and weatherChanged is cleared. The mode values are
 * static read-only properties: 0 normal, 1 rain, -1 none. Also caches the SpawnNPC on the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIWeatherControl : MonoBehaviour
{
    private GameObject uniStormSystem;
    private UniStormWeatherSystem_C uniStormSystemScript;
    private SpawnNPC spawn;

    public int weatherMode = NORMAL_WEATHER;
    public bool weatherChanged;
    private const float clearSky = 1f;
    private const float lightRain = 0.5f;
    private const float heavyRain = 0.25f;

    public static int NORMAL_WEATHER
    {
        get { 
        return 0;
        }
    }

    public static int RAIN_WEATHER
    {
        get
        {
            return 1;
        }
    }

    public static int NO_WEATHER
    {
        get
        {
            return -1;
        }
    }

    void Start()
    {
        // GameObject.Find matches only active objects with this exact name, so a renamed or
        // inactive object leads to the NO_WEATHER branch.
        uniStormSystem = GameObject.Find("UniStormSystemEditor");
        if (uniStormSystem != null)
        {
            uniStormSystemScript = uniStormSystem.GetComponent<UniStormWeatherSystem_C>();
        }
        else
        {
            weatherMode = NO_WEATHER;
            weatherChanged = false;
        }
        spawn = GetComponent<SpawnNPC>();
    }

    void Update()
    {
    }

    bool basicWeather()
    {
        spawn.weatherDensity = 1f;
        return true;
    }

    bool rainWeather()
    {
        return true;
    }
}
