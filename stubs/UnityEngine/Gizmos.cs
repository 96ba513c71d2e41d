// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing calls that draw nothing; the colour is kept.
namespace UnityEngine
{
    /// <summary>Editor gizmo drawing; no-ops here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
