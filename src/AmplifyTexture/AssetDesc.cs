/*
 * Fixes a packed, 16-byte layout of four unsigned integers describing one asset.
 */
using System.Runtime.InteropServices;
namespace AmplifyTexture
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AssetDesc
    {
        public uint assetIndex;
        public uint maxTopSize;
        public uint maxMip;
        public uint mipCount;
    }
}
