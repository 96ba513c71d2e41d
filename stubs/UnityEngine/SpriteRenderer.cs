// Stand-in for UnityEngine.SpriteRenderer and SpriteMaskInteraction (Unity engine): keeps sprite, colour and mask mode.
namespace UnityEngine
{
    /// <summary>Renderer of a sprite: keeps what is set on it.</summary>
    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public Color color { get => m_Color; set => m_Color = value; }

        public SpriteMaskInteraction maskInteraction { get => m_MaskInteraction; set => m_MaskInteraction = value; }
    }

    /// <summary>How a sprite renderer meets sprite masks.</summary>
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }
}
