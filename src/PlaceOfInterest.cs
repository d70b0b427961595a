/*
 * Base component for a place of a given PlaceType. It keeps a public last-used time and a fixed
 * cooldown constant for other code to read. Its position and rotation default to the object's
 * transform and can be overridden.
 */
using UnityEngine;

public class PlaceOfInterest : MonoBehaviour
{
    [SerializeField]
    PlaceType placeType;

    public float lastTimeUsed;
    public const float cooldown = 2.0f;

    /// Public methods

    public PlaceType getPlaceType { get => placeType; }

    /// <summary>
    /// Unity stores serialized enums as integers, so inserting or reordering members changes the
    /// type saved in existing scenes and prefabs.
    /// </summary>
    public enum PlaceType
    {
        Home,
        Office,
        WorkPlace,
        Shop,
        Restaurant,
        Backery,
        Newsstand,
        PoliceStation,
        Bench,
        BusStop,
        Null,
        Fastfood,
        Toilet,
        Bar,
        Church,
        Pub,
        JobOffice,
        Other,
        NightClube,
        Garage,
        Gym,
        TrainStation
    }

    /// Public methods

    public virtual Vector3 GetPosition()
    {
        // Virtual, so subclasses can give a point other than the object's pivot.
        return transform.position;
    }

    public virtual Quaternion GetRotation()
    {
        return transform.rotation;
    }
}
