/*
 * Groups the PlaceOfInterest components found under this object by place type and holds
 * per-cluster distance and density limits. OnAwake must run before PlacesOfInterest is used.
 * POIClusterManager sets IsActive and dirty as players approach or leave, and fillRate is measured
 * against the density cap in HasSpace.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Steamworks;

public class POICluster : MonoBehaviour {
    // save buildings in cluster for searching
    Dictionary<PlaceOfInterest.PlaceType, List<PlaceOfInterest>> placesOfInterest;
    [SerializeField]
    float clusterRadius = 90;
    [SerializeField]
    float maxClusterDistance = 110;
    [SerializeField]
    int maxClusterDensity = 20;

    bool isActive;
    float maxDistanceMagnitude;
    int globalIndex;
    public int fillRate;

    public bool dirty;
    

    public Dictionary<PlaceOfInterest.PlaceType, List<PlaceOfInterest>> PlacesOfInterest
    {
        get{
            return placesOfInterest;
        }
    }

	// Use this for initialization
	public void OnAwake (int index) {
        this.globalIndex = index;
        // Stored squared so it can be compared with squared distances without a square root; 110
        // gives 12100.
        maxDistanceMagnitude = maxClusterDistance * maxClusterDistance;
		this.placesOfInterest = new Dictionary<PlaceOfInterest.PlaceType, List<PlaceOfInterest>>();
        PlaceOfInterest[] placesOfInterest = GetComponentsInChildren<PlaceOfInterest>();
        for(int i=0; i<placesOfInterest.Length; i++)
        {
            // Each type's list is created holding its first place, so no list in the dictionary is
            // ever empty.
            if(this.placesOfInterest.ContainsKey(placesOfInterest[i].getPlaceType))
            {
                this.placesOfInterest[placesOfInterest[i].getPlaceType].Add(placesOfInterest[i]);
            }
            else
            {
                List<PlaceOfInterest> places = new List<PlaceOfInterest>();
                places.Add(placesOfInterest[i]);
                this.placesOfInterest.Add(placesOfInterest[i].getPlaceType, places);
            }
        }
	}


    public int GlobalIndex
    {
        get{
            return globalIndex;
        }
    }

    public bool IsActive
    {
        get{
            return isActive;
        }
        set{
            isActive = value;
        }
    }

    public float ClusterRadius
    {
        get{
            return clusterRadius;
        }
    }

    public float MaxDistanceMagnitude
    {
        get{
            return maxDistanceMagnitude;
        }
    }

    public float MaxClusterDistance{
        get{
            return maxClusterDistance;
        }
    }

    public float MaxClusterDensity
    {
        get{
            return maxClusterDensity;
        }
    }

    public bool HasSpace(float density)
    {
        // Truncates toward zero: with a cap of 20 and density 0.5 the limit is 10, so HasSpace
        // fails once fillRate reaches 10; density 0 always fails.
        int maxDensity = (int)(maxClusterDensity * density);
        if(fillRate >= maxDensity)
        {
            return false;
        }
        return true;
    }
}
