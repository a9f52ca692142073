/*
 * Runs a destructible door on the room grid. Show refills the obstacle's health, binds it, and
 * listens on the health component's own message bus. A damage event spawns a pooled floating
 * number, and a death event calls Kill. Kill tells the door controller, clears status effects and
 * publishes DoorDieEvent on the injected bus. Switching to a building, edit, management or
 * room-info state swings the door open once and disables its collider. Clean undoes the
 * subscription and binding so the pooled view can be shown again.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Gameplay;
using Zaltanix.Zombies.Model.Abilities.Effects;
using Zaltanix.Zombies.Model.Buffs;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Obstacles;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Effects;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Obstacles.Static
{
    public class DoorObstacleView : ObstacleView, IEventSubscriber
    {
        /// <summary>
        /// Enabled on every Show and disabled by Open, so a door blocks physically until it is
        /// opened.
        /// </summary>
        public Collider DoorCollider;
        public Transform fxPivot;

        [Inject] protected DoorObstaclesController _doorObstaclesController;
        [Inject] protected AudioSystem _audioSystem;
        [Inject] private OneShotFXSystem _fxSystem;

        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject] private IMessageBus _messageBus;
        [Inject] private StatesController _statesController;

        /// <summary>
        /// Holds the rotation tween started by Open.
        /// </summary>
        private Tweener _rotateTweener;
        private Vector3 _lastHitPosition;

        /// <summary>
        /// Supplies floating damage numbers; each displayer frees itself back to this pool when it
        /// stops.
        /// </summary>
        [Inject(Id = "number_displayer")]
        private ObjectPool _numberDisplayerPool;
        
        [Inject] private IColorLibrary _colorLibrary;

        /// <summary>
        /// Degrees added to the door's current Y Euler angle when it opens, e.g. a door at 30°
        /// turns to 120° with the default 90.
        /// </summary>
        public float YAxisFinalRotation = 90;

        /// <summary>
        /// Published on the injected message bus by Kill and carries the door that was destroyed.
        /// </summary>
        public class DoorDieEvent : IMessageBusEvent
        {
            public DoorDieEvent(DoorObstacleView door)
            {
                Door = door;
            }

            public DoorObstacleView Door { get; private set; }
        }

        /// <summary>
        /// Filled through AddRoom and emptied by Clean; the list instance is kept for reuse.
        /// </summary>
        public List<RoomModel> NeighborRooms { get; private set; }

        /// <summary>
        /// Set by Open and reset only by Clean, so a door opens at most once per show.
        /// </summary>
        public bool IsOpen { get; private set; }
        
        protected override void Show(Obstacle model)
        {
            base.Show(model);

            DoorCollider.enabled = true;

            // Refilled before Health is initialized and bound to the model.
            model.HealthPoints = model.HealthPointsCapacity;

            Health.Initialize();
            Health.BindTo(model);

            RoomGridX = -1;
            RoomGridY = -1;
            
            TargeteableType = ETargeteableType.Obstacle;

            // Safe to repeat across shows because SubscribeToEvents returns early when already
            // subscribed.
            SubscribeToEvents();

            // Created lazily here and in AddRoom, because either one may run first.
            if (NeighborRooms == null)
            {
                NeighborRooms = new List<RoomModel>();
            }

            // The door is hidden only when the current state is the battle state and Health
            // reports it is not alive; in every other case it is made active.
            if (_statesController.CurrentState is States.BattleScene.BattleState && Health.IsAlive == false)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Lets rooms register as neighbours of this door, even before Show has run; duplicates are
        /// not filtered.
        /// </summary>
        public void AddRoom(RoomModel room)
        {
            if (NeighborRooms == null)
            {
                NeighborRooms = new List<RoomModel>();
            }
            
            NeighborRooms.Add(room);
        }

        /// <summary>
        /// Unsubscribes while Health is still bound, then unbinds it and empties the room list
        /// before the base cleanup runs.
        /// </summary>
        public override void Clean()
        {
            IsOpen = false;
            UnSubscribeToEvents();
            Health.Unbind();
            NeighborRooms.Clear();
            base.Clean();
        }

        /// <summary>
        /// In the battle state the door stays as it is; the four editing and management states open
        /// it; any other state string only reaches the base handler, which runs in all cases.
        /// </summary>
        public override void OnAction(string state)
        {
            switch (state)
            {
                case "Battle":
                    break;
                case "Building":
                case "Edit":
                case "Management":
                case "RoomInfo":
                    Open();
                    break;
            }

            base.OnAction(state);
        }
        
        /// <summary>
        /// Floors the damage for display, e.g. 12.7 shows as 12, and shows it two units above the
        /// door's pivot.
        /// </summary>
        private void OnDamagaReceivedEvent(IMessageBusEvent eventData)
        {
            Health.DamagedEvent eventInfo = eventData as Health.DamagedEvent;

            DamageNumberDisplayer number = _numberDisplayerPool.Provide().GetComponent<DamageNumberDisplayer>();
            number.Prefix = string.Empty;
            number.Number = Mathf.FloorToInt(eventInfo.Damage);
            number.Color = _colorLibrary.GetAssociatedColor("enemy_damage");
            number.OnStopAction = () => { _numberDisplayerPool.Free(number.gameObject); };
            number.Play(this.transform.position + Vector3.up * 2f);
        }

        public void OnReceiveDamage(Transform source)
        {
        }

        /// <summary>
        /// Ignores any event that is not a Health.DeathEvent.
        /// </summary>
        private void OnDeathEvent(IMessageBusEvent eventData)
        {
            Health.DeathEvent eventInfo = eventData as Health.DeathEvent;

            if (eventInfo == null)
            {
                return;
            }

            Kill();
        }

        /// <summary>
        /// The controller is told first, then status effects are cancelled, then listeners receive
        /// DoorDieEvent.
        /// </summary>
        public void Kill()
        {
            _doorObstaclesController.DoorDestroyed(this);

            StatusEffect.CancelAllStatus();
            
            DoorDieEvent eventInfo = new DoorDieEvent(this);
            _messageBus.Notify(eventInfo);
        }

        /// <summary>
        /// Rotates over 0.25 s with RotateMode.Fast; the collider is turned off at once rather than
        /// when the tween ends.
        /// </summary>
        private void Open()
        {
            if (IsOpen)
                return;

            Vector3 rot = transform.rotation.eulerAngles;
            rot.y += YAxisFinalRotation;

            _rotateTweener = transform.DORotate(rot, 0.25f, RotateMode.Fast);
            _rotateTweener.Play();
            DoorCollider.enabled = false;
            IsOpen = true;
        }

        /// <summary>
        /// Guards the two subscription methods so the handlers are added and removed in matching
        /// pairs.
        /// </summary>
        public bool IsSubscribed { get; private set; }

        public void SubscribeToEvents()
        {
            if (IsSubscribed) return;
            
            IsSubscribed = true;

            Health.MessageBus.Subscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
            Health.MessageBus.Subscribe<Health.DeathEvent>(OnDeathEvent);
        }

        public void UnSubscribeToEvents()
        {
            if (IsSubscribed == false) return;

            IsSubscribed = false;

            Health.MessageBus.UnSubscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
            Health.MessageBus.UnSubscribe<Health.DeathEvent>(OnDeathEvent);
        }
    }
}
