// Stand-in for UnityEngine.UI.InputField (Unity uGUI): keeps its text; activating selects it, losing selection ends the edit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Text entry field; no typing reaches it on this host.</summary>
    public class InputField : Selectable
    {
        /// <summary>End-of-edit event with the text.</summary>
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_Focused;

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        /// <summary>Selects the field and gives it focus.</summary>
        public void ActivateInputField()
        {
            Select();
            m_Focused = true;
        }

        /// <summary>A focused field that loses selection ends its edit.</summary>
        public override void OnDeselect(BaseEventData eventData)
        {
            if (m_Focused)
            {
                m_Focused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
        }
    }
}
