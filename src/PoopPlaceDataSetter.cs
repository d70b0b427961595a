/*
 * Poop-place setter holding opening hours and a poop ID. Its index is the number in the last
 * parentheses of the GameObject name, e.g. "Place (3)" gives 3.
 */
using UnityEngine;

public class PoopPlaceDataSetter : BaseDataSetter
{
    public Vector2 openingHours;
    public uint poopID;
    public override int GetSetterIndex()
    {
        int firI = name.LastIndexOf('(');
        int laI = name.LastIndexOf(')');
        if (firI < 0 || laI <= firI)
            return 0;
        string retS = name.Substring(firI + 1, laI - firI - 1);
        // int.Parse throws FormatException when the bracketed text is not a number.
        return int.Parse(retS);
    }

    public override int FindNewSetterIndex()
    {
        Debug.LogError("neni potrebva v restplacenormal hledat setterindex");
        return 0;
    }
}
