// Stand-in for TextMesh Pro's TMP_InputField (text kept; its events invoke their listeners; focus, the characters the host types through onValidateInput, Return ending the edit).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IDeselectHandler
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public OnValidateInput onValidateInput { get; set; }

        /// <summary>True from ActivateInputField until the edit ends (Return, another selection, disabled).</summary>
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? "";
                if (newText == m_Text) return;
                m_Text = newText;
                if (m_OnValueChanged != null) m_OnValueChanged.Invoke(m_Text);
            }
        }

        // Focus goes to the field, which the engine reports through onSelect; a field that is not
        // interactable, or not active, takes no focus.
        public void ActivateInputField()
        {
            if (!interactable || !isActiveAndEnabled) return;
            EventSystem.Select(gameObject);
            isFocused = true;
            if (m_OnSelect != null) m_OnSelect.Invoke(m_Text);
        }

        // Losing the selection ends the edit: onEndEdit with the text.
        public void OnDeselect(BaseEventData eventData)
        {
            if (!isFocused) return;
            isFocused = false;
            if (m_OnEndEdit != null) m_OnEndEdit.Invoke(m_Text);
        }

        // Return (or Enter on the keypad) in the focused field ends the edit, in the frame the key goes down.
        void LateUpdate()
        {
            if (isFocused && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) EventSystem.Select(null);
        }

        void OnDisable()
        {
            if (isFocused) EventSystem.Select(null);
        }

        // Feed from the host: a character typed into the focused, interactable field goes through
        // onValidateInput (a returned '\0' drops it) and is appended.
        public void TypeCharacter(char addedChar)
        {
            if (!isFocused || !interactable) return;
            if (onValidateInput != null) addedChar = onValidateInput(m_Text, m_Text.Length, addedChar);
            if (addedChar == '\0') return;
            text = m_Text + addedChar;
        }
    }
}
