// Stand-in for Steamworks.NET's API classes: with no Steam client they answer as an absent Steam would.
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string name) { return false; }
        public static bool StoreStats() { return false; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return string.Empty; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(); }
    }

    public static class SteamUtils
    {
        public static string GetIPCountry() { return string.Empty; }
    }
}
