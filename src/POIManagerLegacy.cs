/*
 * Sorts the PlaceOfInterestLegacy components found under this object into fourteen static lists, a
 * start list and an exit list for each archetype, and hands out random places from them. Start
 * tests each place against each of the seven archetypes. Each archetype that admits a place gets
 * it in its start list, its exit list or both, according to the place's entrance type.
 * getStartPlace and getExitPlace then pick uniformly from the list for the requested archetype.
 * The lists are static, so every caller shares them and any instance's Start replaces them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class POIManagerLegacy : MonoBehaviour {



    /// <summary>
    /// Start lists hold places where an NPC of that archetype may appear. A place admitted for
    /// several archetypes sits in several lists and may also appear in the matching exit list.
    /// </summary>
    private static List<PlaceOfInterestLegacy> startWorker;
    private static List<PlaceOfInterestLegacy> startStudent;
    private static List<PlaceOfInterestLegacy> startBusinessman;
    private static List<PlaceOfInterestLegacy> startPoliceman;
    private static List<PlaceOfInterestLegacy> startSenior;
    private static List<PlaceOfInterestLegacy> startGuardian;
    private static List<PlaceOfInterestLegacy> startHomeless;

    /// <summary>
    /// Exit lists hold the places an NPC of that archetype may leave by. Both families of lists
    /// stay null until Start has run.
    /// </summary>
    private static List<PlaceOfInterestLegacy> exitWorker;
    private static List<PlaceOfInterestLegacy> exitStudent;
    private static List<PlaceOfInterestLegacy> exitBusinessman;
    private static List<PlaceOfInterestLegacy> exitPoliceman;
    private static List<PlaceOfInterestLegacy> exitSenior;
    private static List<PlaceOfInterestLegacy> exitGuardian;
    private static List<PlaceOfInterestLegacy> exitHomeless;

	// Use this for initialization
	void Start () {
        // Each Start builds fresh lists, so places recorded by an earlier Start are dropped, not
        // duplicated.
        POIManagerLegacy.startWorker = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startStudent = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startBusinessman = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startPoliceman = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startSenior = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startGuardian = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.startHomeless = new List<PlaceOfInterestLegacy>();

        POIManagerLegacy.exitWorker = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitStudent = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitBusinessman = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitPoliceman = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitSenior = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitGuardian = new List<PlaceOfInterestLegacy>();
        POIManagerLegacy.exitHomeless = new List<PlaceOfInterestLegacy>();

        // Without the includeInactive argument, GetComponentsInChildren skips inactive objects, so
        // only active places in this hierarchy are registered.
        PlaceOfInterestLegacy[] PlacesInTheMap = this.GetComponentsInChildren<PlaceOfInterestLegacy>();

        // Each archetype is tested on its own, so one place can land in any number of the lists.
        // validArchetypePlace reads the mask that PlaceOfInterestLegacy builds in its own Start;
        // while that mask is still 0, the test is false for every archetype and the place is left
        // out of all lists.
        for (int i = 0; i < PlacesInTheMap.Length; i++) {
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.worker)) {
                // StartExit feeds both lists and StartOnly only the start list. Anything else,
                // which with this enum is ExitOnly, goes only to the exit list.
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startWorker.Add(PlacesInTheMap[i]);
                    exitWorker.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startWorker.Add(PlacesInTheMap[i]);
                }
                else {
                    exitWorker.Add(PlacesInTheMap[i]);
                }
            }
            // The other six blocks repeat the worker pattern. Adding an archetype needs its own
            // pair of lists, a block here and a branch in each getter.
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.student)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startStudent.Add(PlacesInTheMap[i]);
                    exitStudent.Add(PlacesInTheMap[i]);
                } else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startStudent.Add(PlacesInTheMap[i]);
                }
                else {
                    exitStudent.Add(PlacesInTheMap[i]);
                }
            }
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.businessman)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startBusinessman.Add(PlacesInTheMap[i]);
                    exitBusinessman.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startBusinessman.Add(PlacesInTheMap[i]);
                }
                else {
                    exitBusinessman.Add(PlacesInTheMap[i]);
                }
            }
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.policeman)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startPoliceman.Add(PlacesInTheMap[i]);
                    exitPoliceman.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startPoliceman.Add(PlacesInTheMap[i]);
                }
                else {
                    exitPoliceman.Add(PlacesInTheMap[i]);
                }
            }
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.senior)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startSenior.Add(PlacesInTheMap[i]);
                    exitSenior.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startSenior.Add(PlacesInTheMap[i]);
                }
                else {
                    exitSenior.Add(PlacesInTheMap[i]);
                }
            }
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.guardian)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startGuardian.Add(PlacesInTheMap[i]);
                    exitGuardian.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startGuardian.Add(PlacesInTheMap[i]);
                }
                else {
                    exitGuardian.Add(PlacesInTheMap[i]);
                }
            }
            if (PlacesInTheMap[i].validArchetypePlace(NPCAttributesLegacy.Archetype.homeless)) {
                if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartExit) {
                    startHomeless.Add(PlacesInTheMap[i]);
                    exitHomeless.Add(PlacesInTheMap[i]);
                }
                else if (PlacesInTheMap[i].entranceType == PlaceOfInterestLegacy.EntranceType.StartOnly) {
                    startHomeless.Add(PlacesInTheMap[i]);
                }
                else {
                    exitHomeless.Add(PlacesInTheMap[i]);
                }
            }
        }
	}


    /// <summary>
    /// Returns a uniformly random start place for the archetype. Integer Random.Range excludes its
    /// upper bound, so with 4 places each index from 0 to 3 is drawn with probability one quarter.
    /// The list must not be empty: Random.Range(0, 0) returns 0, and indexing an empty list throws.
    /// Any archetype not matched by the earlier tests falls through to the homeless list.
    /// </summary>
    public static PlaceOfInterestLegacy getStartPlace(NPCAttributesLegacy.Archetype archetype) {

        if (archetype == NPCAttributesLegacy.Archetype.worker)
            return POIManagerLegacy.startWorker[Random.Range(0, POIManagerLegacy.startWorker.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.student)
            return POIManagerLegacy.startStudent[Random.Range(0, POIManagerLegacy.startStudent.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.businessman)
            return POIManagerLegacy.startBusinessman[Random.Range(0, POIManagerLegacy.startBusinessman.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.policeman)
            return POIManagerLegacy.startPoliceman[Random.Range(0, POIManagerLegacy.startPoliceman.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.senior)
            return POIManagerLegacy.startSenior[Random.Range(0, POIManagerLegacy.startSenior.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.guardian)
            return POIManagerLegacy.startGuardian[Random.Range(0, POIManagerLegacy.startGuardian.Count)];
        else
            return POIManagerLegacy.startHomeless[Random.Range(0, POIManagerLegacy.startHomeless.Count)];
    }

    /// <summary>
    /// Mirrors getStartPlace over the exit lists, with the same non-empty requirement and
    /// fall-through. The two calls are independent, so both can return the same StartExit place for
    /// one NPC.
    /// </summary>
    public static PlaceOfInterestLegacy getExitPlace(NPCAttributesLegacy.Archetype archetype) {

        if (archetype == NPCAttributesLegacy.Archetype.worker)
            return POIManagerLegacy.exitWorker[Random.Range(0, POIManagerLegacy.exitWorker.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.student)
            return POIManagerLegacy.exitStudent[Random.Range(0, POIManagerLegacy.exitStudent.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.businessman)
            return POIManagerLegacy.exitBusinessman[Random.Range(0, POIManagerLegacy.exitBusinessman.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.policeman)
            return POIManagerLegacy.exitPoliceman[Random.Range(0, POIManagerLegacy.exitPoliceman.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.senior)
            return POIManagerLegacy.exitSenior[Random.Range(0, POIManagerLegacy.exitSenior.Count)];
        else if (archetype == NPCAttributesLegacy.Archetype.guardian)
            return POIManagerLegacy.exitGuardian[Random.Range(0, POIManagerLegacy.exitGuardian.Count)];
        else
            return POIManagerLegacy.exitHomeless[Random.Range(0, POIManagerLegacy.exitHomeless.Count)];
    }

}
