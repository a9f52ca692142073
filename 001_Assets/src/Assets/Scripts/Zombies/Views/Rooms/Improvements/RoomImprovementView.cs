/*
 * Drives the scene object for one room improvement. Show runs Initialize to gather child
 * components, then refreshes the room link, stats, health, AI, visibility and drag grid from the
 * model, and subscribes once to the Health message bus for damage and death. Defense improvements
 * get an AI controller set up with a cooldown, range, damage and layer mask taken from Stats.
 * SightLogic calls back into SightOnAttack, and the controller drives attacks through
 * PerformAttack and ResumeAfterAttack. Select lifts the model out of its room and enables snapped
 * dragging, each drag step checks the cell, and Deselect writes the new cell back or restores the
 * original one. Clean undoes the subscriptions and bindings so the object can be shown again.
 */
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;

using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Gameplay;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Combat;
using static Zaltanix.Zombies.Model.Combat.Damage;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;

using UnityEngine;
using Zenject;
using IInitializable = Zaltanix.Zombies.Utils.Behaviours.IInitializable;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Controllers.States;
using DG.Tweening;
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Views.Rooms.Improvements
{
    /// <summary>
    /// Base behaviour for every visualization and instance of a RoomImprovement. 
    /// </summary>
    public class RoomImprovementView : View<RoomImprovement>, ITargeteable, IInitializable
    {
        [Header("Parameters")]
        [SerializeField]
        private float _horizontalOffset = 0.25f;

        [SerializeField]
        private float _rotateButtonBottomOffset = 2f;

        [SerializeField]
        private float _rotateButtonTopOffset = -0.5f;

        /// <summary>
        /// When set, defense attacks use a bullet-type string chosen from the template name and
        /// AiController.PerformAttackLegacy, instead of a child Weapon component and
        /// AiController.PerformAttack.
        /// </summary>
        [SerializeField]
        private bool _useLegacyAttackLogic;

        [Header("References")]
        [SerializeField]
        private BoxCollider _coreCollider;

        /// <summary>
        /// Holds the visible model. It is rotated 180 degrees around Y to face left and back to 0
        /// to face right, and Initialize gathers its renderers.
        /// </summary>
        [SerializeField]
        private Transform _improvementContainer;

        [Inject]
        protected RoomImprovementsController roomImprovementController;
        [Inject]
        protected BaseCampController baseCampController;
        [Inject]
        protected CharactersController charactersController;
        [Inject]
        protected RoomController roomsController;
        [Inject]
        protected OneShotFXSystem fxSystem;

        [Inject]
        private AudioSystem _audioSystem;

        /// <summary>
        /// Pool of damage number objects. Each one taken in OnDamagaReceivedEvent returns itself to
        /// the pool when it stops playing.
        /// </summary>
        [Inject(Id = "number_displayer")]
        private ObjectPool _numberDisplayerPool;

        [Inject]
        private IColorLibrary _colorLibrary;

        [Inject(Id = "player")]
        private Faction _playerFaction;

        [Inject]
        private StatesController _statesController;
        
        public StatusEffectLogic StatusEffect { get; private set; }
        public Health Health { get; private set; }
        public Vector3 Position => transform.position;
        /// <summary>
        /// Null until a model is assigned, so callers must allow for a missing faction.
        /// </summary>
        public Faction Faction => Model == null ? null : Model.Faction;

        [SerializeField]
        private ImprovementStats _stats; 
        public ImprovementStats Stats { get { return _stats; } private set { _stats = value; } }

        public bool IsVisible { get; private set; }

        public int RoomGridX { get; private set; }

        public int RoomGridY { get; private set; }

        public ETargeteableType TargeteableType { get; private set; }

        public SightLogic SightLogic { get; private set; }

        protected RoomView roomView;

        private SnappedDragOverGrid _snappedDrag;
        /// <summary>
        /// The cell the improvement held when it was shown. Deselect clears this cell from the room
        /// after a valid drop, and moves the improvement back to it after an invalid drop.
        /// </summary>
        private Vector2 _originalGridPosition;
        private Renderer[] _renderers;
        private Tween _materialTween;

        public bool IsPositionValid { get; private set; }

        private float _currentObstacleDetectionLapse = 0f;
        private Vector3 _lookingAtVector;

        /// <summary>
        /// When true, ResumeAfterAttack looks for the next target right away instead of shutting
        /// sight off. It is protected so subclasses can set it.
        /// </summary>
        protected bool attackAsCycle = false;
        private ISelectable[] _selectables;

        /// <summary>
        /// Child components that show the valid or invalid look while the improvement is dragged.
        /// </summary>
        private IStateValidable[] _stateValidables;

        private IDisposable _damageReceivedSubscription;

        public bool IsSelected { get; private set; }

        private Animator _animator;

        public AIEntityController AiController { get; private set; }

        private float _obstacleDetectionLapse = 0.07f;

        public Weapon Weapon { get; private set; }

        /// <summary>
        /// Action sent when the object is selected.
        /// Sets the object associated with it.
        /// </summary>
        public Action<RoomImprovementView> OnSelect;

        /// <summary>
        /// Action sent when the object is deffselected.
        /// </summary>
        public Action OnDeselect;

        /// <summary>
        /// Set only on the legacy attack path. Otherwise it keeps whatever value it already had
        /// when passed to InitializeAttack.
        /// </summary>
        private string _bulletType;
        /// <summary>
        /// Keeps Show from subscribing to Health events twice when it runs again without a Clean in
        /// between.
        /// </summary>
        private bool _isSubscribed;
        private bool _isInitialized;
        /// <summary>
        /// Set on each drag step and reset by MakeMovable.
        /// </summary>
        private bool _positionChanged;

        /// <summary>
        /// Gathers child components and resolves the room view from the model's room id. Show calls
        /// it first, so Model must already be assigned. A StatusEffectLogic child must exist,
        /// because its Initialize is called without a null check.
        /// </summary>
        public void Initialize()
        {
            _isInitialized = true;

            Health = GetComponentInChildren<Health>(true);
            
            StatusEffect = GetComponentInChildren<StatusEffectLogic>();

            // Sends the start and end of each status to OnStatusGiven and OnStatusRemoved.
            StatusEffect.Initialize(OnStatusGiven, OnStatusRemoved);
            SightLogic = GetComponentInChildren<SightLogic>(true);
            Stats = GetComponent<ImprovementStats>();
            AiController = GetComponentInChildren<AIEntityController>();
            
            roomView = baseCampController.GetRoomInBaseById(Model.RoomId);

            if (Stats == null)
                Stats = GetComponent<ImprovementStats>();

            Health = GetComponentInChildren<Health>(true);
            StatusEffect = GetComponentInChildren<StatusEffectLogic>();

            StatusEffect.Initialize(OnStatusGiven, OnStatusRemoved);
            SightLogic = GetComponentInChildren<SightLogic>(true);
            Stats = GetComponent<ImprovementStats>();
            AiController = GetComponentInChildren<AIEntityController>();

            _animator = GetComponentInChildren<Animator>();
                                               
            _snappedDrag = GetComponent<SnappedDragOverGrid>();
            // Dragging stays off until Select calls MakeMovable.
            _snappedDrag.enabled = false;
            
            _selectables = GetComponentsInChildren<ISelectable>();

            _stateValidables = GetComponentsInChildren<IStateValidable>();

            // Only renderers under the improvement container are collected, inactive ones
            // included.
            _renderers = _improvementContainer.GetComponentsInChildren<Renderer>(true);
        }

        /// <summary>
        /// Does nothing when no ImprovementStats is attached. Otherwise it pushes the model into
        /// the stats and then adds upgrade bonuses, which apply only to the room's main
        /// improvement.
        /// </summary>
        private void RefreshStats(RoomImprovement improvement)
        {
            if (Stats == null)
                return;

            Stats.UpdateView(improvement);

            AddUpgradeImprovementsToStats();
        }

        private void RefreshHealth(RoomImprovement improvement)
        {
            // The model's health is overwritten with the stat total, which includes any upgrade
            // modifiers added by RefreshStats, so RefreshStats must run before this.
            improvement.HealthPoints = Stats.GetStatTotal(ImprovementStats.EStat.Health);
            Health.Initialize();
            Health.BindTo(improvement);
        }

        private void RefreshAssociatedRoom(RoomImprovement improvement)
        {
            roomView = baseCampController.GetRoomInBaseById(improvement.RoomId);

            int cellSize = 1;
            int rows = 1;
            
            // Sets up the drag grid with one row and a cell size of one. RefreshPosition later
            // initializes it again with the grid's full column and row counts.
            _snappedDrag.Initialize(roomView.mouseToGrid, rows, cellSize);
        }
        
        /// <summary>
        /// Only defense improvements get attack behaviour. The materialCrate and fakeCrate
        /// templates skip both branches, and every other non-defense type goes to
        /// RefreshProductionAi.
        /// </summary>
        private void RefreshAi(RoomImprovement improvement)
        {
            bool isDefenseType = Model.Type == RoomImprovement.EType.Defense;
            bool isMaterialType = improvement.Template.id == "materialCrate";
            bool isFakeType =  improvement.Template.id == "fakeCrate";

            // The controller is initialized for every type, crates included, before any attack
            // setup.
            AiController.Initialize(this, SightLogic);

            if (isDefenseType)
                RefreshDefenseAi(improvement);
            else if (!isMaterialType && !isFakeType)
                RefreshProductionAi(improvement);
        }

        private void RefreshDefenseAi(RoomImprovement improvement)
        {
            if (_useLegacyAttackLogic)
            {
                // Maps the template name to a bullet type. Any name not listed falls back to
                // Bullet.
                switch (Model.Template.name)
                {
                    case "cannon":
                        _bulletType = "Cannon";
                        break;

                    case "machinegun":
                        _bulletType = "Bullet";
                        break;

                    case "grenade_launcher":
                        _bulletType = "Grenade";
                        break;

                    default:
                        _bulletType = "Bullet";
                        break;
                }
            }
            else
            {
                // Non-legacy attacks use the first Weapon found among the children.
                Weapon = GetComponentInChildren<Weapon>();
            }

            AiController.EnableBehaviourTree();
            
            // Builds a bit mask from layer names by shifting each layer index into place. For
            // example, a name on layer 8 adds 1 << 8 = 256.
            string[] mask = new string[] { "CharacterBody" };
            int layers = 0;

            foreach (string eachLayer in mask)
                layers |= (1 << LayerMask.NameToLayer(eachLayer));

            float range = Stats.GetStatTotal(ImprovementStats.EStat.Range);
            float targetsOffset = 0f;
            
            // The cooldown is the reciprocal of the attack speed total: 2 gives 0.5 and 0.25 gives
            // 4. A zero total gives positive infinity in float arithmetic.
            float attackCooldown = 1f / Stats.GetStatTotal(ImprovementStats.EStat.AttackSpeed); 

            AiController.InitializeAttack(
                attackCooldown,
                range,
                attackAsCycle,
                layers,
                _bulletType,
                improvement.Faction,
                Stats.GetStatTotal(ImprovementStats.EStat.Damage),
                PerformAttack,
                ResumeAfterAttack
                );

            // The sight radius is the larger of the level's sight range and the attack range. For
            // example, sight 5 with range 7 watches out to 7. SightOnAttack is the callback used
            // for spotting targets.
            SightLogic.Initialize(
                Mathf.Max(improvement.GetRangeOfSight(improvement.Level), range),
                targetsOffset,
                layers,
                SightOnAttack
                );
            
            // The stored orientation is applied only when HasOrientation allows it. A None
            // orientation leaves the container as it is.
            if (HasOrientation == true)
            { 
                switch (improvement.Orientation)
                {
                    case RoomImprovement.EOrientation.Left:
                        LookLeft();
                        break;

                    case RoomImprovement.EOrientation.Right:
                        LookRight();
                        break;
                }
            }
        }

        private void RefreshProductionAi(RoomImprovement improvement)
        {

        }
                
        /// <summary>
        /// The improvement is shown with sight on in every state except Deploy and Battle, and
        /// hidden with sight off in those two. IsVisible is set true first and then overwritten by
        /// whichever branch runs.
        /// </summary>
        private void RefreshVisibility(RoomImprovement improvement)
        {
            IsVisible = true;

            if (_statesController.CurrentStateId != "Deploy" && 
                _statesController.CurrentStateId != "Battle")
                MakeVisible();
            else
                MakeInvisible();
        }

        /// <summary>
        /// Records the starting cell, starts the placement as valid with the core collider off, and
        /// registers the drag callback.
        /// </summary>
        private void RefreshPosition(RoomImprovement improvement)
        {
            _originalGridPosition = new Vector2(improvement.X, improvement.Y);

            IsPositionValid = true;
            _coreCollider.enabled = false;

            float width = roomView.mouseToGrid.CellWidth;
            float height = roomView.mouseToGrid.CellHeight;
            int rows = roomView.mouseToGrid.Rows;
            int columns = roomView.mouseToGrid.Columns;

            _snappedDrag.Initialize(roomView.mouseToGrid, columns, rows);
            // Clean removes this handler, so every Show must be paired with a Clean to avoid
            // duplicate callbacks.
            _snappedDrag.OnPositionChanged += OnPositionChange;
            
            // Grid coordinates of the owning room, copied from its model.
            RoomGridX = roomView.Model.X;
            RoomGridY = roomView.Model.Y;
        }
        /// <summary>
        /// The order matters. Initialize finds the components the refresh steps use. The room view
        /// and stats must come before health and AI, because both read stat totals and the upgrade
        /// pass reads the room model. RefreshPosition reads the room's grid.
        /// </summary>
        protected override void Show(RoomImprovement model)
        {
            Initialize();
            RefreshAssociatedRoom(model);
            RefreshStats(model);
            RefreshHealth(model);
            RefreshAi(model);
            RefreshVisibility(model);
            RefreshPosition(model);

            TargeteableType = ETargeteableType.RoomImprovement;
            
            // Subscribes to damage and death events only on the first Show after construction or
            // after a Clean.
            if(!_isSubscribed)
            {
                Health.MessageBus.Subscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
                Health.MessageBus.Subscribe<Health.DeathEvent>(OnDeathEvent);
                _isSubscribed = true;
            }
        }

        /// <summary>
        /// Only the room's main improvement collects upgrades. For each non-null Upgrade in the
        /// room, its attack speed, damage amount, health capacity and attack range go to
        /// StackFlatModifier on the matching stat. For example, two upgrades with 5 damage each
        /// produce two damage calls of 5.
        /// </summary>
        private void AddUpgradeImprovementsToStats()
        {
            if (Model != roomView.Model.MainImprovement)
                return;

            foreach (RoomImprovement improvement in roomView.Model.Improvements)
            {
                if (improvement == null)
                    continue;

                if (improvement.Type != RoomImprovement.EType.Upgrade)
                    continue;
                
                int statsCounter = Enum.GetNames(typeof(ImprovementStats.EStat)).Length;
                
                Stats.StackFlatModifier(ImprovementStats.EStat.AttackSpeed, improvement.AttackSpeed);
                Stats.StackFlatModifier(ImprovementStats.EStat.Damage, improvement.Damage.Amount);
                Stats.StackFlatModifier(ImprovementStats.EStat.Health, improvement.HealthPointsCapacity);
                Stats.StackFlatModifier(ImprovementStats.EStat.Range, improvement.RangeOfAttack);
            }
        }

        /// <summary>
        /// Reverses Show. It detaches the drag, sight, selection visuals and Health events, unbinds
        /// health, clears stats and marks the view uninitialized before the base cleanup.
        /// _selectables is nulled after the visuals are cleared, so later calls to DeselectVisuals
        /// do nothing until Initialize runs again.
        /// </summary>
        public override void Clean()
        {
            _snappedDrag.OnPositionChanged -= OnPositionChange;

            if(SightLogic != null)
                SightLogic.Clean();

            DeselectVisuals();

            _selectables = null;

            if (_isSubscribed == true)
            { 
                Health.MessageBus.UnSubscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
                Health.MessageBus.UnSubscribe<Health.DeathEvent>(OnDeathEvent);
                _isSubscribed = false;
            }

            Health.Unbind();

            if (Stats != null)
                Stats.Clean();

            _isInitialized = false;

            base.Clean();
        }

        public void EnableCollisions()
        {
            _coreCollider.enabled = true;
        }

        public void DisableCollisions()
        {
            _coreCollider.enabled = false;
        }

        /// <summary>
        /// Virtual so subclasses can add effects. The base version only sets IsVisible and turns
        /// sight scanning on when SightLogic exists.
        /// </summary>
        public virtual void MakeVisible()
        {
            IsVisible = true;

            if(SightLogic != null)
                SightLogic.ToggleLooking(true);
        }

        /// <summary>
        /// The counterpart of MakeVisible: it marks the improvement hidden and stops sight scanning
        /// when SightLogic exists.
        /// </summary>
        public virtual void MakeInvisible()
        {
            IsVisible = false;
            
            if(SightLogic != null)
                SightLogic.ToggleLooking(false);
        }

        /// <summary>
        /// Called by the snapped drag on each cell change. It checks the new cell, marks that a
        /// change happened and plays the UI blip.
        /// </summary>
        private void OnPositionChange(Vector2 gridPosition)
        {
            CheckPosition(gridPosition);
            _positionChanged = true;
            _audioSystem.Play("UI-blip");
        }

        /// <summary>
        /// Turns on dragging over a one-row, unit-cell grid built from the room's mapper, and
        /// clears the change flag.
        /// </summary>
        public void MakeMovable()
        {
            _positionChanged = false;
            _snappedDrag.enabled = true;
            int cellSize = 1;
            int rows = 1;
            _snappedDrag.Initialize(roomView.mouseToGrid, rows, cellSize);            
        }

        public void MakeStatic()
        {
            _snappedDrag.enabled = false;
        }

        public void SetPosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Converts a grid cell to a world position through the drag grid's mapper, then moves the
        /// transform there.
        /// </summary>
        public void SetPivotPosition(Vector2 gridPosition)
        {
            SetPosition(_snappedDrag.MouseToGrid.ConvertToWorldPosition(gridPosition));
        }

        /// <summary>
        /// A cell is valid when it is empty or holds this same improvement, and its row matches the
        /// placement. Ground pieces are valid only at row 0, and ceiling pieces only on the top
        /// row, so in a room of height 3 a ceiling piece needs y == 2. Any other placement value is
        /// never valid.
        /// </summary>
        public bool IsValidPosition(RoomModel room, int x, int y)
        {
            RoomImprovement improvement = room.GetImprovement(x, y);

            if (improvement != null && improvement.Id != Model.Id)
                return false;

            switch (Model.Position)
            {
                case RoomImprovement.EPosition.Ground:
                    return y == 0;

                case RoomImprovement.EPosition.Ceiling:
                    return y == room.Height - 1;
            }

            return false;
        }

        private void CheckPosition(Vector2 gridPosition)
        {
            // Casting truncates, so a drag position of (2.7, 0.4) checks cell (2, 0).
            int gx = (int)gridPosition.x;
            int gy = (int)gridPosition.y;

            bool isValid = IsValidPosition(roomView.Model, gx, gy);

            IsPositionValid = isValid;
                        
            UpdatePositionValidationVisualFeedback(IsPositionValid);
        }

        /// <summary>
        /// Sends the validity to every state-validable child, so the drag look matches
        /// IsPositionValid.
        /// </summary>
        public void UpdatePositionValidationVisualFeedback(bool isValid)
        {
            foreach (var stateValidable in _stateValidables)
            { 
                if (isValid)
                    stateValidable.AsValid();
                else
                    stateValidable.AsInvalid();
            }
        }

        /// <summary>
        /// Traps never have an orientation. For other types, any orientation except None counts.
        /// </summary>
        public bool HasOrientation
        {
            get
            {
                if (Model.AttackType == EAttackType.TRAP)
                    return false;

                return Model.Orientation == RoomImprovement.EOrientation.None ? false : true;
            }
        }

        public bool IsLookingRight
        {
            get { return Model.Orientation == RoomImprovement.EOrientation.Right; }
        }

        public bool IsLookingLeft
        {
            get { return Model.Orientation == RoomImprovement.EOrientation.Left; }
        }

        /// <summary>
        /// A None value leaves the facing unchanged.
        /// </summary>
        public void Rotate(RoomImprovement.EOrientation orientation)
        {
            switch (orientation)
            {
                case RoomImprovement.EOrientation.Left:
                    LookLeft();
                    break;

                case RoomImprovement.EOrientation.Right:
                    LookRight();
                    break;
            }
        }
        /// <summary>
        /// Toggles the facing. Anything that is not Right, None included, turns right.
        /// </summary>
        public void Rotate()
        {
            if (IsLookingRight)
                LookLeft();
            else
                LookRight();
        }

        private void LookLeft()
        {
            // Tweens the container to a 180 degree Y rotation over 0.25 seconds with an elastic
            // ease. The model records Left right away, before the tween ends.
            _improvementContainer.DORotate(new Vector3(0f, 180f, 0f), 0.25f, RotateMode.Fast).SetEase(Ease.OutElastic);
            Model.Orientation = RoomImprovement.EOrientation.Left;
        }

        private void LookRight()
        {
            // Mirrors LookLeft, tweening back to zero rotation and recording Right on the model.
            _improvementContainer.DORotate(new Vector3(0f, 0f, 0f), 0.25f, RotateMode.Fast).SetEase(Ease.OutElastic);
            Model.Orientation = RoomImprovement.EOrientation.Right;
        }

        /// <summary>
        /// Removes the model from its room model for the length of the drag, and Deselect places it
        /// back. It also shows the selection visuals, starts the look as valid and notifies
        /// OnSelect with this view.
        /// </summary>
        public void Select()
        {
            MakeMovable();
            IsSelected = true;
                                    
            roomView.Model.RemoveImprovement(Model);

            foreach (var selectable in _selectables)
                selectable.Select();
            
            UpdatePositionValidationVisualFeedback(true);

            if (OnSelect != null)
                OnSelect(this);
        }

        private void DeselectVisuals()
        {
            if (_selectables == null)
                return;

            foreach (var selectable in _selectables)
                selectable.Deselect();
        }

        /// <summary>
        /// Clears the selection visuals first, and returns early when there is no model. After a
        /// valid drop, the rounded grid position becomes the model's cell, the original cell is
        /// cleared, and the model is placed and snapped. After an invalid drop, the model is placed
        /// back and snapped to its original cell.
        /// </summary>
        public void Deselect()
        {
            DeselectVisuals();

            if (Model == null)
                return;
                        
            if (IsPositionValid)
            {
                _snappedDrag.enabled = false;
                // Rounding makes a drop between cells land on the nearest one.
                Vector2 gridPosition = _snappedDrag.MouseToGrid.ConvertToGridPositionRounded(transform.position);
                Model.X = (int)gridPosition.x;
                Model.Y = (int)gridPosition.y;
                
                roomView.Model.RemoveImprovement((int)_originalGridPosition.x, (int)_originalGridPosition.y);
                roomView.Model.PlaceImprovement(Model);

                SetPivotPosition(gridPosition);
            }
            else
            {
                roomView.Model.PlaceImprovement(Model);
                SetPivotPosition(_originalGridPosition);
            }

            MakeStatic();
            IsSelected = false;

            if (OnDeselect != null)
                OnDeselect();
        }

        /// <summary>
        /// Shows the damage as a pooled floating number two units above the improvement. The value
        /// is floored, so 12.8 shows as 12, and the number frees itself back to the pool when it
        /// stops.
        /// </summary>
        private void OnDamagaReceivedEvent(IMessageBusEvent eventData)
        {
            Health.DamagedEvent data = eventData as Health.DamagedEvent;
            var number = _numberDisplayerPool.Provide().GetComponent<DamageNumberDisplayer>();
            number.Prefix = String.Empty;
            number.Number = Mathf.FloorToInt(data.Damage);
            number.Color = _colorLibrary.GetAssociatedColor("enemy_damage");
            number.OnStopAction = () => _numberDisplayerPool.Free(number.gameObject);
            number.Play(transform.position + (Vector3.up * 2));
        }

        /// <summary>
        /// Copies the Health component's current points into the model so both stay in step.
        /// </summary>
        public virtual void OnReceiveDamage(Transform source)
        {
            Model.HealthPoints = Health.HealthPoints;            
        }

        /// <summary>
        /// Zeroes the model's health, stops sight, deactivates the object, turns off the core
        /// collider, cancels every status and notifies the AI controller.
        /// </summary>
        public virtual void Kill()
        {
            Model.HealthPoints = 0;
            if (SightLogic != null)
                SightLogic.ToggleLooking(false);
            gameObject.SetActive(false);
            _coreCollider.enabled = false;
            StatusEffect.CancelAllStatus();
            AiController.OnDeath();
        }

        private void OnDeathEvent(IMessageBusEvent eventData)
        {
            Health.DeathEvent data = eventData as Health.DeathEvent;

            // Events that do not cast to DeathEvent are ignored.
            if (data == null)
                return;

            Kill();
        }

        /// <summary>
        /// Returns true only when a new attack starts. The improvement must be alive and not
        /// already attacking, and the nearest enemy found for the model's faction must be an
        /// IUpdatableView. That enemy's AIEntityController becomes the attack target.
        /// </summary>
        public bool SightOnAttack()
        {
            if (Health.IsAlive == false)
                return false;

            if(AiController.IsAttacking == true)
                return false;
                        
            var nearestEnemy = SightLogic.GetNearestEnemy(Model.Faction, ETargeteableType.Max) as IUpdatableView;

            if (nearestEnemy == null)
                return false;

            var enemy = nearestEnemy.GameObject.GetComponent<AIEntityController>();

            AiController.StartAttack(enemy);

            Debug.Log(gameObject.name + ": Start Attacking bhvr, target -> " + nearestEnemy.GameObject.name);
            return true;
        }
              
        //Each one of the views can overrides and do fancy effects.
        public virtual void PerformAttack(ITargeteable target)
        {
            // Skips the attack when either this improvement or the target is dead. Otherwise it
            // sets the IsFiring animator flag when an animator exists.
            if (Health.IsAlive == false)
                return;

            if (target.Health.IsAlive == false)
                return;
                                    
            if (_animator != null)
                _animator.SetBool("IsFiring", true);
            
            // Chooses the legacy or the weapon-based firing path on the AI controller, matching
            // the setup done in RefreshDefenseAi.
            if(_useLegacyAttackLogic == true)
                AiController.PerformAttackLegacy();
            else
                AiController.PerformAttack(target);
        }

        /// <summary>
        /// In cycle mode, it tries to chain the next attack and clears IsFiring only when none
        /// starts. Otherwise it stops sight scanning and turns off the core collider after the
        /// attack.
        /// </summary>
        public virtual void ResumeAfterAttack()
        {
            if (Health.IsAlive == false)
                return;

            if (attackAsCycle == true)
            {
                bool isAttacking = SightOnAttack();

                if (isAttacking == true)
                    return;

                _animator.SetBool("IsFiring", false);
                return;
            }

            SightLogic.ToggleLooking(false);
            _coreCollider.enabled = false;
        }

        /// <summary>
        /// Only Stunned is handled. It stops sight and attacks, and OnStatusRemoved turns both back
        /// on.
        /// </summary>
        public void OnStatusGiven(StatusEffectLogic.EState state)
        {
            if (state != StatusEffectLogic.EState.Stunned)
                return;

            if (SightLogic != null)
                SightLogic.ToggleLooking(false);

            if (AiController != null)
                AiController.ToggleAttack(false);
        }

        public void OnStatusRemoved(StatusEffectLogic.EState state)
        {
            if (state != StatusEffectLogic.EState.Stunned)
                return;

            if (SightLogic != null)
                SightLogic.ToggleLooking(true);

            if (AiController != null)
                AiController.ToggleAttack(true);
        }

        /// <summary>
        /// Flips between Left and Right. A None orientation stays None.
        /// </summary>
        private void OnRotateButtonClick()
        {
            switch (Model.Orientation)
            {
                case RoomImprovement.EOrientation.Left:
                    LookRight();
                    break;

                case RoomImprovement.EOrientation.Right:
                    LookLeft();
                    Model.Orientation = RoomImprovement.EOrientation.Left;
                    break;
            }
        }

        /// <summary>
        /// Chooses a muzzle effect by the concrete subclass, plays it at the source and matches the
        /// source's rotation. Other subclasses play no effect.
        /// </summary>
        public void Shoot(Transform source)
        {
            OneShotFx fx = null;

            if (this is GrenadeLauncherImprovementView)
                fx = fxSystem.Play("FX_GrenadeLauncherShoot", source.position);
            else if (this is MachinegunImprovementView)
                fx = fxSystem.Play("FX_AutomaticMachineGunShoot", source.position);
            else if (this is CannonImprovementView)
                fx = fxSystem.Play("FX_CanonMachineShoot", source.position);

            if (fx == null)
                return;

            fx.transform.rotation = source.rotation;
        }
    }
}
