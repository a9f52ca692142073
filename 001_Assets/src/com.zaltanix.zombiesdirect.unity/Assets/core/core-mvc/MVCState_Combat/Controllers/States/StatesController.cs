/*
 * Keeps a registry of State objects keyed by string id and runs a single active state over them.
 * Registering a state sets its ParentSystem back-reference. TransitionTo records the outgoing
 * state as previous, calls Exit on it and then Enter on the new one. Ids must be registered before
 * TransitionTo or Find<T> uses them, because both index the dictionary directly.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Zombies.Actions.Movement;
using Zaltanix.Zombies.Utils.Behaviours.States;

namespace Zaltanix.Zombies.Controllers.States {

    public class StatesController : IDisposable
    {
        public const string STATE_MANAGEMENT = "Management";
        public const string STATE_BUILDING = "Building";
        public const string STATE_BATTLE = "Battle";
        public const string STATE_EDIT = "Edit";

        public const string STATE_ROOM_INFO = "RoomInfo";
        public const string STATE_EDIT_ROOM_IMPROVEMENTS = "EditRoomImprovements";
        public const string STATE_BUILD_ROOM_IMPROVEMENTS = "BuildRoomImprovements";
        public const string STATE_DEPLOY = "Deploy";
        public const string STATE_HORDE_EVENT = "HordeEvent";

        private readonly Dictionary<string, State> _states;

        public State CurrentState{ get; private set; }
        public State PreviousState{ get; private set; }
        public string CurrentStateId{ get; private set; }
        public string PreviousStateId{ get; private set; }

        public StatesController()
        {
            _states = new Dictionary<string, State>();
        }

        public void RegisterState(string id, State state)
        {
            state.ParentSystem = this;
            // Dictionary.Add throws on a duplicate id, but ParentSystem has already been set on
            // the state by then.
            _states.Add(id, state);
        }

        public State UnregisterState(string id)
        {
            // Throws KeyNotFoundException for an unknown id; otherwise the state is disposed,
            // detached and returned to the caller.
            State state = _states[id];
            state.Dispose();
            state.ParentSystem = null;
            _states.Remove(id);
            return state;
        }

        public State TransitionTo(string id)
        {
            State newState = _states[id];

            // Re-entering the active state returns null without running Exit or Enter again, and
            // PreviousState stays unchanged.
            if (newState == CurrentState) return null;

            PreviousState = CurrentState;
            PreviousStateId = CurrentStateId;

            CurrentState = _states[id];
            CurrentStateId = id;

            // Both properties are updated before the callbacks run, so CurrentState already points
            // at the new state inside Exit and Enter.
            if (PreviousState != null) PreviousState.Exit();
            CurrentState.Enter();

            return CurrentState;
        }

        public State Find(string id)
        {
            State state;
            return _states.TryGetValue(id, out state) ? state : null;
        }

        public T Find<T>(string id) where T : State
        {
            // Unlike Find, this throws for an unknown id; it returns null when the state is not a
            // T.
            return _states[id] as T;
        }

        public void ClearState()
        {
            if (CurrentState != null) CurrentState.Exit();

            PreviousState = null;
            CurrentState = null;
        }

        public void Dispose()
        {
            if (CurrentState != null) CurrentState.Dispose();
            if (PreviousState != null) PreviousState.Dispose();

            PreviousState = null;
            CurrentState = null;

            // The keys are copied first because UnregisterState removes entries, and removing
            // while enumerating the live key collection would throw.
            List<String> keys = new List<string>(_states.Keys);
            foreach (string key in keys)
            {
                UnregisterState(key);
            }

            _states.Clear();
        }
    }
}
