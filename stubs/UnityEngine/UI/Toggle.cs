// Stand-in for Unity's UI Toggle and ToggleGroup (the Unity engine is not available outside Unity).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;
        [SerializeField] private ToggleGroup _group;
        [SerializeField] private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public bool isOn
        {
            get { return _isOn; }
            set { Set(value); }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                LeaveGroup();
                _group = value;
                JoinGroup();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            JoinGroup();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            LeaveGroup();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        private void JoinGroup()
        {
            if (_group != null && IsActive())
            {
                _group.RegisterToggle(this);
                if (_isOn)
                {
                    _group.NotifyToggleOn(this);
                }
            }
        }

        private void LeaveGroup()
        {
            if (_group != null)
            {
                _group.UnregisterToggle(this);
            }
        }

        private void Set(bool value)
        {
            if (_isOn == value)
            {
                return;
            }
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
            {
                _isOn = true;
                _group.NotifyToggleOn(this);
            }
            _onValueChanged.Invoke(_isOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        [SerializeField] private bool _allowSwitchOff;

        public bool allowSwitchOff
        {
            get { return _allowSwitchOff; }
            set { _allowSwitchOff = value; }
        }

        public bool AnyTogglesOn()
        {
            return _toggles.Any(t => t.isOn);
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToList())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }
    }
}
