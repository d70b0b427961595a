/*
 * Holds a slot ID, a boolean action flag and a packet ID.
 */
using UnityEngine;

public class RubbinActionDataHolder
{
    public uint slotID;
    public bool typeAction;
    public uint ActualPacketID;
}
