/*
 * Temporary NPC that reports the Street type and refreshes its label every frame.
 */
using UnityEngine;

public class TempNPCStreet : BaseTempNPC
{
    public override TypeNPC GetTypeNPC()
    {
        return TypeNPC.Street;
    }

    void Update() => base.BaseUpdate();
}
