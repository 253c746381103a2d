// Stand-in for TMPro.TMP_InputField: keeps its text (within the character limit), shows it through its text component and raises its change and end-edit events.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string TextValue = string.Empty;
        private int CharacterLimitValue;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public TMP_Text textComponent { get; set; }

        /// <summary>The area the text shows in.</summary>
        public RectTransform textViewport { get; set; }

        /// <summary>Shown while the text is empty.</summary>
        public Graphic placeholder { get; set; }

        /// <summary>0 means no limit; a lower limit cuts the current text.</summary>
        public int characterLimit
        {
            get { return CharacterLimitValue; }
            set { CharacterLimitValue = value; text = TextValue; }
        }

        /// <summary>Raises onValueChanged when the text changes.</summary>
        public string text
        {
            get { return TextValue; }
            set
            {
                string limited = value ?? string.Empty;

                if (CharacterLimitValue > 0 && limited.Length > CharacterLimitValue)
                {
                    limited = limited.Substring(0, CharacterLimitValue);
                }

                if (textComponent != null)
                {
                    textComponent.text = limited;
                }

                if (placeholder != null)
                {
                    placeholder.enabled = limited.Length == 0;
                }

                if (limited != TextValue)
                {
                    TextValue = limited;
                    onValueChanged.Invoke(limited);
                }
            }
        }

        /// <summary>Nothing reads the keyboard focus, so none is kept.</summary>
        public void ActivateInputField()
        {
        }

        /// <summary>What the `type` command does: the text changes, then the edit ends.</summary>
        internal void Type(string value)
        {
            text = value;
            onEndEdit.Invoke(TextValue);
        }
    }
}
