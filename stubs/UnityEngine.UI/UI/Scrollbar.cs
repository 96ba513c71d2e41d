// Stand-in for UnityEngine.UI.Scrollbar (Unity uGUI): keeps its 0..1 position.
namespace UnityEngine.UI
{
    /// <summary>Scroll position from 0 to 1.</summary>
    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }
}
