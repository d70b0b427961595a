// Stand-in for Steamworks.NET's SteamUser and SteamFriends: this machine's user from environment variables.
using System;
using System.IO;

namespace Steamworks
{
    /// <summary>
    /// The signed-in user of this process: STEAM_USER_ID (default 76561197960265729) and
    /// STEAM_USER_NAME (default "Player"). Names are published as small files under
    /// STEAM_LOBBY_DIR/users so that other processes on this machine can read them.
    /// A second player on the same machine sets other values.
    /// </summary>
    internal static class SteamLocal
    {
        public static readonly string Dir;
        public static readonly CSteamID Id;
        public static readonly string Name;

        static SteamLocal()
        {
            Dir = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR");
            if (string.IsNullOrEmpty(Dir)) Dir = Path.Combine(Path.GetTempPath(), "steam-lobbies");
            ulong id;
            if (!ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out id) || id == 0) id = 76561197960265729UL;
            Id = new CSteamID(id);
            Name = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
            if (string.IsNullOrEmpty(Name)) Name = "Player";
            try
            {
                Directory.CreateDirectory(Path.Combine(Dir, "users"));
                File.WriteAllText(UserFile(Id), Name);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        public static string UserFile(CSteamID id) { return Path.Combine(Dir, "users", id.m_SteamID.ToString()); }
    }

    public static class SteamUser
    {
        /// <summary>The local user is always signed in.</summary>
        public static bool BLoggedOn() { return true; }
        public static CSteamID GetSteamID() { return SteamLocal.Id; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamLocal.Name; }

        /// <summary>The name another process on this machine published for that id, or "[unknown]".</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamLocal.Id) return SteamLocal.Name;
            try { return File.ReadAllText(SteamLocal.UserFile(steamIDFriend)); }
            catch (IOException) { return "[unknown]"; }
            catch (UnauthorizedAccessException) { return "[unknown]"; }
        }
    }
}
