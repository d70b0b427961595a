// Stand-in for UniStorm's weather system component: holds the time, temperature and weather values; no sky is drawn.
using System;
using UnityEngine;

/// <summary>
/// The weather state is the forecaster number (see UniStormEvents.UniStormEventWeatherType).
/// WeatherForecaster applies it: it names the weather and sets the rain or snow emission (snow when
/// it is at or below freezing) to a share of the storm maximum. Activate applies the current state,
/// Deactivate stops all precipitation.
/// </summary>
public class UniStormWeatherSystem_C : MonoBehaviour
{
    public static UniStormWeatherSystem_C instance;

    public class UniStormEvents
    {
        public enum UniStormEventWeatherType
        {
            Foggy = 1,
            LightPrecipitation = 2,
            Storm = 3,
            PartlyCloudy = 4,
            Cloudy = 5,
            Clear = 6,
        }
    }

    public ParticleSystem rain, rainSplashes, rainMist, snow, snowMistFog, butterflies, windyLeaves;
    public LightningBolt LightningSystem;
    public GameObject cameraObject;
    public GameObject PlayerObject;
    public Light sun;

    public int dayCounter, monthCounter, yearCounter;
    public float dayLength, nightLength;
    public float startTimeHour, startTimeMinute;

    /// <summary>Temperature in the unit of temperatureType: 1 Fahrenheit, 2 Celsius.</summary>
    public float temperature = 52f;
    public int temperatureType = 1;

    public float maxStormRainIntensity = 1000f;
    public float maxSnowStormIntensity = 1000f;

    public int weatherForecaster = 4;
    public string weatherString = "";
    public int crisisSeed;

    /// <summary>The game's weather-crisis asset (a type of the game's own scripts), assigned by the scene.</summary>
    public dynamic weatherCrises { get; set; }

    bool active;
    float timeOfDay;

    void Awake() { instance = this; }

    public void Activate()
    {
        active = true;
        WeatherForecaster(0f);
    }

    public void Deactivate()
    {
        active = false;
        SetPrecipitation(0f, 0f);
    }

    /// <summary>Sets the time of day (0 to 1) from startTimeHour and startTimeMinute.</summary>
    public void LoadTime()
    {
        timeOfDay = Mathf.Repeat((startTimeHour + startTimeMinute / 60f) / 24f, 1f);
    }

    public float TemperatureInCelsius()
    {
        return temperatureType == 1 ? (temperature - 32f) * 5f / 9f : temperature;
    }

    public void WeatherForecaster(float deltaTime)
    {
        var type = (UniStormEvents.UniStormEventWeatherType)weatherForecaster;
        weatherString = Enum.IsDefined(typeof(UniStormEvents.UniStormEventWeatherType), type) ? type.ToString() : "Unknown";
        if (!active) return;
        float share = type == UniStormEvents.UniStormEventWeatherType.Storm ? 1f
            : type == UniStormEvents.UniStormEventWeatherType.LightPrecipitation ? 0.25f : 0f;
        if (TemperatureInCelsius() <= 0f) SetPrecipitation(0f, share * maxSnowStormIntensity);
        else SetPrecipitation(share * maxStormRainIntensity, 0f);
    }

    void SetPrecipitation(float rainRate, float snowRate)
    {
        if (rain != null) { var e = rain.emission; e.rateOverTime = rainRate; }
        if (snow != null) { var e = snow.emission; e.rateOverTime = snowRate; }
    }
}
