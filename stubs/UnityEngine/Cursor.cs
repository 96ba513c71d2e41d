// Stand-in for UnityEngine.Cursor (Unity engine): keeps the visibility flag.
namespace UnityEngine
{
    /// <summary>The mouse cursor; only its visibility is kept.</summary>
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
