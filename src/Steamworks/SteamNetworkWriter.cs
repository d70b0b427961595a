using System;
using System.Text;

namespace Steamworks
{
    /// <summary>
    /// Builds one message in a reusable buffer: StartMessage writes the type byte and drops what was
    /// there before, the Write calls append the payload, and SendWriter sends the bytes written so
    /// far. Numbers are little-endian; a packed number takes 7 bits a byte, low bits first, with the
    /// high bit set on every byte but the last (so 0 to 127 take one byte).
    /// </summary>
    public class SteamNetworkWriter
    {
        byte[] buffer = new byte[1500];
        int position;

        /// <summary>
        /// The bytes of the message, valid up to Position.
        /// </summary>
        public byte[] Buffer { get { return buffer; } }

        public int Position { get { return position; } }

        /// <summary>
        /// Only the low byte of msgType is written: message types are the MsgType bytes.
        /// </summary>
        public void StartMessage(short msgType)
        {
            position = 0;
            Write((byte)msgType);
        }

        public void StartMessage(uint msgType)
        {
            StartMessage((short)msgType);
        }

        public byte[] ToArray()
        {
            byte[] bytes = new byte[position];
            System.Buffer.BlockCopy(buffer, 0, bytes, 0, position);
            return bytes;
        }

        void Reserve(int count)
        {
            if (position + count > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
            }
        }

        public void Write(byte value)
        {
            Reserve(1);
            buffer[position++] = value;
        }

        public void Write(uint value)
        {
            Reserve(4);
            buffer[position++] = (byte)value;
            buffer[position++] = (byte)(value >> 8);
            buffer[position++] = (byte)(value >> 16);
            buffer[position++] = (byte)(value >> 24);
        }

        public void Write(ulong value)
        {
            Write((uint)value);
            Write((uint)(value >> 32));
        }

        public void Write(float value)
        {
            Write(BitConverter.SingleToUInt32Bits(value));
        }

        /// <summary>
        /// One byte: the id must fit in 8 bits.
        /// </summary>
        public void Write(SteamNetId value)
        {
            Write((byte)value.Value);
        }

        /// <summary>
        /// The UTF-8 byte count, packed, then the bytes. A null string is written as an empty one.
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            WritePackedUInt32((uint)bytes.Length);
            Reserve(bytes.Length);
            System.Buffer.BlockCopy(bytes, 0, buffer, position, bytes.Length);
            position += bytes.Length;
        }

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                Write((byte)(value | 0x80));
                value >>= 7;
            }
            Write((byte)value);
        }
    }
}
