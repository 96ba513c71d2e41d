// Stand-in for UnityEngine.UI.Graphic (Unity uGUI): base of the UI visuals; keeps color and material, renders nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of UI visuals.</summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual Material material
        {
            get => m_Material;
            set
            {
                m_Material = value;
                SetMaterialDirty();
            }
        }

        /// <summary>The texture drawn; none by default.</summary>
        public virtual Texture mainTexture => null;

        public bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// <summary>Marks the material for a rebuild (nothing is rebuilt on this host).</summary>
        public virtual void SetMaterialDirty()
        {
        }

        /// <summary>Sizes the rect to the content; a plain graphic has no native size.</summary>
        public virtual void SetNativeSize()
        {
        }

        /// <summary>Called for canvas rebuild stages; nothing is built on this host.</summary>
        public virtual void Rebuild(CanvasUpdate update)
        {
        }

        /// <summary>Fills the vertices of the graphic; the default leaves none.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
