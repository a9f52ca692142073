// Stand-in for PlayMaker's state machine (the PlayMaker asset is not available outside Unity): states run their actions in order and follow transitions on events and FINISHED.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmEvent
    {
        public static readonly FsmEvent Finished = new FsmEvent("FINISHED");

        private static readonly Dictionary<string, FsmEvent> _events = new Dictionary<string, FsmEvent> {{Finished.Name, Finished}};

        public FsmEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static FsmEvent GetFsmEvent(string name)
        {
            FsmEvent fsmEvent;
            if (!_events.TryGetValue(name, out fsmEvent))
            {
                fsmEvent = new FsmEvent(name);
                _events[name] = fsmEvent;
            }
            return fsmEvent;
        }
    }

    [Serializable]
    public class FsmTransition
    {
        public FsmEvent FsmEvent { get; set; }

        public string ToState { get; set; }

        public string EventName
        {
            get { return FsmEvent == null ? string.Empty : FsmEvent.Name; }
        }
    }

    [Serializable]
    public class FsmState
    {
        private FsmStateAction[] _actions = new FsmStateAction[0];

        public string Name { get; set; }

        public Fsm Fsm { get; internal set; }

        public FsmTransition[] Transitions { get; set; } = new FsmTransition[0];

        public FsmStateAction[] Actions
        {
            get { return _actions; }
            set
            {
                _actions = value ?? new FsmStateAction[0];
                Bind();
            }
        }

        internal void Bind()
        {
            foreach (FsmStateAction action in _actions)
            {
                action.State = this;
                ObjectCloner.InitializeSerializedFields(action, 0);
            }
        }

        internal FsmTransition FindTransition(string eventName)
        {
            foreach (FsmTransition transition in Transitions)
            {
                if (transition != null && transition.EventName == eventName)
                {
                    return transition;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class Fsm
    {
        private FsmState[] _states = new FsmState[0];
        private FsmState _pending;
        private bool _switching;

        public string StartState { get; set; }

        public MonoBehaviour Owner { get; internal set; }

        public GameObject GameObject
        {
            get { return Owner == null ? null : Owner.gameObject; }
        }

        public FsmState[] States
        {
            get { return _states; }
            set
            {
                _states = value ?? new FsmState[0];
                foreach (FsmState state in _states)
                {
                    state.Fsm = this;
                }
            }
        }

        public FsmState ActiveState { get; private set; }

        public string ActiveStateName
        {
            get { return ActiveState == null ? string.Empty : ActiveState.Name; }
        }

        public bool Started { get; private set; }

        public FsmState GetState(string stateName)
        {
            foreach (FsmState state in _states)
            {
                if (state.Name == stateName)
                {
                    return state;
                }
            }
            return null;
        }

        public void Start()
        {
            if (Started)
            {
                return;
            }
            Started = true;
            foreach (FsmState state in _states)
            {
                state.Fsm = this;
                state.Bind();
            }
            FsmState first = GetState(StartState) ?? (_states.Length > 0 ? _states[0] : null);
            if (first != null)
            {
                SwitchState(first);
            }
        }

        public void Stop()
        {
            _pending = null;
            if (ActiveState != null)
            {
                ExitState(ActiveState);
            }
            ActiveState = null;
            Started = false;
        }

        public void Event(string eventName)
        {
            Event(FsmEvent.GetFsmEvent(eventName));
        }

        public void Event(FsmEvent fsmEvent)
        {
            FsmState source = _pending ?? ActiveState;
            if (!Started || source == null || fsmEvent == null)
            {
                return;
            }
            FsmTransition transition = source.FindTransition(fsmEvent.Name);
            FsmState target = transition == null ? null : GetState(transition.ToState);
            if (target != null)
            {
                SwitchState(target);
            }
        }

        public void SwitchState(FsmState toState)
        {
            if (toState == null)
            {
                return;
            }
            toState.Fsm = this;
            _pending = toState;
            if (_switching)
            {
                return;
            }
            _switching = true;
            try
            {
                while (_pending != null && Started)
                {
                    FsmState next = _pending;
                    _pending = null;
                    if (ActiveState != null)
                    {
                        ExitState(ActiveState);
                    }
                    ActiveState = next;
                    EnterState(next);
                    if (_pending == null && Started && ActiveState == next)
                    {
                        FollowFinished(next);
                    }
                }
            }
            finally
            {
                _switching = false;
            }
        }

        public void Update()
        {
            FsmState state = ActiveState;
            if (!Started || state == null || _switching)
            {
                return;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Entered || action.Finished)
                {
                    continue;
                }
                action.OnUpdate();
                if (ActiveState != state || !Started)
                {
                    return;
                }
            }
            FollowFinished(state);
        }

        private void FollowFinished(FsmState state)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                if (!action.Finished)
                {
                    return;
                }
            }
            FsmTransition transition = state.FindTransition(FsmEvent.Finished.Name);
            FsmState target = transition == null ? null : GetState(transition.ToState);
            if (target != null)
            {
                SwitchState(target);
            }
        }

        private void EnterState(FsmState state)
        {
            state.Bind();
            foreach (FsmStateAction action in state.Actions)
            {
                action.Finished = false;
                action.Entered = false;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                action.Entered = true;
                action.OnEnter();
                if (_pending != null || !Started || ActiveState != state)
                {
                    return;
                }
            }
        }

        private void ExitState(FsmState state)
        {
            foreach (FsmStateAction action in state.Actions)
            {
                if (action.Entered)
                {
                    action.Entered = false;
                    action.OnExit();
                }
            }
        }
    }
}
