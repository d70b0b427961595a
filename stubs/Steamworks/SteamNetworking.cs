// Stand-in for Steamworks.NET's SteamNetworking: P2P packets between processes on this machine, over UDP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Steamworks
{
    /// <summary>
    /// Each process binds one UDP socket on 127.0.0.1 (a free port) when first used and publishes the
    /// port in STEAM_LOBBY_DIR/users/&lt;id&gt;.p2p, where senders look it up. A packet carries the
    /// sender's 64-bit id ahead of the data. Loopback UDP neither drops nor reorders in practice, so
    /// reliable and unreliable sends are the same datagram; sessions need no accepting.
    /// </summary>
    public static class SteamNetworking
    {
        const int HeaderSize = 8;
        const int MaxPacketSize = 65507;

        static readonly object sync = new object();
        static readonly Socket socket;
        static readonly byte[] receiveBuffer = new byte[MaxPacketSize];
        static readonly Dictionary<ulong, KeyValuePair<IPEndPoint, DateTime>> ports = new Dictionary<ulong, KeyValuePair<IPEndPoint, DateTime>>();
        static int pendingSize = -1;

        static SteamNetworking()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.ReceiveBufferSize = 4 << 20;
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Directory.CreateDirectory(Path.Combine(SteamLocal.Dir, "users"));
            File.WriteAllText(SteamLocal.UserFile(SteamLocal.Id) + ".p2p", ((IPEndPoint)socket.LocalEndPoint).Port.ToString());
        }

        /// <summary>The endpoint the user published, read again when older than a second; null when unknown.</summary>
        static IPEndPoint EndPointOf(CSteamID id)
        {
            KeyValuePair<IPEndPoint, DateTime> known;
            if (ports.TryGetValue(id.m_SteamID, out known) && (DateTime.UtcNow - known.Value).TotalSeconds < 1) return known.Key;
            IPEndPoint endPoint = null;
            int port;
            try
            {
                if (int.TryParse(File.ReadAllText(SteamLocal.UserFile(id) + ".p2p").Trim(), out port)) endPoint = new IPEndPoint(IPAddress.Loopback, port);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            ports[id.m_SteamID] = new KeyValuePair<IPEndPoint, DateTime>(endPoint, DateTime.UtcNow);
            return endPoint;
        }

        /// <summary>Sends the first cubData bytes to the user; false when the user has no socket or the packet is too big.</summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            if (cubData + HeaderSize > MaxPacketSize) return false;
            byte[] packet = new byte[cubData + HeaderSize];
            BitConverter.GetBytes(SteamLocal.Id.m_SteamID).CopyTo(packet, 0);
            Buffer.BlockCopy(pubData, 0, packet, HeaderSize, (int)cubData);
            lock (sync)
            {
                IPEndPoint endPoint = EndPointOf(steamIDRemote);
                if (endPoint == null) return false;
                try { socket.SendTo(packet, endPoint); }
                catch (SocketException) { return false; }
            }
            return true;
        }

        /// <summary>True when a packet is waiting; pcubMsgSize is the size of its data.</summary>
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            pcubMsgSize = 0;
            lock (sync)
            {
                while (pendingSize < 0 && socket.Available > 0)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int size;
                    try { size = socket.ReceiveFrom(receiveBuffer, ref from); }
                    catch (SocketException) { continue; }
                    if (size >= HeaderSize) pendingSize = size;
                }
                if (pendingSize < 0) return false;
                pcubMsgSize = (uint)(pendingSize - HeaderSize);
                return true;
            }
        }

        /// <summary>Takes the waiting packet: copies its data and tells who sent it. False when none waits or cubDest is too small.</summary>
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            psteamIDRemote = CSteamID.Nil;
            uint size;
            if (!IsP2PPacketAvailable(out size, nChannel))
            {
                pcubMsgSize = 0;
                return false;
            }
            pcubMsgSize = size;
            if (size > cubDest) return false;
            lock (sync)
            {
                psteamIDRemote = new CSteamID(BitConverter.ToUInt64(receiveBuffer, 0));
                Buffer.BlockCopy(receiveBuffer, HeaderSize, pubDest, 0, (int)size);
                pendingSize = -1;
            }
            return true;
        }
    }
}
