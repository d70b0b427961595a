/*
 * Setter for an enterable interior, holding its locker ID, background sprite, place type, string
 * ID, NPC archetype list and lock-pick and steal flags. Its index is parsed from the GameObject
 * name, and it never searches for a new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


public class InsideDataSetter : BaseDataSetter
{
    #region variables
    public uint lockerID;
    public Sprite backgroundSpaceSpr;
    public PlaceOfInterest.PlaceType myPlaceType;
    public string placeStringID;
    public List<InsideNPCDataSetter> insiderSetters;
    /// <summary>
    /// Static, so one list is shared by every InsideDataSetter.
    /// </summary>
    public static List<int> settedInsides;
    public bool isLockPick;
    public bool isStealable; 

    [Serializable]
    public class InsideNPCDataSetter
    {
        public string archetype;
    }
    #endregion variables

    public override int GetSetterIndex()
    {
        int firI = name.LastIndexOf('(');
        int laI = name.LastIndexOf(')');
        // Unlike the int.Parse used by the other setters, bad names fall back to 0: "Inside (7)"
        // gives 7, while "Inside (x)" or "Inside)(" give 0.
        if (firI < 0 || laI <= firI)
            return 0;
        string retS = name.Substring(firI + 1, laI - firI - 1);
        int idx;
        return int.TryParse(retS, out idx) ? idx : 0;
    }
    public override int FindNewSetterIndex()
    {
        Debug.LogError("v inside neni co hledat v metode FindNewSetterIndex");
        return 0;
    }
}
