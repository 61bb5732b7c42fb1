// Stand-in for UnityEngine.UI.InputField (Unity UI): holds the text and focus; value and end-edit listeners are called as the text changes and focus ends. No keyboard or caret.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private readonly UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
        private readonly UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();
        private string m_Text = string.Empty;
        private bool m_Focused;

        /// <summary>The Text that shows the field's string; kept equal to text.</summary>
        public Text textComponent { get; set; }

        /// <summary>Maximum number of characters, 0 for no limit.</summary>
        public int characterLimit { get; set; }

        /// <summary>Called with the new text each time text changes.</summary>
        public UnityEvent<string> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>The old name of onValueChanged (same event).</summary>
        public UnityEvent<string> onValueChange
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>Called with the text when editing ends (the field loses focus).</summary>
        public UnityEvent<string> onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        /// <summary>
        /// Setting a different string (cut to characterLimit) updates textComponent and calls the
        /// onValueChanged listeners.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (characterLimit > 0 && newText.Length > characterLimit)
                {
                    newText = newText.Substring(0, characterLimit);
                }
                if (newText == m_Text)
                {
                    return;
                }
                m_Text = newText;
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Gives the field focus (when active and interactable) and makes it the EventSystem's selection.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            m_Focused = true;
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && eventSystem.currentSelectedGameObject != gameObject)
            {
                eventSystem.SetSelectedGameObject(gameObject);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        /// <summary>Losing the selection ends editing: onEndEdit is called if the field had focus.</summary>
        public override void OnDeselect(BaseEventData eventData)
        {
            EndEdit();
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            EndEdit();
            base.OnDisable();
        }

        private void EndEdit()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
