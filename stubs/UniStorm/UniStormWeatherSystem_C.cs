// Stand-in for UniStorm's weather system component: holds the time, temperature and weather values; no sky is drawn.
using System;
using UnityEngine;

/// <summary>
/// The weather state is the forecaster number (see UniStormEvents.UniStormEventWeatherType).
/// WeatherForecaster applies it: it names the weather and sets the rain or snow emission (snow when
/// it is at or below freezing) to a share of the storm maximum. Activate applies the current state,
/// Deactivate stops all precipitation. While active the sky's clock runs (the day over dayLength
/// minutes from 6:00 to 18:00, the night over nightLength, dayCounter up at 6:00), the temperature
/// follows temperatureByDay (the day count plus its fraction, in the unit of temperatureType) and
/// a crisis of weatherCrises.days[dayCounter - 1] sets its weather from its startHour to its endHour
/// (the game's 18-hour day, 0 at 6:00), the forecaster's own weather coming back after it.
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

    /// <summary>The scene's temperature over the days (none: the temperature is kept).</summary>
    public AnimationCurve temperatureByDay;

    bool active;
    float timeOfDay;
    int weatherBeforeCrisis = -1;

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

    void Update()
    {
        if (!active) return;
        float hour = timeOfDay * 24f;
        bool day = hour >= 6f && hour < 18f;
        float length = (day ? dayLength : nightLength) * 60f;
        if (length > 0f) hour += 12f * Time.deltaTime / length;
        if (hour >= 6f && timeOfDay * 24f < 6f) dayCounter++;
        timeOfDay = Mathf.Repeat(hour / 24f, 1f);
        hour = timeOfDay * 24f;
        float gameHour = hour >= 6f && hour < 18f ? hour - 6f : 12f + Mathf.Repeat(hour - 18f, 24f) / 2f;
        if (temperatureByDay != null && temperatureByDay.keys.Length > 0) temperature = temperatureByDay.Evaluate(dayCounter + gameHour / 18f);

        int crisis = -1;
        if (weatherCrises != null && dayCounter >= 1 && dayCounter <= weatherCrises.days.Length)
            foreach (var c in weatherCrises.days[dayCounter - 1].dayCrises)
                if (gameHour >= c.startHour && gameHour < c.endHour) crisis = (int)c.weather;
        if (crisis >= 0 && weatherBeforeCrisis < 0) weatherBeforeCrisis = weatherForecaster;
        if (crisis < 0 && weatherBeforeCrisis >= 0) { crisis = weatherBeforeCrisis; weatherBeforeCrisis = -1; }
        if (crisis >= 0) weatherForecaster = crisis;
        WeatherForecaster(Time.deltaTime);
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
