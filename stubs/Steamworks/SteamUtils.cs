// Stand-in for Steamworks.SteamUtils (Steamworks.NET): no app is running under Steam, so the id is 0.
namespace Steamworks
{
    /// <summary>
    /// Steam client utilities.
    /// </summary>
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }
    }
}
