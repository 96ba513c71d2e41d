// Stand-in for UnityEngine.UI.RawImage (Unity uGUI): keeps the texture it shows.
namespace UnityEngine.UI
{
    /// <summary>Shows a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }

        public override Texture mainTexture => m_Texture;
    }
}
