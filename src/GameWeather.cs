/*
 * Rolls and remembers weather for each day and part of day, keyed in Hashtables by strings such as
 * "12::3". A day maps to a period by finding the first entry in timePeriodStartingDay greater than
 * the day and stepping back one; that period indexes rainChance. Results are cached on first
 * request, so repeated queries agree until reset discards the temperature and rain caches. Start
 * registers a part-of-day listener with GameTime.
 */
using System.Collections;

using UnityEngine;

public class GameWeather : MonoBehaviour
{
    private class OnMorningListener : GameTime.PartOfDayListener
    {
        private GameWeather weather;


        public OnMorningListener(GameWeather weather)
        {
            this.weather = weather;
        }

        #region PartOfDayListener implementation

        public void NewPartOfDay(int newPartOfDay) { }

        #endregion
    }


    private Hashtable temperature = new Hashtable();
    public int[] timePeriodStartingDay;

    public int[] baseTemperatureInTimePeriod;

    public int maxTemperatureDeviation;
    private Hashtable rain = new Hashtable();
    private Hashtable rainLength = new Hashtable();
    private Hashtable rainStart = new Hashtable();

    public int[] rainChance;

    public int minTemperatureDeviationInTheMorningAndEvening;
    public int maxTemperatureDeviationInTheMorningAndEvening;

    // Use this for initialization
    private void Start()
    {
        GameTime.AddNewPartOfDayListener(new OnMorningListener(this));
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// Answers from the cache when the key exists, otherwise stores and returns the new value; the
    /// Contains check keeps Add from meeting a duplicate key.
    /// </summary>
    public int getTemperature(int day, int partOfDay)
    {
        if (temperature.Contains(day + "::" + partOfDay))
        {
            return (int) temperature[day + "::" + partOfDay];
        }

        for (int i = 0; i < timePeriodStartingDay.Length; i++)
        {
            if (timePeriodStartingDay[i] > day)
            {
                if (i > 0)
                    i--;
                break;
            }
        }
        int t = 0;


        temperature.Add(day + "::" + partOfDay, t);

        return t;
    }

    public bool isRain(int day, int partOfDay)
    {
        if (rain.Contains(day + "::" + partOfDay))
        {
            return (bool) rain[day + "::" + partOfDay];
        }

        int i = 0;
        for (; i < timePeriodStartingDay.Length; i++)
        {
            // Example with starts {0, 90, 180} and day 100: index 2 is the first start above 100,
            // so the period becomes 1. A day before every start stays at 0, and a day past all
            // starts leaves i at the array length.
            if (timePeriodStartingDay[i] > day)
            {
                if (i > 0)
                    i--;
                break;
            }
        }

        int chance = 0;
        int length = rainChance.Length;
        if (length > 0)
        {
            // Clamps the period index into rainChance, so periods beyond its end reuse the last
            // chance; an empty rainChance leaves chance at 0.
            if (i >= length)
            {
                i = length - 1;
            }
            chance = rainChance[i];
        }

        // Range(0, 101) yields 0 to 100, and it rains when the roll does not exceed the chance: at
        // chance 30, rolls 0 to 30 give rain, 31 out of 101.
        bool isRain = chance > 0 && !(Random.Range(0, 100 + 1) > chance);

        rain.Add(day + "::" + partOfDay, isRain);

        return isRain;
    }

    public int getRainStartTime(int day, int partOfDay)
    {
        // Returns -1 for a dry slot or when no entry is stored; calling isRain first also rolls
        // and caches that slot.
        if (isRain(day, partOfDay) && rainStart.Contains(day + "::" + partOfDay))
        {
            return (int)rainStart[day + "::" + partOfDay];
        }

        return -1;
    }

    public int getRainLength(int day, int partOfDay)
    {
        if (isRain(day, partOfDay) && rainLength.Contains(day + "::" + partOfDay))
        {
            return (int)rainLength[day + "::" + partOfDay];
        }

        return -1;
    }

    public void reset()
    {
        temperature = new Hashtable();
        rain = new Hashtable();
    }
}
