/*
 * Lets a BinaryFormatter write and read a Unity Vector3 by converting it to and from
 * SerializableVector3, so the stream holds that wrapper type rather than Vector3.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class BinaryFormatterExtension
{
    

	public static void SerializeVector(this BinaryFormatter bf, Stream serializationStream, Vector3 value)
	{
        bf.Serialize( serializationStream, (SerializableVector3)value );
    }

	public static Vector3 DeserializeVector(this BinaryFormatter bf, Stream serializationStream)
	{
        var _var = ((Vector3)(SerializableVector3)bf.Deserialize(serializationStream));
        return _var;
    }
}
