/*
 * Plain serializable struct of three floats that lets positions pass through BinaryFormatter;
 * implicit conversions copy x, y and z to and from Unity's Vector3.
 */
using System;
using UnityEngine;

[Serializable]
public struct SerializableVector3
{
    public float x, y, z;

    public SerializableVector3(float rX, float rY, float rZ)
    {
        x = rX;
        y = rY;
        z = rZ;
    }

    public static implicit operator Vector3(SerializableVector3 value)
    {
        return new Vector3(value.x, value.y, value.z);
    }

    public static implicit operator SerializableVector3(Vector3 value)
    {
        return new SerializableVector3(value.x, value.y, value.z);
    }
}
