using UnityEngine;

/// <summary>
/// holds all game settings in static vars, for now it's just temperature
/// </summary>
public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// Holds 11 from Start until a weather system exists. After that it is the weather temperature
    /// in the configured unit, rounded each frame: 21.6 becomes 22.
    /// </summary>
    public static int Temperature;

    private void Start()
    {
        Temperature = 11;
    }

    private void Update()
    {
        if (UniStormWeatherSystem_C.instance != null)
        {
            if (MainManager.config.temperatureType == MainManager.TemperatureType.Celsius)
            {
                Temperature = Mathf.RoundToInt(UniStormWeatherSystem_C.instance.TemperatureInCelsius());
            }
            else
            {
                Temperature = Mathf.RoundToInt(UniStormWeatherSystem_C.instance.temperature);
            }
        }
    }
}
