// Stand-in for Unity's UI InputField (the Unity engine is not available outside Unity).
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

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private int _characterLimit;
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();

        public string text
        {
            get { return _text; }
            set { SetText(value); }
        }

        public int characterLimit
        {
            get { return _characterLimit; }
            set
            {
                _characterLimit = Math.Max(0, value);
                SetText(_text);
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        public void Submit()
        {
            if (IsActive() && IsInteractable())
            {
                _onEndEdit.Invoke(_text);
            }
        }

        private void SetText(string value)
        {
            string newText = value ?? string.Empty;
            if (_characterLimit > 0 && newText.Length > _characterLimit)
            {
                newText = newText.Substring(0, _characterLimit);
            }
            if (_text == newText)
            {
                return;
            }
            _text = newText;
            _onValueChanged.Invoke(_text);
        }
    }
}
