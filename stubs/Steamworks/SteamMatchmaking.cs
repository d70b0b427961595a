// Stand-in for Steamworks.NET's SteamMatchmaking: lobbies kept as small files that every process on this machine sees.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Steamworks
{
    /// <summary>
    /// Each lobby is one text file STEAM_LOBBY_DIR/&lt;id&gt;.lobby holding its type, owner, member
    /// limit, members (with their process id) and key/value data. Calls are synchronous: CreateLobby
    /// returns the new lobby id and JoinLobby says whether the user got in. Members whose process has
    /// ended are dropped when a lobby is read; a lobby without members is deleted.
    /// </summary>
    public static class SteamMatchmaking
    {
        sealed class Lobby
        {
            public ELobbyType type;
            public ulong owner;
            public int limit;
            public readonly List<KeyValuePair<ulong, int>> members = new List<KeyValuePair<ulong, int>>();
            public readonly Dictionary<string, string> data = new Dictionary<string, string>();

            public int IndexOf(ulong id) { return members.FindIndex(m => m.Key == id); }
        }

        static readonly List<CSteamID> lobbyList = new List<CSteamID>();

        static string FileOf(CSteamID lobby) { return Path.Combine(SteamLocal.Dir, lobby.m_SteamID + ".lobby"); }

        static bool Alive(int pid)
        {
            try { using (Process p = Process.GetProcessById(pid)) return !p.HasExited; }
            catch (ArgumentException) { return false; }
            catch (InvalidOperationException) { return false; }
        }

        static Lobby Parse(string text)
        {
            var lobby = new Lobby();
            foreach (string line in text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string key = line.Substring(0, eq), value = line.Substring(eq + 1);
                switch (key)
                {
                    case "type": lobby.type = (ELobbyType)int.Parse(value); break;
                    case "owner": lobby.owner = ulong.Parse(value); break;
                    case "limit": lobby.limit = int.Parse(value); break;
                    case "member":
                        string[] parts = value.Split(' ');
                        int pid = int.Parse(parts[1]);
                        if (Alive(pid)) lobby.members.Add(new KeyValuePair<ulong, int>(ulong.Parse(parts[0]), pid));
                        break;
                    default:
                        if (key.StartsWith("data.")) lobby.data[Uri.UnescapeDataString(key.Substring(5))] = Uri.UnescapeDataString(value);
                        break;
                }
            }
            if (lobby.members.Count > 0 && lobby.IndexOf(lobby.owner) < 0) lobby.owner = lobby.members[0].Key;
            return lobby;
        }

        static string Format(Lobby lobby)
        {
            var sb = new StringBuilder();
            sb.Append("type=").Append((int)lobby.type).Append('\n');
            sb.Append("owner=").Append(lobby.owner).Append('\n');
            sb.Append("limit=").Append(lobby.limit).Append('\n');
            foreach (var m in lobby.members) sb.Append("member=").Append(m.Key).Append(' ').Append(m.Value).Append('\n');
            foreach (var d in lobby.data) sb.Append("data.").Append(Uri.EscapeDataString(d.Key)).Append('=').Append(Uri.EscapeDataString(d.Value)).Append('\n');
            return sb.ToString();
        }

        /// <summary>
        /// Opens the lobby file exclusively, runs change on its content and writes it back when change
        /// returns true. Returns false when the lobby does not exist.
        /// </summary>
        static bool Update(CSteamID id, Func<Lobby, bool> change)
        {
            string path = FileOf(id);
            for (int attempt = 0; ; attempt++)
            {
                FileStream stream;
                try { stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None); }
                catch (FileNotFoundException) { return false; }
                catch (DirectoryNotFoundException) { return false; }
                catch (IOException) when (attempt < 200) { Thread.Sleep(10); continue; }
                bool empty = false;
                using (stream)
                {
                    Lobby lobby = Parse(new StreamReader(stream, Encoding.UTF8).ReadToEnd());
                    if (change(lobby))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(Format(lobby));
                        stream.SetLength(0);
                        stream.Position = 0;
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    empty = lobby.members.Count == 0;
                }
                if (empty) { try { File.Delete(path); } catch (IOException) { } }
                return !empty;
            }
        }

        static T Read<T>(CSteamID id, Func<Lobby, T> get, T missing)
        {
            T result = missing;
            return Update(id, l => { result = get(l); return false; }) ? result : missing;
        }

        /// <summary>Creates a lobby owned by the local user, who is its first member; returns its id.</summary>
        public static CSteamID CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            Directory.CreateDirectory(SteamLocal.Dir);
            var lobby = new Lobby { type = eLobbyType, owner = SteamLocal.Id.m_SteamID, limit = cMaxMembers };
            lobby.members.Add(new KeyValuePair<ulong, int>(SteamLocal.Id.m_SteamID, Environment.ProcessId));
            var random = new System.Random();
            while (true)
            {
                var id = new CSteamID(0x0186000000000000UL | (uint)random.Next(1, int.MaxValue));
                try
                {
                    using (var stream = new FileStream(FileOf(id), FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(Format(lobby));
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    return id;
                }
                catch (IOException) when (File.Exists(FileOf(id))) { }
            }
        }

        /// <summary>Adds the local user to the lobby; false when it does not exist or is full.</summary>
        public static bool JoinLobby(CSteamID steamIDLobby)
        {
            bool joined = false;
            Update(steamIDLobby, l =>
            {
                if (l.IndexOf(SteamLocal.Id.m_SteamID) >= 0) { joined = true; return false; }
                if (l.limit > 0 && l.members.Count >= l.limit) return false;
                l.members.Add(new KeyValuePair<ulong, int>(SteamLocal.Id.m_SteamID, Environment.ProcessId));
                joined = true;
                return true;
            });
            return joined;
        }

        /// <summary>Removes the local user; the next member becomes owner, and an empty lobby is deleted.</summary>
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Update(steamIDLobby, l =>
            {
                int i = l.IndexOf(SteamLocal.Id.m_SteamID);
                if (i < 0) return false;
                l.members.RemoveAt(i);
                if (l.owner == SteamLocal.Id.m_SteamID && l.members.Count > 0) l.owner = l.members[0].Key;
                return true;
            });
        }

        /// <summary>
        /// Lists the lobbies that others can find: public and friends-only ones (every user on this
        /// machine counts as a friend) that are not full. Returns their count; see GetLobbyByIndex.
        /// </summary>
        public static int RequestLobbyList()
        {
            lobbyList.Clear();
            if (!Directory.Exists(SteamLocal.Dir)) return 0;
            foreach (string file in Directory.GetFiles(SteamLocal.Dir, "*.lobby"))
            {
                ulong raw;
                if (!ulong.TryParse(Path.GetFileNameWithoutExtension(file), out raw)) continue;
                var id = new CSteamID(raw);
                // Steam leaves friends-only lobbies out of lobby search results and shows them
                // only to friends and invitees, but this stub lists them next to public ones.
                bool listed = Read(id, l => (l.type == ELobbyType.k_ELobbyTypePublic || l.type == ELobbyType.k_ELobbyTypeFriendsOnly)
                    && (l.limit <= 0 || l.members.Count < l.limit), false);
                if (listed) lobbyList.Add(id);
            }
            return lobbyList.Count;
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            return iLobby >= 0 && iLobby < lobbyList.Count ? lobbyList[iLobby] : CSteamID.Nil;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            return Read(steamIDLobby, l => { string v; return l.data.TryGetValue(pchKey, out v) ? v : ""; }, "");
        }

        public static int GetLobbyDataCount(CSteamID steamIDLobby)
        {
            return Read(steamIDLobby, l => l.data.Count, 0);
        }

        /// <summary>The key and value at that index (in the order they were first set), cut to the buffer sizes.</summary>
        public static bool GetLobbyDataByIndex(CSteamID steamIDLobby, int iLobbyData, out string pchKey, int cchKeyBufferSize, out string pchValue, int cchValueBufferSize)
        {
            KeyValuePair<string, string> entry = Read(steamIDLobby, l =>
            {
                int i = 0;
                foreach (var d in l.data) if (i++ == iLobbyData) return d;
                return new KeyValuePair<string, string>();
            }, new KeyValuePair<string, string>());
            pchKey = entry.Key == null ? "" : entry.Key.Length < cchKeyBufferSize ? entry.Key : entry.Key.Substring(0, Math.Max(cchKeyBufferSize - 1, 0));
            pchValue = entry.Value == null ? "" : entry.Value.Length < cchValueBufferSize ? entry.Value : entry.Value.Substring(0, Math.Max(cchValueBufferSize - 1, 0));
            return entry.Key != null;
        }

        /// <summary>
        /// Any caller may set data here, whether or not it owns the lobby, unlike Steam, where only
        /// the lobby owner can set lobby data and other callers get false.
        /// </summary>
        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            return Update(steamIDLobby, l => { l.data[pchKey] = pchValue ?? ""; return true; });
        }

        /// <summary>
        /// Any caller may change the type here, unlike Steam, where only the lobby owner can.
        /// </summary>
        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
        {
            return Update(steamIDLobby, l => { l.type = eLobbyType; return true; });
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            return new CSteamID(Read(steamIDLobby, l => l.owner, 0UL));
        }

        /// <summary>
        /// This counts the members of any lobby file, unlike Steam, where the current user must be
        /// in the lobby to get its member count and member ids.
        /// </summary>
        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            return Read(steamIDLobby, l => l.members.Count, 0);
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            return new CSteamID(Read(steamIDLobby, l => iMember >= 0 && iMember < l.members.Count ? l.members[iMember].Key : 0UL, 0UL));
        }

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby)
        {
            return Read(steamIDLobby, l => l.limit, 0);
        }

        /// <summary>
        /// Any caller may change the limit here, unlike Steam, where only the lobby owner can.
        /// </summary>
        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
        {
            return Update(steamIDLobby, l => { l.limit = cMaxMembers; return true; });
        }
    }
}
