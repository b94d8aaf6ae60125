// Stand-in for UnityEngine.UI's InputField (the Unity engine is not available here); see README.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            // Plain store here; Unity's setter also validates the text, applies characterLimit and
            // raises onValueChanged.
            set { m_Text = value ?? string.Empty; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public void SetTextWithoutNotify(string input)
        {
            m_Text = input ?? string.Empty;
        }
    }
}
