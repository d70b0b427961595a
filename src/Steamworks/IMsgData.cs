/*
 * Message data contract for writing to and reading from bit streams.
 */
namespace Steamworks
{
    public interface IMsgData
    {
        bool Serialize(global::BitWriter bw);
        bool Deserialize(global::BitReader br);
    }
}
