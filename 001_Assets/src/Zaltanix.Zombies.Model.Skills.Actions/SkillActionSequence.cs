/*
 * Builds a skill as an ordered queue of actions and then runs them in order. Each builder method
 * creates one action with the same Source and this sequence as parent. It injects the action
 * through Zenject so its injected fields are filled, enqueues it, and returns this for chaining.
 * Running the sequence, itself a SkillAction, dequeues each action, calls Perform, and waits frame
 * by frame for IsCompleted before starting the next. For example, Dash(t, view,
 * 8).Attack(t).Wait(1).SetAsExecuted(cb) dashes, attacks, pauses one second, then invokes cb with
 * true.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Utils.Injection;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class SkillActionsSequence : SkillAction
    {
        /// <summary>
        /// First in, first out: run order is the order the builder methods were called.
        /// </summary>
        private readonly Queue<SkillAction> _actionsQueue;
        
        /// <summary>
        /// Root sequence: no parent sequence is set.
        /// </summary>
        public SkillActionsSequence(Character source) : base(source)
        {
            _actionsQueue = new Queue<SkillAction>();
        }

        /// <summary>
        /// Nested form that records a parent sequence.
        /// </summary>
        public SkillActionsSequence(Character source, SkillActionsSequence sequence) : base(source, sequence)
        {
            _actionsQueue = new Queue<SkillAction>();
        }

        /// <summary>
        /// Actions are dequeued as they run, so this turns false after a full run.
        /// </summary>
        public bool IsSequenceValid => _actionsQueue.Count > 0;

        public SkillActionsSequence Attack(ITargeteable target)
        {
            var action = new AttackAction(Source, this, target);
            // Injection has to happen before Perform; charactersController and other injected
            // fields are only filled here.
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence MultiAttack(List<ITargeteable> targets, int amountOfShoots, CharacterView ownerView)
        {
            var action = new MultiAttackAction(Source, this, targets, amountOfShoots, ownerView);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }
        
        public SkillActionsSequence AttackInterval(CharacterView ownerView, float interval, StatusEffectLogic.EState status, float statusDuration)
        {
            var action = new AttackIntervalAction(Source, this, ownerView,  interval, status, statusDuration);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }
        
        public SkillActionsSequence Wait(float duration)
        {
            var action = new WaitAction(Source, this, duration);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }
        
        public SkillActionsSequence ApplyStatus(ITargeteable target, StatusEffectLogic.EState status, float duration)
        {
            var action = new ApplyStatusAction(Source, this,target, status, duration);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence MoveTo(int gridCoordX, int gridCoordY)
        {
            var action = new MoveAction(Source, this, gridCoordX, gridCoordY);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence Dash(ITargeteable target, CharacterView ownerView, float dashSpeed)
        {
            var action = new DashAction(Source, this, target, ownerView, dashSpeed);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;            
        }

        public SkillActionsSequence ToggleMovement(CharacterView ownerView, bool toggle)
        {
            var action = new ToggleMovementAction(Source, this, ownerView, toggle);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence SetAsExecuted(System.Action<bool> onExecutedSuccess)
        {
            var action = new SetAsExecutedAction(Source, this, onExecutedSuccess);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence ScoutRoom(RoomView roomView)
        {
            var action = new ScoutRoomAction(Source, this, roomView);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        public SkillActionsSequence UiMessage(string prefabName, float lifetime, string title, string message)
        {
            var action = new UIMessageAction(Source, this, prefabName, lifetime, title, message);
            InjectionSystem.Zenject.Inject(action);
            _actionsQueue.Enqueue(action);
            return this;
        }

        protected override IEnumerator PerformRoutine()
        {
            // An empty queue logs an error and ends at once, so the sequence counts as completed
            // without doing anything.
            if (_actionsQueue.Count < 1)
            {
                UnityEngine.Debug.LogError("No actions generated for a skill sequence. Check the CreateActions of the skills.");
                yield break;
            }

            // The count check above guarantees at least one action, so do-while cannot dequeue
            // from an empty queue.
            do
            {
                var action = _actionsQueue.Dequeue();
                action.Perform();
                // An action that never completes stalls every later action in the queue.
                while (!action.IsCompleted)
                    yield return null;
            }
            while (_actionsQueue.Count > 0);
        }
    }
}
