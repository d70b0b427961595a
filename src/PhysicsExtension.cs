/*
 * One shared array of 200 RaycastHit entries, allocated once.
 */
using UnityEngine;

public class PhysicsExtension
{
    public static RaycastHit[] RaycastBuffer = new RaycastHit[200];

}
