/*
 * Callback type that receives one SteamNetworkMessage when a message is handled.
 */
namespace Steamworks
{
    public delegate void NetworkMessageHandler(SteamNetworkMessage msg);
}
