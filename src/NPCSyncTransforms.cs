/*
 * One tick's expected client NPC transforms, stamped with its packet ID and confirmed reliable
 * packets.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCSyncTransforms
{
    public uint packetID;
    public List<Vector3> positions = new List<Vector3>();
    public List<float> rotationsY = new List<float>();
    public uint[] confirmedReliablePackets = new uint[0];
}
