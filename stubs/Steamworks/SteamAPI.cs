// Stand-in for Steamworks.SteamAPI (Steamworks.NET): Init always succeeds; no Steam client is reached.
namespace Steamworks
{
    /// <summary>
    /// Start of the Steam API; the other Steam stand-ins answer only after Init.
    /// </summary>
    public static class SteamAPI
    {
        internal static bool IsRunning;

        public static bool Init()
        {
            IsRunning = true;
            return true;
        }
    }
}
