namespace Steamworks
{
    // Names the callers give to MsgType bytes. A message goes to the server's or the client's
    // handler of its type, so one byte serves both directions.

    public enum SteamP2PMessageType
    {
        ContainerLockToClient = MsgType.Lock,
        ContainerLockToServer = MsgType.Lock,
        NonLocalPlayerFlashlightToNonServerClients = MsgType.Item
    }

    public enum ServerToClientMessage
    {
        ChatMessage = MsgType.Chat
    }

    public enum ClientToServerMessage
    {
        ChatMessage = MsgType.Chat
    }

    public enum NetworkMessageType
    {
        Areas = MsgType.Area
    }
}
