/*
 * Coffer setter whose index is the number inside the last parentheses of the GameObject name, e.g.
 * "Coffer (4)" gives 4 and a name without '(' gives 0; it never searches for a new index.
 */
using UnityEngine;

public class CofferDataSetter : BaseDataSetter
{
    public uint lockerID;

    public override int GetSetterIndex()
    {
        int firI = name.LastIndexOf('(');
        int laI = name.LastIndexOf(')');
        if (firI < 0)
            return 0;
        string retS = name.Substring(firI + 1, laI - firI - 1);
        return int.Parse(retS);
    }

    public override int FindNewSetterIndex()
    {
        Debug.LogError("v inside neni co hledat v metode FindNewSetterIndex");
        return 0;
    }
}
