namespace Steamworks
{
    /// <summary>
    /// A received message as its handler gets it: the type byte, who sent it and a reader positioned
    /// just after the type.
    /// </summary>
    public class SteamNetworkMessage
    {
        public readonly byte msgType;
        public readonly CSteamID sender;
        public readonly SteamNetworkReader reader;

        public SteamNetworkMessage(byte msgType, CSteamID sender, SteamNetworkReader reader)
        {
            this.msgType = msgType;
            this.sender = sender;
            this.reader = reader;
        }
    }
}
