/*
 * Decodes a message from a slice of a byte array, with a cursor that runs from offset up to offset
 * + count. Every multi-byte read is built from ReadByte, so the end check lives in one place and
 * any read that goes past the end throws. Fixed-size numbers are little-endian, and a string is a
 * packed length followed by that many UTF-8 bytes.
 */
using System;
using System.Text;

namespace Steamworks
{
    /// <summary>
    /// Reads a received message in the order and formats SteamNetworkWriter wrote it. Reading past
    /// the end of the message throws.
    /// </summary>
    public class SteamNetworkReader
    {
        readonly byte[] buffer;
        readonly int end;
        int position;

        public SteamNetworkReader(byte[] buffer, int offset, int count)
        {
            this.buffer = buffer;
            position = offset;
            // The end is absolute within the array, so Length gives count before the first read
            // and falls by one with each byte read.
            end = offset + count;
        }

        /// <summary>
        /// Bytes left to read.
        /// </summary>
        public int Length { get { return end - position; } }

        public byte ReadByte()
        {
            if (position >= end)
            {
                throw new IndexOutOfRangeException("SteamNetworkReader: read past the end of the message");
            }
            return buffer[position++];
        }

        public uint ReadUInt32()
        {
            // Little-endian: for the bytes 01 02 00 00 the value is 0x0201, which is 513.
            uint value = ReadByte();
            value |= (uint)ReadByte() << 8;
            value |= (uint)ReadByte() << 16;
            value |= (uint)ReadByte() << 24;
            return value;
        }

        public ulong ReadUInt64()
        {
            ulong low = ReadUInt32();
            // The low 32 bits come first, then the high ones.
            return low | (ulong)ReadUInt32() << 32;
        }

        public float ReadSingle()
        {
            // The 32 bits are taken as the float's own bit pattern, not converted from an integer
            // value.
            return BitConverter.UInt32BitsToSingle(ReadUInt32());
        }

        public SteamNetId ReadNetId()
        {
            return new SteamNetId(ReadByte());
        }

        public string ReadString()
        {
            int count = (int)ReadPackedUInt32();
            // The length is checked before decoding, so a length larger than what remains throws
            // here and GetString never reads beyond the message's end.
            if (count > Length)
            {
                throw new IndexOutOfRangeException("SteamNetworkReader: string longer than the message");
            }
            string value = Encoding.UTF8.GetString(buffer, position, count);
            position += count;
            return value;
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                value |= (uint)(b & 0x7F) << shift;
                // Each byte carries 7 bits, low bits first, and a high bit of 1 means more bytes
                // follow. For the bytes 0xAC 0x02, the value is 0x2C | (2 << 7), which is 300.
                // Reading stops after the fifth byte (shift 28) whatever that byte's high bit is.
                if (b < 0x80 || shift >= 28)
                {
                    return value;
                }
            }
        }
    }
}
