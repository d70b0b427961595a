/*
 * Asset holding the settings of one place type: which ends of a trip it may serve, whether it can
 * be visited more than once, and inclusive hour windows for opening and for spawning, all tested
 * against the current game time as a fractional hour.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "PlaceOfInterest", menuName = "AI/PlaceOfInterest")]
public class POIGlobalAttributes : ScriptableObject
{
    public enum EntranceType{
        StartExit,
        StartOnly,
        ExitOnly,
    }

    public enum CanBeVisited{
        OnlyOnce,
        MultipleTimes,
    }

    [SerializeField]
    PlaceOfInterest.PlaceType placeType;
    [SerializeField]
    EntranceType entranceType;

    [SerializeField]
    CanBeVisited canBeVisited;

    /// <summary>
    /// Inspector ranges keep every window within 6 to 24, so no window wraps past midnight and any
    /// time before 6 falls outside all of them.
    /// </summary>
    [Header("Opening hours")]
    [Range(6, 24)]
    [SerializeField]
    float openHour = 6;
    [Range(6, 24)]
    [SerializeField]
    float closeHour = 24;

    [Header("Spawn available")]
    [Range(6, 24)]
    [SerializeField]
    float spawnStartHour = 6;
    [Range(6, 24)]
    [SerializeField]
    float spawnEndHour = 24;

    public PlaceOfInterest.PlaceType PlaceType
    {
        get{
            return placeType;
        }
    }

    private bool startPlace()
    {
        if(entranceType == EntranceType.StartExit || entranceType == EntranceType.StartOnly)
        {
            return true;
        }
        return false;
    }

    private bool exitPlace()
    {
        if(entranceType == EntranceType.StartExit || entranceType == EntranceType.ExitOnly)
        {
            return true;
        }
        return false;
    }

    private bool opened(float time)
    {
        if(time >= openHour && time <= closeHour)
        {
            return true;
        }
        return false;
    }

    private bool spawnAvailable(float time)
    {
        if(time >= spawnStartHour && time <= spawnEndHour)
        {
            return true;
        }
        return false;
    }

    public bool startAvailable()
    {
        // Minutes become a fraction of the hour: with 60 minutes per hour, 13:30 gives 13.5.
        float time = (float)GameTime.getHourOfDay()+(float)GameTime.getMinuteOfHour()/(float)GameTime.HOUR_IN_MINUTES;
        // A start needs the right entrance type, the spawn window and the opening hours together.
        if(startPlace() && spawnAvailable(time) && opened(time)){
            return true;
        }
        return false;     
    }

    public bool exitAvailable()
    {
        float time = (float)GameTime.getHourOfDay()+(float)GameTime.getMinuteOfHour()/(float)GameTime.HOUR_IN_MINUTES;
        // Leaving ignores the spawn window and needs only an exit entrance and opening hours.
        if(exitPlace() && opened(time)){
            return true;
        }
        return false;         
    }

    public bool subTargetOpened()
    {
        float time = (float)GameTime.getHourOfDay()+(float)GameTime.getMinuteOfHour()/(float)GameTime.HOUR_IN_MINUTES;
        if(opened(time))
        {
            return true;
        }
        return false;
    }

    public bool canBeVisitedMultipleTimes()
    {
        switch(canBeVisited)
        {
            case CanBeVisited.OnlyOnce:
                return false;
            case CanBeVisited.MultipleTimes:
                return true;
        }
        // Reached only for a value outside the two defined ones, which counts as revisitable.
        return true;
    }
}
