/*
 * Scene component that sits in front of a POIClusterManager and a table of per-PlaceType global
 * attributes. OnAwake must run first: it builds the table from the inspector array and then
 * initialises the cluster manager. OnStart and OnEnd pass the remaining lifecycle steps on to the
 * cluster manager. Availability and reuse checks read the table, and every place or cluster query
 * is handed straight to the cluster manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class POIManager : MonoBehaviour
{
    [SerializeField]
    private POIClusterManager clusterManager;

    public POIGlobalAttributes[] GlobalAttributes;
    /// <summary>
    /// Null until OnAwake fills it; it is keyed by each entry's own PlaceType.
    /// </summary>
    Dictionary<PlaceOfInterest.PlaceType, POIGlobalAttributes> globalAttributes;
    public POIClusterManager ClusterManager { get => clusterManager; }

    public void OnAwake()
    {
        globalAttributes = new Dictionary<PlaceOfInterest.PlaceType, POIGlobalAttributes>();

        for (int i = 0; i < GlobalAttributes.Length; i++)
        {
            // Dictionary.Add throws ArgumentException if two inspector entries share a PlaceType.
            globalAttributes.Add(GlobalAttributes[i].PlaceType, GlobalAttributes[i]);
        }
        // Runs after the table is built, so the cluster manager's setup comes second.
        clusterManager.OnAwake();
    }

    public void OnStart()
    {
        clusterManager.OnStart();
    }

    public void OnEnd()
    {
        clusterManager.OnEnd();
    }


    /// <summary>
    /// Throws KeyNotFoundException for a PlaceType that had no entry in GlobalAttributes; the same
    /// holds for the other table lookups below.
    /// </summary>
    public bool startPlaceAvailable(PlaceOfInterest.PlaceType placeType)
    {
        if (globalAttributes[placeType].startAvailable())
            return true;
        else
            return false;
    }

    public bool exitPlaceAvailable(PlaceOfInterest.PlaceType placeType)
    {
        if (globalAttributes[placeType].exitAvailable()) return true;
        return false;
    }

    public bool subTargetAvailable(PlaceOfInterest.PlaceType placeType)
    {
        if (globalAttributes[placeType].subTargetOpened()) return true;
        return false;
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster)
    {
        return clusterManager.GetPlace(placeType, cluster);
    }

    public PlaceOfInterest GetNextPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, int index)
    {
        return clusterManager.GetNextPlace(placeType, cluster, index);
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, ref int index, out int size)
    {
        return clusterManager.GetPlace(placeType, cluster, ref index, out size);
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, ref int index)
    {
        return clusterManager.GetPlace(placeType, cluster, ref index);
    }

    public bool CanBePOIReused(PlaceOfInterest.PlaceType placeType)
    {
        return globalAttributes[placeType].canBeVisitedMultipleTimes();
    }

    public Vector3 GetNodeFromCluster(POICluster cluster)
    {
        return clusterManager.GetNodeFromCluster(cluster);
    }

    /// <summary>
    /// Counts only the clusters in ActiveClusters, not every cluster the manager knows.
    /// </summary>
    public int GetClusterCount()
    {
        return clusterManager.ActiveClusters.Count;
    }

    public PlaceOfInterest TryGetValidPlace(PlaceOfInterest place, POICluster cluster, int placeIndex, float time)
    {
        return clusterManager.TryGetValidPlace(place, cluster, placeIndex, time);
    }
}
