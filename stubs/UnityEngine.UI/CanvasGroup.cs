// Stand-in for UnityEngine.CanvasGroup (Unity engine UI module): alpha and interactable/raycast flags of a UI subtree.
namespace UnityEngine
{
    /// <summary>Group settings for a UI subtree; Selectables below a non-interactable group are not interactable.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        /// <summary>Opacity, clamped to 0..1.</summary>
        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }
    }
}
