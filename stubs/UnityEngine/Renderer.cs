// Stand-in for UnityEngine.Renderer (Unity engine): keeps enabled, material, sorting and the property block set on it; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the renderers: keeps what is set on it.</summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        [System.NonSerialized] private bool _instanced;
        [System.NonSerialized] private Dictionary<int, object> _block;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Material;
            set
            {
                m_Material = value;
                _instanced = false;
            }
        }

        /// <summary>This renderer's own copy of its material, made on first access (it then becomes the shared one).</summary>
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
                    _instanced = true;
                }
                return m_Material;
            }
        }

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }

        /// <summary>No geometry is kept, so the bounds are an empty box at the object's position.</summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = properties == null ? null : new Dictionary<int, object>(properties.values);
        }
    }
}
