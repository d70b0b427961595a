/*
 * Asset holding a schedule of weather crises, one list per day, each naming a weather type with
 * length and timing values.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "Weather Crisis", menuName = "UniStorm/Weather Crisis")]
[Serializable]
public class WeatherCrisis : ScriptableObject
{
    public Day[] days;

    [Serializable]
    public class Day
    {
        public List<Crisis> dayCrises;
    }

    [Serializable]
    public class Crisis
    {
        /// <summary>
        /// A shared instance with every field left at its default.
        /// </summary>
        public static Crisis Null = new Crisis();

        public UniStormWeatherSystem_C.UniStormEvents.UniStormEventWeatherType weather;
        public float length;
        public float startTime;
        [Range(0, 18)] public float startHour;
        [Range(0, 18)] public float endHour;
    }
}
