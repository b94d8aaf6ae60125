// Stand-in for UnityEngine.UI's Dropdown (the Unity engine is not available here); see README.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        /// <summary>
        /// Read-only here, unlike Unity's, whose setter clamps to the options and fires
        /// onValueChanged.
        /// </summary>
        public int value
        {
            get { return m_Value; }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public void SetValueWithoutNotify(int input)
        {
            m_Value = input;
        }
    }
}
