/*
 * Links a character or room improvement to its Behavior Designer tree, publishing shared variables
 * the tree's tasks read and running the patrol, attack and skill actions those tasks call.
 * Initialize binds the owner and registers this controller as OwnerEntity; ConfigurePatrol,
 * InitializeAttack and InitializeSkill then create or fetch the variables that later methods
 * write, so each of those methods needs its setup to have run first. The attack target, phase
 * flags and timer live in shared variables that are changed both here and inside the tree. A
 * skill's offensive status rides on projectiles until a timer ends or, for a one-shot status,
 * until the next shot or the attack stops.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Behaviours.Entities.Characters.Attack;
using Zaltanix.Zombies.Components.Tiles;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Player;
using Zaltanix.Zombies.Controllers.Projectiles;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Extensions;
using Zaltanix.Zombies.Gameplay.Items;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Gameplay.Skills;
using Zaltanix.Zombies.Model.Basecamps;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Projectiles;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.StatusEffects;
using Zaltanix.Zombies.Settings;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Utils.Obstacles;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Improvements.Weapons;
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using DG.Tweening;
using Zaltanix.Zombies.Model.Characters;
using System;
using Zaltanix.Zombies.Behaviours.Entities.Characters;
using Zaltanix.Zombies.Views.Characters.VFXs;
using Zaltanix.Zombies.Services.MB;
using Zaltanix.Zombies.Services.Repositories;
using Zaltanix.Zombies.Services.Singleton;
using Zaltanix.Zombies.Packages.Platform.Singleton;
using Zaltanix.Zombies.Components.Buttons.Controllable.Improvements;
using Action = System.Action;
using Weapon = Zaltanix.Zombies.Gameplay.Items.Weapons.Weapon;

namespace Zaltanix.Zombies.Behaviours
{
    public class AIEntityController : MonoBehaviour
    {
        [Inject] ProjectilesController _projectilesController;
        [Inject] SkillSystem           _skillSystem;
        [Inject] DoorObstaclesController _doorsController;

        /// <summary>
        /// Tree that drives this entity. When it is null, Initialize skips registering OwnerEntity
        /// and EnableBehaviourTree does nothing, but the patrol, attack and skill setup methods use
        /// it without a check.
        /// </summary>
        public BehaviorTree BehaviorTree;

        SharedBool _debugEnabled;

        /// <summary>
        /// Looked up from the tree on first read and cached once found; every debug log below reads
        /// it, so the tree is expected to define a DebugEnabled bool.
        /// </summary>
        private SharedBool DebugEnabled
        {
            get
            {
                if (_debugEnabled == null) { _debugEnabled = BehaviorTree.GetVariable("DebugEnabled") as SharedBool; }
                return _debugEnabled;
            }
        }

        public ITargeteable OwnerTargeteable { get; private set; }

        #region Patrol

        private BehaviorSource _patrolTree;
        private SharedPath     _patrolPath;
        private SharedBool     _mustPatrol;

        /// <summary>
        /// Guards ConfigurePatrol so the shared patrol variables are created and registered only
        /// once per controller.
        /// </summary>
        private bool           _isPatrolConfigured = false;

        /// <summary>
        /// Read through the base camp controller each time, so it follows whatever view the base
        /// camp currently holds.
        /// </summary>
        public MouseToGrid GridMovingThrough => _baseCampController.View.mouseToGrid;

        [Header("Patrol bhvr configuration")]
        public float PatrolWaitingTime          = 2;

        #endregion
        #region Attacking

        [Header("Attack bhvr configuration")]
        public List<Transform> ProjectilePivots;

        /// <summary>
        /// Fetched from the tree by InitializeAttack; they stay null until it has run.
        /// </summary>
        private SharedFloat _timePerAttack, _attackRange;
        private SharedBool  _enableAttackLoop, _preAttacking, _attacking;

        private SharedFloat _attackTimer;
        private SharedBool _attackEnabled, _mustAttack;

        /// <summary>
        /// _layersToAttack is passed unchanged to every legacy projectile, and _weaponPivotIdx is
        /// the round-robin index into the pivot or weapon list that the next legacy shot uses.
        /// </summary>
        private int      _layersToAttack;
        private float    _damage;
        private int      _weaponPivotIdx;
        private string   _projectileType;
        private Animator _animator;

        /// <summary>
        /// Reads the tree's AttackEnabled flag directly, so it needs InitializeAttack to have
        /// fetched that variable.
        /// </summary>
        public bool          IsAttacking => _attackEnabled.Value;
        public bool          CanAttack { get; set; }

        #endregion
        #region Skill Bhvr

        [Header("Skill bhvr configuration")]
        public ExternalBehaviorTree SkillBhvrTree;
        
        [HideInInspector]
        public bool isSkillWaitingForProjectile; // not using shared var to ease its handling when its useful.
        [HideInInspector]
        public bool isSkillWaitingForAttackCycle;

        /// <summary>
        /// The shared skill flags are registered in the tree by InitializeSkill;
        /// _isSkillWaitingForTargetRoom is a plain field set by StartSkill and cleared by
        /// OnEnterSkillTargetRoom.
        /// </summary>
        private SharedBool _isSkillWaitingForTarget;
        private SharedBool _isSkillActive;
        private bool       _isSkillWaitingForTargetRoom;
        private SharedBool _hasReachedSkillTargetRoom;

        public CharacterView         CharView { get; private set; }
        public Skill                 Skill { get; private set; }

        public StatusEffectLogic.EState Status { get; private set; }
        /// <summary>
        /// The sign of _skillDuration decides how the offensive Status ends: above zero
        /// OffensiveStatusRoutine times it, below zero it lasts one legacy shot or until the attack
        /// is toggled off; _statusDuration is copied onto each projectile.
        /// </summary>
        private float                   _statusDuration;
        private float                   _skillDuration;
        /// <summary>
        /// Shared wrapper holding this controller, registered as the tree's OwnerEntity so tasks
        /// can reach back into it.
        /// </summary>
        private SharedAIEntityController _ownerEntity;
        /// <summary>
        /// Current attack target, fetched from the tree by InitializeAttack; StartAttack and
        /// SetTargetLocked fill it and ToggleAttack(false) clears it.
        /// </summary>
        public SharedAIEntityController TargeteableEntity;
        private Faction              _ownerFaction;
        public bool                  IsSkillInitialized { get; private set; }
        private ISkillPerformer      _skillPerformer;

        public Faction               OwnerFaction => _ownerFaction;

        #endregion

        public SightLogic EntitySight { get; private set; }

        [Inject] private BaseCampController _baseCampController;
        public bool IsConfigured { get; private set; }

        ///
        /// Init methods
        /// 

        public void Initialize(ITargeteable targeteable, SightLogic sight)
        {
            // Only the first call binds the owner, sight and tree variable; later calls still
            // refresh the skill performer and mark the controller configured.
            if (!IsConfigured)
            {
                CanAttack = true;
                OwnerTargeteable = targeteable;

                if (BehaviorTree != null)
                {
                    _ownerEntity           = new SharedAIEntityController();
                    _ownerEntity.Value     = this;
                    BehaviorTree.SetVariable("OwnerEntity", _ownerEntity);
                    // Lets the tree start over after finishing, so its decision loop keeps running
                    // for the entity's lifetime.
                    BehaviorTree.RestartWhenComplete = true;
                }

                EntitySight            = sight;

                Status                 = StatusEffectLogic.EState.None;
                _statusDuration        = 0;
                _skillDuration         = 0;
            }

            // The skill performer is taken from this same GameObject; when none is found,
            // PerformSkill reports the skill as failed.
            _skillPerformer      = GetComponent<ISkillPerformer>();
            IsConfigured         = true;
        }

        public void EnableBehaviourTree()
        {
            if (BehaviorTree != null)
            {
                BehaviorTree.EnableBehavior();
            }
        }

        public void ConfigurePatrol()
        {
            // Needs Initialize first, because the patrol target is the owner's Health object;
            // repeated calls skip this block and only reset MustPatrol to false.
            if (!_isPatrolConfigured)
            {
                SharedGameObject target  = new SharedGameObject();
                target.Value             = OwnerTargeteable.Health.gameObject;
                BehaviorTree.SetVariable("TargetGameObject", target);

                SharedFloat waitingTime  = new SharedFloat();
                waitingTime.Value        = PatrolWaitingTime;
                BehaviorTree.SetVariable("PatrolWaitingTime", waitingTime);

                _mustPatrol              = new SharedBool();
                _mustPatrol.Value        = false;

                _patrolPath              = new SharedPath();

                BehaviorTree.SetVariable("PatrolPath", _patrolPath);
                BehaviorTree.SetVariable("MustPatrol", _mustPatrol);

                // After SetVariable the fields are read back from the tree, so later writes go to
                // whatever instance the tree now holds.
                _patrolPath = BehaviorTree.GetVariable("PatrolPath") as SharedPath;
                _mustPatrol = BehaviorTree.GetVariable("MustPatrol") as SharedBool;
            }
            
            _isPatrolConfigured = true;
            _mustPatrol.Value   = false;
        }

        public void RunPatrol(List<Vector3> path)
        {
            // Requires ConfigurePatrol, otherwise both shared fields are null.
            _patrolPath.Value = path;
            _mustPatrol.Value = true;
        }

        public void EndPatrol()
        {
            // Returns quietly when patrol was never configured, which lets OnDeath and Clean call
            // it on entities that never patrol.
            if (_mustPatrol == null) { return; }
            _mustPatrol.Value = false;
        }

        public void InitializeAttack(float timePerAttack, float attackRange, bool enableAttackLoop, int layersToCheck, string projectileType, Faction faction, float damage, Action<ITargeteable> onAttack, Action onEndAttack, Animator animator = null)
        {
            // Each tree variable is fetched in its own try block, so a missing or mistyped one is
            // logged and the remaining ones are still set; the failed one leaves its field null
            // for later calls.
            try
            {
                _timePerAttack = (SharedFloat)BehaviorTree.GetVariable("TimePerAttack");
                _timePerAttack.Value = timePerAttack;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR TimePerAttack NULL " + e.Message);
            }

            try
            {
                _attackRange = (SharedFloat)BehaviorTree.GetVariable("AttackRange");
                _attackRange.Value = attackRange;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR TimePerAttack NULL " + e.Message);
            }

            try
            {
                _enableAttackLoop = (SharedBool)BehaviorTree.GetVariable("EnableAttackLoop");
                _enableAttackLoop.Value = enableAttackLoop;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR EnableAttackLoop NULL " + e.Message);
            }

            try
            {
                _preAttacking = (SharedBool)BehaviorTree.GetVariable("PreAttacking");
                _preAttacking.Value = false;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR PreAttacking NULL " + e.Message);
            }

            try
            {
                _attacking = (SharedBool)BehaviorTree.GetVariable("Attacking");
                _attacking.Value = false;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR Attacking NULL " + e.Message);
            }

            // Every task named Attack Entity Action gets the onAttack callback and every Finish
            // Attack Action gets onEndAttack; the casts assume tasks with those names are of those
            // types.
            List<Task> attackTask = BehaviorTree.FindTasksWithName("Attack Entity Action");
            for (int i = 0; i < attackTask.Count; i++)
            {
                (attackTask[i] as AttackEntityAction).SetOnAttackAction(onAttack);
            }

            List<Task> endAttackTask = BehaviorTree.FindTasksWithName("Finish Attack Action");
            for (int i = 0; i < endAttackTask.Count; i++)
            {
                (endAttackTask[i] as FinishAttackAction).SetOnEndAttackAction(onEndAttack);
            }

            try
            {
                TargeteableEntity = (SharedAIEntityController)BehaviorTree.GetVariable("TargeteableEntity");
                TargeteableEntity.Value = null;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR TargeteableEntity NULL! " + e.Message);
            }

            try
            {
                _attackTimer = (SharedFloat)BehaviorTree.GetVariable("AttackTimer");
                _attackTimer.Value = 0;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR AttackTimer NULL " + e.Message);
            }

            try
            {
                _attackEnabled = (SharedBool)BehaviorTree.GetVariable("AttackEnabled");
                _attackEnabled.Value = false;
            }
            catch (Exception e)
            {
                Debug.LogError("VAR AttackEnabled NULL " + e.Message);
            }

            // MustAttack is created here rather than fetched: it is registered, then read back, as
            // in ConfigurePatrol.
            _mustAttack       = new SharedBool();
            BehaviorTree.SetVariable("MustAttack", _mustAttack);
            _mustAttack       = BehaviorTree.GetVariable("MustAttack") as SharedBool;
            _mustAttack.Value = false;

            _layersToAttack   = layersToCheck;
            _damage           = damage;
            _weaponPivotIdx   = 0;
            _ownerFaction     = faction;
            _projectileType   = projectileType;

            // The animator setup is deferred to a coroutine and reads _timePerAttack, so it relies
            // on the fetch above having succeeded.
            StartCoroutine(InitializeAnimatorRoutine(animator));
        }

        public void SerAnimator(Animator animator)
        {
            // Also needs InitializeAttack first, because the speed calculation divides by
            // _timePerAttack.
            StartCoroutine(InitializeAnimatorRoutine(animator));
        }

        private IEnumerator InitializeAnimatorRoutine(Animator animator)
        {
            // Animators run late and hold some info in the first frames.
            yield return new WaitForEndOfFrame();

            if (animator != null)
            {
                // Sums every clip whose name contains Pre-attack or Attack; Contains is
                // case-sensitive, so a clip named Pre-attack matches only the first test and is
                // counted once.
                float totalAnimTime = 0f;

                RuntimeAnimatorController rac = animator.runtimeAnimatorController;
                for (int i = 0; i < rac.animationClips.Length; i++ )
                {
                    if (rac.animationClips[i].name.Contains("Pre-attack"))
                    {
                        totalAnimTime += rac.animationClips[i].length;
                    }
                    if (rac.animationClips[i].name.Contains("Attack"))
                    {
                        totalAnimTime += rac.animationClips[i].length;
                    }
                }

                // Scales both attack animations so one full cycle fits the time per attack: a 0.5
                // s Pre-attack clip plus a 1 s Attack clip at 3 s per attack gives 1.5 / 3 = 0.5.
                // A time per attack of zero yields an infinite or NaN speed.
                float newSpeed = totalAnimTime / _timePerAttack.Value;
                animator.SetFloat("AttackSpeed", newSpeed);
                
                animator.SetFloat("PreAttackSpeed", newSpeed);
                animator.SetBool("AttackToggle", false);

                animator.SetBool("StunToggle", false);
                animator.SetBool("SkillToggle", false);

                // _animator is stored only at the end, so SetAttackAnimTrigger and ToggleAttack
                // leave the animator alone until this routine has run.
                _animator = animator;
            }
        }

        ///
        /// Attacking
        ///

        public void StartAttack(AIEntityController target)
        {
            // Starts in the pre-attack phase with a zeroed timer and raises both AttackEnabled and
            // MustAttack; needs the fields fetched by InitializeAttack.
            TargeteableEntity.Value = target;

            _preAttacking.Value = true;
            _attacking.Value    = false;
            _attackTimer.Value  = 0;
            _attackEnabled.Value = true;
            _mustAttack.Value = true;

            if (DebugEnabled.Value)
            {
                Debug.Log(gameObject.name + ": Start Attacking bhvr, target -> " + target.name);
            }
        }

        public bool IsPreAttacking()
        {
            return _preAttacking.Value;
        }

        public void SetTargetLocked(AIEntityController targeteable)
        {
            // A character owner halts its movement to lock on; an owner that is a building skips
            // this.
            if (OwnerTargeteable.TargeteableType == ETargeteableType.Character)
            {
                CharacterView ownerChar = OwnerTargeteable as CharacterView;
                ownerChar.MovementController.Stop(false);
                if (DebugEnabled.Value)
                {
                    Debug.Log(name + ": SetTargetLocked and stop");
                }
            }

            TargeteableEntity.Value = targeteable;
            // A character target that is not attacking is halted as well; a target that is already
            // attacking is left moving as it is.
            if (TargeteableEntity.Value.OwnerTargeteable.TargeteableType == ETargeteableType.Character && !TargeteableEntity.Value.OwnerTargeteable.AiController.IsAttacking)
            {
                CharacterView targetChar = TargeteableEntity.Value.OwnerTargeteable as CharacterView;
                targetChar.MovementController.Stop(false);
            }
        }

        public void ForceFollowTarget(AIEntityController skillTarget = null)
        {
            // An explicit skill target takes precedence over the current attack target; the
            // owner's MovementController is looked up on its Health object.
            AIEntityController target = (skillTarget != null) ? skillTarget : TargeteableEntity.Value;
            MovementController movementController = OwnerTargeteable.Health.GetComponent<MovementController>();
            movementController.FollowTarget(target.OwnerTargeteable.Health.transform);

            if (DebugEnabled.Value)
            {
                Debug.Log(name + ": Forcing follow target again -> " + target.OwnerTargeteable.AiController.name);
            }
        }

        [Obsolete("Use the new PerformAttack method that uses the new Weapon system.")]
        public void PerformAttackLegacy(AIEntityController skillTarget = null, float damageMultiplier = 1f)
        {
            AIEntityController targeteable;

            if (skillTarget != null)
            {
                targeteable = skillTarget;
            }
            else
            {
                targeteable = TargeteableEntity.Value;
            }

            // Bails out with a warning when neither a skill target nor a current target is set.
            if (targeteable == null) 
            {
                Debug.LogWarning("Trying to attack a non existant target! Returning");
                return;
            }

            float       dmg          = _damage;
            Transform   pivot        = null;

            CharacterView chr        = _ownerEntity.Value.OwnerTargeteable as CharacterView;
            RoomImprovementView build = _ownerEntity.Value.OwnerTargeteable as RoomImprovementView;
            if (chr != null)
            {
                // A character without weapon views fires from ProjectilePivots in turn, each shot
                // dealing an equal share: 30 damage over 3 pivots gives 10 per shot, from pivots
                // 0, 1, 2, 0 and so on.
                if (chr.WeaponViews == null || chr.WeaponViews.Count < 1)
                {
                    dmg = _damage / ProjectilePivots.Count;
                    pivot = ProjectilePivots[_weaponPivotIdx];
                    _weaponPivotIdx = (_weaponPivotIdx + 1) % ProjectilePivots.Count;
                } 
                else
                { 
                    // With weapon views, a skill shot keeps full damage while a normal shot is
                    // divided by the WeaponPivots count; the view at the current index fires, and
                    // the index wraps after the last view.
                    dmg         = (skillTarget != null) ? _damage : _damage / chr.WeaponPivots.Count;
                    pivot       = chr.WeaponViews[_weaponPivotIdx].ProjectilePivot;
                    chr.WeaponViews[_weaponPivotIdx].Shoot(transform);
                    _weaponPivotIdx++;
                    if (_weaponPivotIdx >= chr.WeaponViews.Count)
                    {
                        _weaponPivotIdx = 0;
                    }
                }
            }
            else if (build != null)
            {
                // A room improvement deals full damage, cycles ProjectilePivots, and plays its own
                // Shoot at each pivot.
                pivot = ProjectilePivots[_weaponPivotIdx];
                build.Shoot(pivot);
                _weaponPivotIdx++;
                if (_weaponPivotIdx == ProjectilePivots.Count)
                {
                    _weaponPivotIdx = 0;
                }
            }

            // Falls back to this transform's position when neither branch chose a pivot; the
            // current Status and its duration ride on the projectile, and damageMultiplier scales
            // the already-split damage.
            Projectile proj = new Projectile
            {
                type                = _projectileType,
                pivotOrigin         = (pivot != null) ? pivot.position : transform.position,
                sourceLogic         = _ownerEntity.Value.OwnerTargeteable,
                target              = targeteable.OwnerTargeteable,
                damage              = dmg * damageMultiplier,
                LayersToCheck       = _layersToAttack,
                OwnerFaction        = _ownerFaction,
                Status              = Status,
                StatusDuration      = _statusDuration
            };
            _projectilesController.Show(proj.type, proj);

            //Reset StatusEffect after spawning projectile
            if (_skillDuration < 0)
            {
                if (DebugEnabled.Value)
                {
                    Debug.Log(gameObject.name + ":" + "`projectile with one shot status effect! -> " + Status);
                }
                // A negative skill duration marks a one-shot status, so it is cleared as soon as
                // the first projectile carrying it has spawned.
                Status            = StatusEffectLogic.EState.None;
                _statusDuration   = 0;
                _skillDuration    = 0;
            }
        }

        public bool PerformAttack(float damageMultiplier = 1)
        {
            // Each link of the target chain is checked, so a missing target returns false instead
            // of throwing.
            if (TargeteableEntity == null) { return false; }
            if (TargeteableEntity.Value == null) { return false; }
            if (TargeteableEntity.Value.OwnerTargeteable == null) { return false; }

            ITargeteable targeteable = TargeteableEntity.Value.OwnerTargeteable;

            return PerformAttack(targeteable, damageMultiplier);
        }

        public bool PerformAttack(ITargeteable target, float damageMultiplier = 1)
        {
            if (target == null) { return false; }

            CharacterView sourceChar = _ownerEntity.Value.OwnerTargeteable as CharacterView;
            // Damage is floored to an int after scaling: 25 damage at multiplier 1.5 gives 37.5,
            // which is passed on as 37.
            int           dmg        = Mathf.FloorToInt(_damage * damageMultiplier);

            // Character owners attack with their equipped weapon and improvement owners with their
            // own weapon; any other owner type returns false.
            if (sourceChar != null) { return PerformAttackAsCharacter(sourceChar, target, dmg); }

            RoomImprovementView sourceImprovement = _ownerEntity.Value.OwnerTargeteable as RoomImprovementView;
            if (sourceImprovement != null) { return PerformAttackAsImprovement(sourceImprovement, target, dmg); }

            return false;
        }

        private bool PerformAttackAsCharacter(CharacterView source, ITargeteable target, int damage)
        {
            if (source == null) { return false; }
            if (target == null) { return false; }

            // Returns false when nothing is equipped, so callers can tell a skipped attack from
            // one that went through.
            if (source.WeaponInventory == null) { return false; }

            if (source.WeaponInventory.EquippedWeapon == null) { return false; }

            Weapon w = source.WeaponInventory.EquippedWeapon;
            w.Attack(target, damage);

            return true;
        }

        private bool PerformAttackAsImprovement(RoomImprovementView source, ITargeteable target, int damage)
        {
            if (source == null) { return false; }
            if (target == null) { return false; }

            if (source.Weapon == null) { return false; }

            source.Weapon.Attack(target, damage);

            return true;
        }

        public void SetAttackAnimTrigger()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("Attack");
            }
        }

        public Transform GetCurrentAttackTargeteableTransform()
        {
            // Only the shared variable is tested; its Value must hold a target with a Health when
            // this is called, and the same holds for IsAttackTargetAlive.
            if (TargeteableEntity == null) { return null; }
            return TargeteableEntity.Value.OwnerTargeteable.Health.transform;
        }

        public bool IsAttackTargetAlive()
        {
            if (TargeteableEntity == null) { return false; }

            return TargeteableEntity.Value.OwnerTargeteable.Health.IsAlive;
        }

        public void ToggleAttack(bool toggle)
        {
            // Returns early before InitializeAttack, which lets Clean and OnDeath call this on
            // entities that never attack.
            if (_attackEnabled == null) { return; }
            _attackEnabled.Value = toggle;
            _mustAttack.Value = toggle;

            // Switching attack off also drops the target and both skill wait flags, and lowers the
            // animator's AttackToggle when the animator is active.
            if (!toggle)
            {
                _preAttacking.Value  = false;
                _attacking.Value     = false;
                TargeteableEntity.Value       = null;

                isSkillWaitingForProjectile = false;
                isSkillWaitingForAttackCycle = false;

                if (_animator != null && _animator.isActiveAndEnabled)
                {
                    _animator.SetBool("AttackToggle", false);
                }

                //Reset StatusEffect after finishing attacking attack
                if (_skillDuration < 0)
                {
                    if (DebugEnabled.Value)
                    {
                        Debug.Log(gameObject.name + ":" + "`deactivating one shot status effect! -> " + Status);
                    }
                    // A pending one-shot status also ends the skill: it is reported as
                    // unsuccessful through SetSkillAsExecuted and its feedback is hidden, so Skill
                    // and CharView must be set by then.
                    Status = StatusEffectLogic.EState.None;
                    _statusDuration = 0;
                    _skillDuration  = 0;
                    SetSkillAsExecuted(false);
                    Skill.OnSkillHideFeedback();
                }
            }
        }

        ///
        /// Skill System Bhvr
        ///

        public void InitializeSkill(CharacterView charView)
        {
            // Runs only once. The three skill flags follow the same create, register and read-back
            // pattern as the patrol ones.
            if (IsSkillInitialized) { return; }

            if (SkillBhvrTree == null)
            {
                Debug.LogError(charView.name + ": Trying to initialize a skill without SkillBhvrTree reference!");
                return;
            }

            _hasReachedSkillTargetRoom = new SharedBool();
            _hasReachedSkillTargetRoom.Value = false;
            BehaviorTree.SetVariable("HasReachedSkillTargetRoom", _hasReachedSkillTargetRoom);
            _hasReachedSkillTargetRoom = BehaviorTree.GetVariable("HasReachedSkillTargetRoom") as SharedBool;

            _isSkillWaitingForTarget = new SharedBool();
            _isSkillWaitingForTarget.Value = false;
            BehaviorTree.SetVariable("IsSkillWaitingForTarget", _isSkillWaitingForTarget);
            _isSkillWaitingForTarget = BehaviorTree.GetVariable("IsSkillWaitingForTarget") as SharedBool;

            _isSkillActive = new SharedBool();
            _isSkillActive.Value = false;
            BehaviorTree.SetVariable("IsSkillActive", _isSkillActive);
            _isSkillActive = BehaviorTree.GetVariable("IsSkillActive") as SharedBool;

            CharView = charView;
            isSkillWaitingForProjectile   = false;
            isSkillWaitingForAttackCycle  = false;
            _isSkillWaitingForTargetRoom = false;

            CharView.IsSkillOnProgress  = false;

            if (_skillPerformer != null)
            {
                _skillPerformer.Initialize();
            }

            IsSkillInitialized = true;
        }

        public void AssociateSkill(Skill model)
        {
            Skill = model;
        }

        public void StartSkill(int moveToPosX, int moveToPosY, bool roomTargeting)
        {
            if (Skill == null)
            {
                Debug.LogError("Trying to init a skill with an associated model!");
            }

            // Cancels any running attack first, which clears the current target before the skill
            // takes over.
            ToggleAttack(false);
            CharView.IsSkillOnProgress = true;

            if (Skill.TargetFocus != Skill.ETargetFocus.Self)
            {
                _isSkillWaitingForTarget.Value = true;
                _hasReachedSkillTargetRoom.Value = true;
            }

            _isSkillActive.Value = true;
            // Only skills of Same range wait to reach a target room; HasReachedSkillTargetRoom
            // ends this method false whatever the focus.
            _isSkillWaitingForTargetRoom = (Skill.Range == Skill.ERange.Same);
            _hasReachedSkillTargetRoom.Value = false;

            // Skills with Infinity range are performed from where the character stands; the others
            // send it through its squad controller to the given grid cell.
            if(Skill.Range != Skill.ERange.Infinity)
            {
                CharView.SquadController.MoveCharacterToPositionInGrid(CharView, moveToPosX, moveToPosY, roomTargeting, true);
            }
        }

        public void SetSkillAsExecuted(bool success)
        {
            // Reports the outcome to the skill model before the shared skill state is cleared.
            Skill.OnSkillExecution(success);

            SetSkillAsFinished();
        }

        public void SetSkillAsFinished()
        {
            // Clears the skill flags, restores normal attack priority and re-runs the sight check
            // on the character.
            _isSkillWaitingForTarget.Value = false;
            _hasReachedSkillTargetRoom.Value = false;
            CharView.IsSkillOnProgress = false;
            CharView.AttackPriority = EAttackPriority.ATTACK;

            _isSkillActive.Value = false;

            CharView.SightLogic.CheckSight();
        }

        public void SetOffensiveStatus(StatusEffectLogic.EState status, float skillDuration, float statusDuration)
        {
            Status         = status;
            _statusDuration = statusDuration;
            _skillDuration  = skillDuration;

            // A duration above zero starts a timer; below zero the status is a one-shot; at
            // exactly zero the status is set but neither path clears it.
            if (_skillDuration > 0)
            {
                StartCoroutine(OffensiveStatusRoutine());
            }
        }
        private IEnumerator OffensiveStatusRoutine()
        {
            // Adds up frame time until it reaches _skillDuration, which is re-read every frame,
            // then clears the status; a 2 s duration at 60 fps ends after about 120 frames.
            // Overlapping calls each start a routine, and the first to finish clears the status.
            float currentTimer = 0;
            while (currentTimer < _skillDuration)
            {
                currentTimer += Time.deltaTime;
                yield return null;
            }

            if (DebugEnabled.Value)
            {
                Debug.Log(gameObject.name + ": finishing skill routine -> " + Status);
            }

            _statusDuration = 0;
            _skillDuration  = 0;
            Status          = StatusEffectLogic.EState.None;
        }

        public void OnDeath()
        {
            ToggleAttack(false);
            EndPatrol();
        }

        public void Clean()
        {
            // Each step is guarded by the state its setup creates, so Clean also runs on entities
            // that never set up skills or attacks.
            if (CharView != null)
            {
                SetSkillAsFinished();
            }

            if (_mustAttack != null)
            {
                ToggleAttack(false);
            }

            EndPatrol();
        }

        public bool IsInRangeForSkill()
        {
            return _skillSystem.IsInRangeToPerform(Skill);
        }

        public ITargeteable GetNearestEnemy()
        {
            // The owner must be a CharacterView here, as in the other sight and door queries
            // below.
            CharacterView chr = OwnerTargeteable as CharacterView;
            List<ITargeteable> nearEnemies = chr.SightLogic.GetNearestEnemies(1, _ownerFaction);

            if (nearEnemies.Count < 1)
            {
                return null;
            }

            Vector2 renderCoord = _baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(transform.position);

            RoomModel targetRoom = _baseCampController.GetRoom(_baseCampController.View.Model, renderCoord);

            // Enemies are tried in the order sight returns them; doors, and any enemy with a door
            // between it and this entity, are skipped, and the first one left is returned, or
            // null.
            foreach (ITargeteable nearEnemy in nearEnemies)
            {

                if (nearEnemy is DoorObstacleView)
                {
                    continue;
                }

                bool hasDoorInBetween = _doorsController.HasDoorInBetween(transform.position, nearEnemy.Position);
                if (hasDoorInBetween)
                {
                    continue;
                }

                return nearEnemy;
            }

            return null;
        }

        public ITargeteable GetNearestEnemyCharacter()
        {
            CharacterView chr = OwnerTargeteable as CharacterView;
            // Same sight query filtered to characters; GetNearestEnemyDefense filters to room
            // improvements instead.
            return chr.SightLogic.GetNearestEnemy(_ownerFaction, ETargeteableType.Character);
        }

        public ITargeteable GetNearestEnemyDefense()
        {
            CharacterView chr = OwnerTargeteable as CharacterView;
            return chr.SightLogic.GetNearestEnemy(_ownerFaction, ETargeteableType.RoomImprovement);
        }

        public bool HasEnemyOnSight()
        {
            return GetNearestEnemy() != null;
        }

        public bool AttackNearestEnemy()
        {
            ITargeteable target = GetNearestEnemy();

            if (target == null)
            {
                return false;
            }

            StartAttack(target.AiController);
            return true;
        }

        public bool HasEnemyCharacterOnSight()
        {
            return GetNearestEnemyCharacter() != null;
        }

        public bool AttackNearestEnemyCharacter()
        {
            ITargeteable target = GetNearestEnemyCharacter();

            if (target == null)
            {
                return false;
            }

            StartAttack(target.AiController);
            return true;
        }

        public bool HasEnemyDefenseOnSight()
        {
            return GetNearestEnemyDefense() != null;
        }

        public bool AttackNearestEnemyDefense()
        {
            ITargeteable target = GetNearestEnemyDefense();

            if (target == null)
            {
                return false;
            }

            StartAttack(target.AiController);
            return true;
        }

        public DoorObstacleView GetDoorInPath()
        {
            CharacterView chara = OwnerTargeteable as CharacterView;
            // Both door getters ask the movement controller for the next door on the path to the
            // skill.
            DoorObstacleView nearestDoor = chara.MovementController.GetNextDoorInPathToSkill();

            return nearestDoor;
        }

        public DoorObstacleView GetDoorInPathToSkill()
        {
            CharacterView chara = OwnerTargeteable as CharacterView;
            DoorObstacleView nearestDoor = chara.MovementController.GetNextDoorInPathToSkill();

            return nearestDoor;
        }
        
        public bool HasDoorInPath()
        {
            return GetDoorInPath() != null;
        }
        
        public bool HasDoorInPathToSkill()
        {
            return GetDoorInPathToSkill() != null;
        }

        public bool AttackDoorInPath()
        {
            // Attacks the blocking door through its own AI controller, like any other target.
            DoorObstacleView door = GetDoorInPath();

            if (door == null)
            {
                return false;
            }
            Debug.Log("Attacking door " + door + " that blocks path for " + this);
            StartAttack(door.AiController);
            return true;
        }

        public bool AttackNearestDoor()
        {
            CharacterView chr = OwnerTargeteable as CharacterView;
            // Uses the character's own Faction and passes no type filter, so the target can be any
            // enemy sight reports.
            ITargeteable target = chr.SightLogic.GetNearestEnemy(chr.Faction);

            if (target == null)
            {
                return false;
            }

            StartAttack(target.AiController);
            return true;
        }

        public void PerformSkill()
        {
            // Without a performer the skill is reported as failed, which still clears the skill
            // state; otherwise the performer is set up with the current Skill, run, and the skill
            // reported successful.
            if (_skillPerformer == null) 
            {
                Debug.LogError("No skill performer is associated with entity " + name + ". Ignoring skill execution.");
                SetSkillAsExecuted(false);
                return;
            }

            _skillPerformer.Setup(Skill);
            _skillPerformer.Perform();
            SetSkillAsExecuted(true);
        }

        private void OnDoorDie(DoorObstacleView door)
        {
        }

        public void OnEnterSkillTargetRoom()
        {
            Debug.Log("Character entered the target room for the skill");
            // Releases the room wait and raises the shared flag that the tree holds, so the skill
            // can proceed inside the room.
            _hasReachedSkillTargetRoom.Value = true;
            _isSkillWaitingForTargetRoom = false;
        }

        private static bool IsCoordinateInsideRoom(int x, int y, RoomModel room)
        {
            // Delegates the bounds test to the room model.
            return room.IsCoordinateInsideRoom(x, y);
        }
    }
}
