// Stand-in for UnityEngine.UI.Selectable (Unity uGUI): selection/pointer state, interactable and navigation.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI controls that can be selected and navigated to.</summary>
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        /// <summary>Visual state of the control (selection shows as Highlighted).</summary>
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }

        private static readonly List<Selectable> s_List = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;
        private bool m_PointerInside;
        private bool m_HasSelection;

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set => m_TargetGraphic = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        /// <summary>Turning it off drops the selection if this object holds it.</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject)
                {
                    es.SetSelectedGameObject(null);
                }
                DoStateTransition(currentSelectionState, false);
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                return m_HasSelection || m_PointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        /// <summary>Interactable and not inside a CanvasGroup that forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            // Unity stops climbing at a CanvasGroup whose ignoreParentGroups is set and reads a
            // cached flag. This stub checks every ancestor's group on each call and ignores
            // ignoreParentGroups.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            s_List.Add(this);
            EventSystem es = EventSystem.current;
            m_HasSelection = es != null && es.currentSelectedGameObject == gameObject;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_List.Remove(this);
            // Unity clears state here through InstantClearState, which also resets the
            // pointer-down flag and shows Normal at once. This stub only clears the two flags and
            // calls no transition.
            m_PointerInside = m_HasSelection = false;
        }

        /// <summary>Shows a state; the stand-in draws nothing.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        /// <summary>Held down by a pointer; no pointer presses reach the UI on this host.</summary>
        protected bool IsPressed() => false;

        /// <summary>Makes this object the current EventSystem's selection.</summary>
        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
            {
                return;
            }
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            m_HasSelection = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            m_HasSelection = false;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            m_PointerInside = true;
            DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            m_PointerInside = false;
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>
        /// Unity rotates the search direction by the object's rotation before searching. These pass
        /// the world axis unchanged.
        /// </summary>
        public virtual Selectable FindSelectableOnLeft() => FindOn(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, Vector3.left);

        public virtual Selectable FindSelectableOnRight() => FindOn(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, Vector3.right);

        public virtual Selectable FindSelectableOnUp() => FindOn(Navigation.Mode.Vertical, m_Navigation.selectOnUp, Vector3.up);

        public virtual Selectable FindSelectableOnDown() => FindOn(Navigation.Mode.Vertical, m_Navigation.selectOnDown, Vector3.down);

        private Selectable FindOn(Navigation.Mode axis, Selectable explicitTarget, Vector3 dir)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
            {
                return explicitTarget;
            }
            return (m_Navigation.mode & axis) != 0 ? FindSelectable(dir) : null;
        }

        /// <summary>The enabled, interactable Selectable that lies most nearly in dir from this one (by position).</summary>
        private Selectable FindSelectable(Vector3 dir)
        {
            Vector3 pos = transform.position;
            Selectable best = null;
            float bestScore = 0f;
            foreach (Selectable sel in s_List)
            {
                if (sel == this || !sel.IsInteractable() || sel.m_Navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                // Unity measures between points on the two rects' edges. This stub measures
                // between transform positions, so large or offset rects can rank differently than
                // in Unity.
                Vector3 offset = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, offset);
                if (dot <= 0f)
                {
                    continue;
                }
                float score = dot / offset.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }
    }
}
