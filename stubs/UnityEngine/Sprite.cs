// Stand-in for UnityEngine.Sprite (Unity engine): a rectangle on a texture (a blank one is 100x100 pixels).
namespace UnityEngine
{
    /// <summary>Sprite asset: a rectangle on a texture.</summary>
    public class Sprite : Object
    {
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 100f, 100f);
        private Texture2D _texture;

        internal Sprite()
        {
        }

        public Rect rect => m_Rect;

        public Rect textureRect => m_Rect;

        /// <summary>The sprite's texture; a blank sprite gets one of its own size.</summary>
        public Texture2D texture => _texture ??= new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name };
    }
}
