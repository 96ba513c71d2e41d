// Stand-in for UnityEngine.QualitySettings (Unity engine): keeps the vsync setting.
namespace UnityEngine
{
    /// <summary>Quality settings; only vSyncCount is kept.</summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
