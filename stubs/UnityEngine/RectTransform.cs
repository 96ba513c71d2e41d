// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with stored UI layout values; the anchored position is the local position.
namespace UnityEngine
{
    /// <summary>UI transform; anchors, pivot and size are stored, rect is derived from size and pivot.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { m_pivot = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { m_anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { m_anchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_localPosition.x - m_sizeDelta.x * m_pivot.x, m_localPosition.y - m_sizeDelta.y * m_pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                m_sizeDelta = m_sizeDelta - d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * (1f - m_pivot.x), d.y * (1f - m_pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(m_localPosition.x + m_sizeDelta.x * (1f - m_pivot.x), m_localPosition.y + m_sizeDelta.y * (1f - m_pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                m_sizeDelta = m_sizeDelta + d;
                anchoredPosition = anchoredPosition + new Vector2(d.x * m_pivot.x, d.y * m_pivot.y);
            }
        }

        /// <summary>
        /// Width and height come from sizeDelta alone, and the anchors and parent play no part. In
        /// Unity they equal sizeDelta only when anchorMin equals anchorMax, and anchors that are
        /// spread apart add the parent's size between them.
        /// </summary>
        public Rect rect => new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);
    }
}
