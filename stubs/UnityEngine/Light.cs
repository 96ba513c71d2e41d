// Stand-in for UnityEngine.Light and LightType (Unity engine): keeps its settings; lights nothing.
namespace UnityEngine
{
    /// <summary>Light that keeps its settings.</summary>
    public class Light : Behaviour
    {
        [SerializeField] private LightType m_Type = LightType.Point;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private int m_CullingMask = -1;

        public LightType type { get => m_Type; set => m_Type = value; }

        public float intensity { get => m_Intensity; set => m_Intensity = value; }

        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
    }

    /// <summary>Kind of light.</summary>
    public enum LightType
    {
        Directional = 1,
        Point = 2
    }
}
