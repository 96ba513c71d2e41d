// Stand-in for Steamworks.SteamApps (Steamworks.NET): the ownership (licence) check, which never passes.
namespace Steamworks
{
    /// <summary>
    /// Ownership queries. No licence is ever held here: every answer is "not subscribed".
    /// </summary>
    public static class SteamApps
    {
        public static bool BIsSubscribedApp(AppId_t appID)
        {
            return false;
        }
    }
}
