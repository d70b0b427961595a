/*
 * Scene setter for a world rest place whose opening hours, buff type and rest ID are read by
 * RestplaceNormal.InitFromDataSetter. Its index comes from the number in the last parentheses of
 * the GameObject name.
 */
using UnityEngine;

public class RestDataSetter : BaseDataSetter
{
    public Vector2 openingHours;
    public CharacterBuff.BuffType myBuffType;
    /// <summary>
    /// RestplaceNormal.InitFromDataSetter writes the resolved unique ID back here.
    /// </summary>
    public uint restID;//setted in interacto
    public override int GetSetterIndex()
    {
        int firI = name.LastIndexOf('(');
        int laI = name.LastIndexOf(')');
        if (firI < 0 || laI <= firI)
            return 0;
        string retS = name.Substring(firI + 1, laI - firI - 1);
        return int.Parse(retS);
    }

    public override int FindNewSetterIndex()
    {
        Debug.LogError("neni potrebva v restplacenormal hledat setterindex");
        return 0;
    }
}
