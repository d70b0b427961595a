/*
 * Holds an NPC's route state: its archetype, a behaviour mode, a main cycle of a start place and
 * an exit place, and a queue of intermediate places in subCycle. Initialize builds the cycle
 * through setCycles, moves the NPC to the start place and checks that the navmesh fully reaches
 * the first target before adding an LOAController. If either step fails, it destroys the NPC and
 * lowers AIManagerLegacy.actualDensity. While the NPC walks, reachedTarget pops the next
 * intermediate place and recalculates the path; once the queue is empty, the NPC is destroyed the
 * same way.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class NPCAttributes_v2 : MonoBehaviour {

    public enum Archetype { worker, student, businessman, policeman, senior, guardian, homeless };
    public Archetype archetype;

    public enum Modes { Basic, Inside, Evansive, Wait, WaitOnTrain, WaitInTrain, GetInTrain, GetOutOfTrain, WaitBefore, Chase, InvestigateSound }
    public Modes mode;
    public bool startedTransition = false;

    public NavMeshPath path;
    public List<PlaceOfInterest> subCycle;

    public PlaceOfInterest.PlaceType lastVisitedTarget { get; private set; }
    public int modelID;
    public int patiencePoints = 30;

    public PlaceOfInterest[] mainCycle = new PlaceOfInterest[2];

    public void Initialize(NPCAttributes aiCycleMananager, POIManager poiManager){
        if (!setCycles(aiCycleMananager, poiManager)){
            Destroy(gameObject);
            AIManagerLegacy.actualDensity--;
        }
        else{
            transform.position = mainCycle[0].GetPosition();
            path = new NavMeshPath();
            calculatePath();
            // Only a complete path is kept. A partial or invalid one removes the NPC and gives its
            // slot back to the shared count.
            if(path.status == NavMeshPathStatus.PathPartial || path.status == NavMeshPathStatus.PathInvalid){
                Destroy(gameObject);
                AIManagerLegacy.actualDensity--;
            }
            else {
                // corners[0] is the start point, so corners[1] is the first turn or the target,
                // and the NPC starts out facing along its route. This needs at least two corners.
                Vector3 rotation = path.corners[1] - transform.position;
                transform.rotation = Quaternion.LookRotation(rotation);
                gameObject.AddComponent<LOAController>();
            }
        }
    }

    /// <summary>
    /// The path goes to the head of subCycle while one exists and falls back to the exit place only
    /// once the queue is empty. reachedTarget relies on this after each pop.
    /// </summary>
    public void calculatePath(){
        if (subCycle.Count > 0)
        {
            NavMesh.CalculatePath(this.transform.position, subCycle[0].GetPosition(), NavMesh.AllAreas, path);
        }
        else
        {
            NavMesh.CalculatePath(this.transform.position, this.mainCycle[1].GetPosition(), NavMesh.AllAreas, path);
        }
    }

    public bool setCycles(NPCAttributes aiCycleMananager, POIManager poiManager){
        List <PlaceOfInterest.PlaceType> cycle;
        List <PlaceOfInterest.PlaceType> tempCycle = new List<PlaceOfInterest.PlaceType>();
        subCycle = new List<PlaceOfInterest>();

        POICluster startCluster = null;
        if (startCluster == null){
            tempCycle.Clear();
            return false;
        }
        POICluster exitCluster = null;
        if (exitCluster == null){
            exitCluster = startCluster;
        }

        //Setting place of interest to start and exit
        while (tempCycle.Count > 0){
            // A place type is dropped when no start place is available for it or GetPlace finds
            // none in startCluster. The chosen type stays in tempCycle only if CanBePOIReused
            // allows it, so the exit loop may draw the same type again.
            int random = Random.Range(0, tempCycle.Count - 1);
            if (!poiManager.startPlaceAvailable(tempCycle[random])){
                tempCycle.RemoveAt(random);
            }
            else{
                PlaceOfInterest startPlace = poiManager.GetPlace(tempCycle[random], startCluster);
                if (startPlace == null){
                    tempCycle.RemoveAt(random);
                }
                else{
                    this.mainCycle[0] = startPlace;
                    if (!poiManager.CanBePOIReused(tempCycle[random]))
                    {
                        tempCycle.RemoveAt(random);
                    }
                    break;
                }
            }
        }

        // The exit must be a different place object from the start; a type that yields the start
        // place again is dropped and another type is drawn.
        while (tempCycle.Count > 0){
            int random = Random.Range(0, tempCycle.Count - 1);
            if (!poiManager.exitPlaceAvailable(tempCycle[random])){
                tempCycle.RemoveAt(random);
            }
            else{
                PlaceOfInterest exitPlace = poiManager.GetPlace(tempCycle[random], exitCluster);
                if (exitPlace == null || exitPlace == this.mainCycle[0])
                {
                    tempCycle.RemoveAt(random);
                }
                else
                {
                    this.mainCycle[1] = exitPlace;
                    break;
                }
            }
        }
        // An exhausted list means either loop ran out of types without finding a place, and the
        // caller then discards the NPC.
        if (tempCycle.Count == 0){
            tempCycle.Clear();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Clearing startedTransition makes the new mode run its one-time setup on its next call, as
    /// NPCBehaviour.Inside does.
    /// </summary>
    public void setMode (Modes newMode){
        mode = newMode;
        startedTransition = false;
    }

    /// <summary>
    /// If intermediate places remain, records the reached place's type, switches to Inside,
    /// repoints the path at the next target (the exit once the queue empties) and returns true. If
    /// the queue is already empty, the NPC is at its exit: it is destroyed, the count is lowered
    /// and the method returns false.
    /// </summary>
    public bool reachedTarget()
    {
        if (subCycle.Count != 0)
        {
            lastVisitedTarget = subCycle[0].getPlaceType;

            // Remove traversed place
            setMode(Modes.Inside);
            subCycle.RemoveAt(0);
            calculatePath();
            return true;
        }
        else
        {
            Destroy(gameObject);
            AIManagerLegacy.actualDensity--;
        }

        return false;
    }
}
