/*
 * Packs a uint key and two ushort fields into an 8-byte entry.
 */
using System.Runtime.InteropServices;
namespace AmplifyTexture
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct PrePassHashEntry
    {
        public uint key;
        public ushort count;
        public ushort next;
    }
}
