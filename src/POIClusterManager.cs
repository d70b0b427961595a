/*
 * Tracks which place clusters are near any player. Every cluster starts inactive, and every 0.8 s
 * a self-restarting coroutine moves clusters between the active and inactive lists by comparing
 * the squared distance to the nearest player with each cluster's squared limit. Calls run OnAwake,
 * then OnStart, then OnEnd, which stops the cycle and zeroes every fillRate; the permanent cluster
 * is marked active but kept out of both lists. Other methods pick a place of a given type at
 * random, step to the next, find one not used recently, or pick a node point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Steamworks;

[ExecuteInEditMode]
public class POIClusterManager : MonoBehaviour {
    [Serializable]
    public class Cluster{
        public POICluster POICluster;
        public Vector3[] nodePoints;
    }

    WaitForSeconds slowUpdateTime = new WaitForSeconds(0.8f);

    public static POIClusterManager instance;
    public Cluster[] Clusters;

    LinkedList<POICluster> inactive = new LinkedList<POICluster>();
    LinkedList<POICluster> active = new LinkedList<POICluster>();

    [SerializeField]
    POICluster permanentCluster;

    public LinkedList<POICluster> ActiveClusters
    {
        get{
            return active;
        }
    }

    public POICluster PermanentCluster
    {
        get{
            return permanentCluster;
        }
    }

    public void OnAwake()
    {
        instance = this;
        permanentCluster.IsActive = true;
        for(int i = 0; i<Clusters.Length; i++)
        {
            Clusters[i].POICluster.OnAwake(i);
            inactive.AddLast(Clusters[i].POICluster);
        }
    }

    public void OnStart()
    {
        UpdateLists();
        StartCoroutine(SlowUpdate());
    }

    public void OnEnd()
    {
        StopAllCoroutines();
        foreach(POICluster cluster in active)
        {
            cluster.fillRate = 0;
        }
        foreach(POICluster cluster in inactive)
        {
            cluster.fillRate = 0;
        }
    }

    IEnumerator SlowUpdate()
    {
        yield return slowUpdateTime;    
        UpdateLists();
        StartCoroutine(SlowUpdate());
    }

    private void UpdateLists()
    {
        LinkedListNode<POICluster> current = active.First;
        LinkedListNode<POICluster> helper;
        while(current != null)
        {
            // Next is saved first because removing the node detaches it and clears its links.
            helper = current.Next;
            // dirty stays true only until the next pass after a cluster is activated.
            current.Value.dirty=false;
            
            float distance = NearestDistance(current.Value.transform.localPosition);
            // With a limit of 110 the threshold is 12100: a nearest player 100 away (10000) keeps
            // the cluster active, one 110 away deactivates it.
            if(distance >= current.Value.MaxDistanceMagnitude){
                //move to inactive clusters
                current.Value.IsActive = false;
                inactive.AddLast(current.Value);
                active.Remove(current);
            }

            current = helper;
        }

        current = inactive.First;
        while(current!=null)
        {
            helper = current.Next;
            
            float distance = NearestDistance(current.Value.transform.localPosition);
            if(distance < current.Value.MaxDistanceMagnitude){
                //move to active clusters
                current.Value.IsActive = true;
                current.Value.dirty=true;
                active.AddLast(current.Value);
                inactive.Remove(current);
            }

            current = helper;
        }
    }

    private float NearestDistance(Vector3 position)
    {
        float distance = float.MaxValue;
        // With no local player the result stays float.MaxValue, so every cluster goes inactive.
        if(SteamP2PManager.activeManager.LocalPlayer != null)
        {
            float dist = (SteamP2PManager.activeManager.LocalPlayer.transform.localPosition - position).sqrMagnitude;
            if(dist < distance)
            {
                distance = dist;
            }
            for(int i=0; i<SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                dist = (SteamP2PManager.activeManager.NonLocalPlayers[i].transform.localPosition - position).sqrMagnitude;
                if(dist < distance)
                {
                    distance = dist;
                }
            }
        }

        return distance;
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster)
    {
        if (cluster.PlacesOfInterest.ContainsKey(placeType))
        {
            int size = cluster.PlacesOfInterest[placeType].Count;
            // Random.Range with ints excludes the upper bound, so the pick is always a valid
            // index.
            PlaceOfInterest result = cluster.PlacesOfInterest[placeType][UnityEngine.Random.Range(0, size)];
            return result;
        }
        // Null when the cluster has no places of this type.
        return null;
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, ref int index, out int size)
    {
        size = 0;
        if (cluster.PlacesOfInterest.ContainsKey(placeType))
        {
            size = cluster.PlacesOfInterest[placeType].Count;
            // The chosen index is handed back so later GetNextPlace or TryGetValidPlace calls can
            // continue from it.
            index = UnityEngine.Random.Range(0, size);
            PlaceOfInterest result = cluster.PlacesOfInterest[placeType][index];
            return result;
        }
        return null;
    }

    public PlaceOfInterest GetPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, ref int index)
    {
        if (cluster.PlacesOfInterest.ContainsKey(placeType))
        {
            int size = cluster.PlacesOfInterest[placeType].Count;
            index = UnityEngine.Random.Range(0, size);
            PlaceOfInterest result = cluster.PlacesOfInterest[placeType][index];
            return result;
        }
        return null;
    }

    public PlaceOfInterest TryGetValidPlace(PlaceOfInterest place, POICluster cluster ,int placeIndex, float time)
    {
        // Only the place's type is used; that key must exist and placeIndex must be within the
        // list.
        List<PlaceOfInterest> list = cluster.PlacesOfInterest[place.getPlaceType];
        int currentIndex = placeIndex;
        do{
            place = list[currentIndex];
            // Walks the list circularly from placeIndex, skipping places used less than 2 time
            // units ago: in a list of 3 starting at 1 with only place 0 free, it checks 1, 2, then
            // 0 and returns 0; with none free it returns null after one full round.
            if(place.lastTimeUsed + 2f > time)
            {
                currentIndex++;
                place = null;
                if(currentIndex >= list.Count)
                {
                    currentIndex = 0;
                }
            }else{
                break;
            }
        }while(placeIndex != currentIndex);

        return place;
    }

    public PlaceOfInterest GetNextPlace(PlaceOfInterest.PlaceType placeType, POICluster cluster, int placeIndex)
    {
        int size = cluster.PlacesOfInterest[placeType].Count;
        // Wraps to the start: with 4 places, index 3 gives place 0.
        placeIndex++;
        if(placeIndex>=size)
        {
            placeIndex = 0;
        }
        PlaceOfInterest result = cluster.PlacesOfInterest[placeType][placeIndex];
        return result;
    }

    public Vector3 GetNodeFromCluster(POICluster cluster)
    {
        // nodePoints must not be empty, or indexing throws.
        Vector3[] nodes = Clusters[cluster.GlobalIndex].nodePoints;
        return nodes[UnityEngine.Random.Range(0, nodes.Length)];
    }
}
