/*
 * Temporary NPC that reports the Hobo type and refreshes its label every frame.
 */
using UnityEngine;

public class TempNPCHobo : BaseTempNPC
{
    public override TypeNPC GetTypeNPC()
    {
        return TypeNPC.Hobo;
    }

    void Update() => base.BaseUpdate();
}
