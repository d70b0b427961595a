/*
 * Contract for reporting a place's center points and their matching ranges.
 */
using UnityEngine;
public interface IPOIWorldDimension
{
    Vector3[] GetCenters();
    float[] GetRanges();
}
