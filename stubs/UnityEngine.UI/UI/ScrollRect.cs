// Stand-in for UnityEngine.UI.ScrollRect (Unity uGUI): keeps its content, scrollbar and value-changed event.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Scrolling view over a content rect (no scrolling on this host).</summary>
    public class ScrollRect : UIBehaviour
    {
        /// <summary>Scroll position event.</summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set => m_HorizontalScrollbar = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }
    }
}
