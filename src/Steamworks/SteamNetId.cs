using System;

namespace Steamworks
{
    /// <summary>
    /// Session-wide number of a player, given by the server: 0 is the host, joining players take the
    /// lowest free one. On the wire it has 4 bits, so it stays within 0 to 15.
    /// </summary>
    [Serializable]
    public struct SteamNetId : IEquatable<SteamNetId>
    {
        readonly uint value;

        public SteamNetId(uint value)
        {
            this.value = value;
        }

        public uint Value { get { return value; } }

        public static explicit operator SteamNetId(uint value)
        {
            return new SteamNetId(value);
        }

        public static bool operator ==(SteamNetId a, SteamNetId b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(SteamNetId a, SteamNetId b)
        {
            return a.value != b.value;
        }

        public bool Equals(SteamNetId other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is SteamNetId && Equals((SteamNetId)obj);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
