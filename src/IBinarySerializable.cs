/*
 * Contract for writing and reading an object through a stream and BinaryFormatter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
public interface IBinarySerializable
{
    void Serialize(Stream stream, BinaryFormatter bf);
    void Deserialize(Stream stream, BinaryFormatter bf);
}
