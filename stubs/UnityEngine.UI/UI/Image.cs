// Stand-in for UnityEngine.UI.Image (Unity uGUI): keeps sprite, override sprite and fill amount.
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        /// <summary>Shown instead of sprite when set; reads back the shown sprite.</summary>
        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set => m_OverrideSprite = value;
        }

        /// <summary>Filled part, clamped to 0..1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        /// <summary>Sizes the rect to the shown sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown == null)
            {
                return;
            }
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
        }
    }
}
