/*
 * Setter whose index is the number in the last parentheses of the GameObject name;
 * VendingMachine.InitFromDataSetter reads it as machineID.
 */
using UnityEngine;

public class VendingMachineDataSetter : BaseDataSetter
{
    public override int FindNewSetterIndex()
    {
        Debug.LogError("neni potrebva v VendingMachineDataSetter hledat setterindex");
        return 0;
    }

    public override int GetSetterIndex()
    {
        int firI = name.LastIndexOf('(');
        int laI = name.LastIndexOf(')');
        if (firI < 0 || laI <= firI)
            return 0;
        string retS = name.Substring(firI + 1, laI - firI - 1);
        return int.Parse(retS);
    }
}
