// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): achievements and int/float stats kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Achievements and stats of the current user, kept in memory; every call fails before SteamAPI.Init.
    /// </summary>
    public static class SteamUserStats
    {
        private static readonly HashSet<string> s_achieved = new HashSet<string>();
        private static readonly Dictionary<string, int> s_intStats = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> s_floatStats = new Dictionary<string, float>();

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = s_achieved.Contains(pchName);
            return SteamAPI.IsRunning;
        }

        /// <summary>
        /// Any name is accepted here, unlike Steam, which fails for an achievement not defined for
        /// the app.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (SteamAPI.IsRunning)
            {
                s_achieved.Add(pchName);
            }
            return SteamAPI.IsRunning;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (SteamAPI.IsRunning)
            {
                s_achieved.Remove(pchName);
            }
            return SteamAPI.IsRunning;
        }

        /// <summary>
        /// An unknown name gives 0 and, once Init has run, true in this stub, unlike Steam, which
        /// fails for a stat not defined for the app.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            s_intStats.TryGetValue(pchName, out pData);
            return SteamAPI.IsRunning;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            s_floatStats.TryGetValue(pchName, out pData);
            return SteamAPI.IsRunning;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (SteamAPI.IsRunning)
            {
                s_intStats[pchName] = nData;
            }
            return SteamAPI.IsRunning;
        }

        public static bool SetStat(string pchName, float fData)
        {
            if (SteamAPI.IsRunning)
            {
                s_floatStats[pchName] = fData;
            }
            return SteamAPI.IsRunning;
        }

        /// <summary>
        /// Clears every stat, and the achievements too when asked.
        /// </summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (SteamAPI.IsRunning)
            {
                s_intStats.Clear();
                s_floatStats.Clear();
                if (bAchievementsToo)
                {
                    s_achieved.Clear();
                }
            }
            return SteamAPI.IsRunning;
        }

        /// <summary>
        /// Nothing is uploaded; the values stay in memory.
        /// </summary>
        public static bool StoreStats()
        {
            return SteamAPI.IsRunning;
        }
    }
}
