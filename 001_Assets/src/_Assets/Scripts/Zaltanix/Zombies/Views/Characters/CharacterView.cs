/*
 * Binds a Character model to a pooled Unity object and drives its combat, movement and death. Show
 * sets up the parts in a fixed order: stats, status effects and health, then movement, AI, sight,
 * attack and weapons, then faction colours and health-event subscriptions. Clean undoes this so
 * the object can be shown again. At run time, SightLogic calls OnEnemyEnterVision to pick and
 * engage a target, the AI calls OnAttack and OnResumeAttack, and when an attack ends the unit
 * either patrols its room or resumes its path. Health events show pooled damage and heal numbers,
 * and a death event runs Kill.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.Pools;
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Controllers.Projectiles;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Gameplay.Stats;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Utils.Behaviours;
using Health = Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Obstacles;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Gameplay;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Model.Rooms;

namespace Zaltanix.Zombies.Views.Characters
{
    /// <summary>
    /// Also serves as an ITargeteable, so sight and attack queries can pick it as a target.
    /// </summary>
    public class CharacterView : View<Character>, ITargeteable
    {
		[Inject] protected PathfinderController PathfinderController;
		[Inject, HideInInspector] public BaseCampController BaseCampController;
        [Inject] BattleController _battleController;
        [Inject] public SquadController SquadController;
        [Inject] WeaponController _weaponController;
		[Inject, HideInInspector] public ProjectilesController ProjectileController;
		[Inject, HideInInspector] public CharactersController CharacterController;
		[Inject] SkillController _skillController;
		/// <summary>
		/// The faction injected under the "player" id. It is compared with == against this unit's
		/// Faction to choose ally or enemy colours for the body and for damage numbers.
		/// </summary>
		[Inject(Id = "player")] Faction _playerFaction;
        [Inject] TutorialSystem _tutorialSystem;
		[Inject(Id = "weapons")] PoolByType _weaponsPool;
		[Inject] IAssertionSystem _assertionSystem;
		[Inject] StatesController _statesController;
		[Inject] ItemSystem _itemSystem;

		[Inject(Id = "number_displayer")]
		ObjectPool _numberDisplayerPool;
		[Inject]
		IColorLibrary _colorLibrary;

		public SightLogic SightLogic;
		public CharacterStats Stats { get; private set; }
		public MovementController MovementController { get; private set; }        
        public Health Health { get; private set; }
		public StatusEffectLogic StatusEffect { get; private set; }
        public Faction Faction { get { if (Model == null) return null; return Model.Faction; } }
        /// <summary>
        /// Reset to false on every Show. While set, OnReceiveDamage does not make the unit chase
        /// its attacker.
        /// </summary>
        public bool IsSkillOnProgress = false;		
        public List<Transform> WeaponPivots;
        public List<WeaponView> WeaponViews { get; private set; }
 		/// <summary>
 		/// Both stay -1 until SetRoomTargeting assigns them. Show resets them to -1 each time.
 		/// </summary>
 		public int RoomTargetingXIndex { get; private set; }
		public int RoomTargetingYIndex { get; private set; }

		public BoxCollider CoreCollider;
		public GameObject ModelContainer;
		public EAttackPriority AttackPriority;

		public bool IsVisible { get; private set; }

		/// <summary>
		/// Set to the assigned room's grid cell in Show, or -1 when there is no room.
		/// GetAssignedPosition sets them again when it finds the unit in its room.
		/// </summary>
		public int RoomGridX { get; private set; }
        public int RoomGridY { get; private set; }

		float _currentRoomDetectionLapse = .0f;
		float _currentEndCombatLapse;
        Vector3 previousPosition;
		Transform cachedTransform;

        Renderer[] _renderers;

		/// <summary>
		/// Guards the Health message-bus subscriptions, so repeated Show and Clean cycles never
		/// register a handler twice.
		/// </summary>
		bool _isSubscribed;
		public bool IsPlayerFaction = false;

		Action _onSkillTrigger;

		/// <summary>
		/// Passed to SightLogic.Initialize as the second range, next to the level-based forward
		/// range of sight.
		/// </summary>
		float backRangeOfSight = 0.5f;

		WeaponSwapper _weaponSwapper;

		public ETargeteableType TargeteableType { get; private set; }
		public WeaponInventory WeaponInventory { get; private set; }

		public Color allyFactionColor;
		public Color enemyFactionColor;

		public Vector3 Position { get { return this.transform.position; } }

		public AIEntityController AiController { get; private set; }

		/// <summary>
		/// Order matters: Stats must exist before RefreshAttackInitialization reads AttackSpeed and
		/// Damage, and AiController must be found before RefreshUnarmedWeapon fills its projectile
		/// pivots. Health is reset to full capacity before any item health is stacked.
		/// </summary>
		protected override void Show(Character model)
		{
            RefreshStats(model);
            RefreshStatusEffects(model);
            RefreshHealth(model);

            cachedTransform = transform;
            MovementController = GetComponent<MovementController>();
            MovementController.Initialize(this);

			IsSkillOnProgress = false;
			// Cleared so that Kill's already-dead guard does not reject a model whose view is
			// shown again.
			model.IsDead = false;

			RoomTargetingXIndex = -1;
			RoomTargetingYIndex = -1;

            string[] layersToCheck = new string[]
            {
                "Obstacle",
                "Characters",
                "DoorObstacle"
            };

            // Each layer name becomes a layer index, and its bit is ORed into the mask. For
            // example, layers 8, 9 and 10 give bits 256, 512 and 1024, so the mask is 1792.
            int layerMaskToCheck = 0;
            for (int i = 0; i < layersToCheck.Length; i++)
                layerMaskToCheck = layerMaskToCheck | (1 << LayerMask.NameToLayer(layersToCheck[i]));

			// Looked up once and then cached across reuses of this view.
			if ( AiController == null)
				AiController = GetComponentInChildren<AIEntityController>();
			AiController.Initialize(this, SightLogic);

			
			// Only Fighters set up a skill. Workers also skip attack setup below, so a Worker
			// still sees enemies but is never set up to fire.
			if (Model.Role == CharacterStaticModel.ERole.Fighter)
			{
				AiController.InitializeSkill(this);
			}
			AiController.EnableBehaviourTree();
			AiController.ConfigurePatrol();
            
            if (Model.Role != CharacterStaticModel.ERole.Worker)
			{
				RefreshAttackInitialization();
			}


			// The sight range comes from the model at its current level. OnEnemyEnterVision is the
			// callback sight uses when an enemy appears.
			SightLogic.Initialize(Model.GetRangeOfSight(Model.Level),
                                  backRangeOfSight,
                                  layerMaskToCheck,
                                  OnEnemyEnterVision);            
            
            previousPosition = cachedTransform.position;
            _currentRoomDetectionLapse = .0f;
            // Starts at infinity rather than zero.
            _currentEndCombatLapse = float.PositiveInfinity;

            // A weapon type of "none" takes the unarmed path, which fires from hand pivots instead
            // of a weapon.
            bool hasWeapon = Model.WeaponType != "none";

            if (hasWeapon)
                RefreshWeapons(model);
            else
                RefreshUnarmedWeapon(model);
                        
            CoreCollider.enabled = true;
            _renderers = ModelContainer.GetComponentsInChildren<Renderer>();
            AttackPriority = EAttackPriority.ATTACK;
            if (model.AssignedRoom != null)
            {
                RoomGridX = model.AssignedRoom.X;
                RoomGridY = model.AssignedRoom.Y;
            }
            else
            {
                RoomGridX = -1;
                RoomGridY = -1;
            }
            
            // Runs after the weapons are created, because it needs WeaponViews to be filled.
            EquipPrimaryWeapon();
            // Item bonuses are stacked only after RefreshStats has reinitialized Stats, so they
            // sit on fresh base values.
            if (_itemSystem!=null)
            {
				if(model.LinkedItem != null)
				{
					Item item = _itemSystem.FindEquippedItem(model);
					StackItemStats(item);
				}
            }

            UpdateFactionVisuals();

            // Each handler is registered once per Show and removed in Clean.
            if (!_isSubscribed)
            {
                Health.MessageBus.Subscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
                Health.MessageBus.Subscribe<Health.HealedEvent>(OnHealReceivedEvent);
                Health.MessageBus.Subscribe<Health.DeathEvent>(OnDeathEvent);
                _isSubscribed = true;
            }
            
            // Starts each unit on a random animation so identical units do not move in lockstep.
            MovementController.RandomizeCurrentAnimation();
            TargeteableType = ETargeteableType.Character;
            IsVisible = true;
        }

		/// <summary>
		/// Can be called on its own to reapply attack timing and damage after stats change. It
		/// rebuilds the same three-layer mask that Show uses.
		/// </summary>
		public void RefreshAttackInitialization()
		{
			string[] layersToCheck = new string[]
			{
				"Obstacle",
				"Characters",
				"DoorObstacle"
			};
			int layerMaskToCheck = 0;
			for (int i = 0; i < layersToCheck.Length; i++)
				layerMaskToCheck = layerMaskToCheck | (1 << LayerMask.NameToLayer(layersToCheck[i]));

			// The cooldown is the inverse of attack speed: an AttackSpeed of 2 gives 0.5 seconds
			// between shots. With an attack speed of 0, float division gives positive infinity.
			float fireCooldown = 1f / Stats.GetStatTotal(CharacterStats.EStat.AttackSpeed);
			// Passes OnAttack and OnResumeAttack as the AI's callbacks for firing and for the end
			// of an attack.
			AiController.InitializeAttack(fireCooldown, Model.GetRangeOfAttack(Model.Level), true, layerMaskToCheck, "Bullet", Model.Faction, Stats.GetStatTotal(CharacterStats.EStat.Damage), OnAttack, OnResumeAttack, MovementController.GetAnimator());
        }  


        /// <summary>
        /// Finds and caches the Health component. If it is missing, the method returns early, so
        /// the model stays unbound.
        /// </summary>
        private void RefreshHealth(Character model)
		{
            if (Health == null)
			{
                Health = GetComponent<Health>();
            }

            if (_assertionSystem.IsEqual(null, Health, "Missing Health component in CharacterView " + name))
				return;

			// A Health still bound from an earlier Show is unbound first, so it never holds two
			// models.
			if (_assertionSystem.IsTrue(Health.IsBinded, "Health still binded to an entity when calling Show in CharacterView."))
                Health.Unbind();

            // Fills health to capacity before Health.Initialize and BindTo, so the bound component
            // starts from full health.
            model.HealthPoints = model.HealthPointsCapacity;
            Health.Initialize();
            Health.BindTo(model);
		}

		private void RefreshStats(Character model)
		{
            Stats = GetComponent<CharacterStats>();
            if (_assertionSystem.IsEqual(null, Stats, "Missing Stats component in CharacterView " + name))
				return;

			Stats.Initialize();
			Stats.UpdateView(model);
		}

		/// <summary>
		/// Adds each of the item's stats, taken at the item's level, as a flat modifier. A null
		/// item changes nothing.
		/// </summary>
		private void StackItemStats(Item item)
		{
			if (item == null)
				return;
			Stats.StackFlatModifier(CharacterStats.EStat.AbilityPower, item.GetStat(CharacterStats.EStat.AbilityPower, item.Level));
			Stats.StackFlatModifier(CharacterStats.EStat.AttackRange, item.GetStat(CharacterStats.EStat.AttackRange, item.Level));
			Stats.StackFlatModifier(CharacterStats.EStat.AttackSpeed, item.GetStat(CharacterStats.EStat.AttackSpeed, item.Level));
			Stats.StackFlatModifier(CharacterStats.EStat.Damage, item.GetStat(CharacterStats.EStat.Damage, item.Level));
			Stats.StackFlatModifier(CharacterStats.EStat.Health, item.GetStat(CharacterStats.EStat.Health, item.Level));
			// Health points are reassigned from the model's Health stat right after the Health
			// modifier is stacked and before the remaining stats.
			Model.HealthPoints = Model.GetStat(CharacterStats.EStat.Health, Model.Level);
			Stats.StackFlatModifier(CharacterStats.EStat.MovementSpeed, item.GetStat(CharacterStats.EStat.MovementSpeed, item.Level));
            Stats.StackFlatModifier(CharacterStats.EStat.Production, item.GetStat(CharacterStats.EStat.Production, item.Level));
        }

		/// <summary>
		/// Mirror of StackItemStats, removing the same seven modifiers. It does not change
		/// HealthPoints.
		/// </summary>
		private void UnstackItemStats(Item item)
		{	
			if (item == null)
				return;
			Stats.UnstackFlatModifier(CharacterStats.EStat.AbilityPower, item.GetStat(CharacterStats.EStat.AbilityPower, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.AttackRange, item.GetStat(CharacterStats.EStat.AttackRange, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.AttackSpeed, item.GetStat(CharacterStats.EStat.AttackSpeed, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.Damage, item.GetStat(CharacterStats.EStat.Damage, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.Health, item.GetStat(CharacterStats.EStat.Health, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.MovementSpeed, item.GetStat(CharacterStats.EStat.MovementSpeed, item.Level));
			Stats.UnstackFlatModifier(CharacterStats.EStat.Production, item.GetStat(CharacterStats.EStat.Production, item.Level));
		}

		private void RefreshStatusEffects(Character model)
		{
			StatusEffect = GetComponentInChildren<StatusEffectLogic>();

			if (_assertionSystem.IsEqual(null, StatusEffect, "Missing StatusEffectLogic component in CharacterView " + name))
				return;

			StatusEffect.Initialize(OnStatusGiven, OnStatusRemoved);
		}

        /// <summary>
        /// Takes a weapon object for the model's weapon type from the pool. With no
        /// WeaponInventory, or nothing from the pool, it falls back to the per-pivot legacy path.
        /// It returns false when the pooled object has no Weapon component, and otherwise returns
        /// the result of Equip. Show ignores the return value.
        /// </summary>
        private bool RefreshWeapons(Character model)
        {
            if(WeaponViews == null)
                WeaponViews = new List<WeaponView>();

			GameObject newWeaponObject = _weaponsPool.Provide(model.WeaponType);
			WeaponInventory = GetComponent<WeaponInventory>();
			if(WeaponInventory == null||newWeaponObject ==null)
				return RefreshWeaponsLegacy(model);

			WeaponInventory.Initialize();
			Zaltanix.Zombies.Gameplay.Items.Weapons.Weapon newWeapon = newWeaponObject.GetComponent<Zaltanix.Zombies.Gameplay.Items.Weapons.Weapon>();
			if(newWeapon==null)
				return false;


			return WeaponInventory.Equip(newWeapon);
		}

		/// <summary>
		/// Unarmed units fire from the hand pivots that ZombieWeaponPivotsHelper lists. It returns
		/// false when that helper is absent.
		/// </summary>
		private bool RefreshUnarmedWeapon(Character model)
        {
			if (WeaponViews == null)
				WeaponViews = new List<WeaponView>();

			var weaponPivotsHelper = GetComponentInChildren<ZombieWeaponPivotsHelper>();
			if (weaponPivotsHelper == null)
				return false;

			// Cleared first so that showing the view again does not add the same pivots twice.
			AiController.ProjectilePivots.Clear();
			foreach(var pivot in weaponPivotsHelper.HandPivotsList)
				AiController.ProjectilePivots.Add(pivot.transform);

			return true;
        }

		/// <summary>
		/// Builds one WeaponView per entry in WeaponPivots, each from a new weapon model with the
		/// character's weapon type and the "normal" kind. Pivots for which the weapon controller
		/// returns no view are skipped, and the method returns true in every case.
		/// </summary>
		bool RefreshWeaponsLegacy(Character model)
		{	
			if (WeaponViews == null)
                WeaponViews = new List<WeaponView>();

            foreach (Transform weaponPivot in WeaponPivots)
            {
                WeaponStaticModel weaponStaticModel = new WeaponStaticModel()
                {
                    weapon_id = model.WeaponType,
                    weapon_type = "normal"
                };
                Zaltanix.Zombies.Model.Characters.Weapon weaponModel = new Zaltanix.Zombies.Model.Characters.Weapon(weaponStaticModel);
                WeaponView weaponView = _weaponController.Show(weaponModel, weaponPivot);

                if (weaponView == null)
                    continue;

                WeaponViews.Add(weaponView);
            }
			return true;
		}

		/// <summary>
		/// Every step is null-guarded so Clean can run even if Show never finished. Weapon views go
		/// back to the weapon controller, sight, AI and skill callbacks are cleared, subscriptions
		/// are removed, and Health is unbound last before the base cleanup.
		/// </summary>
		public override void Clean()
		{	
            if (WeaponViews != null)
            {
                foreach (WeaponView weaponView in WeaponViews)
                {
                    _weaponController.FreeView(weaponView);
			    }
                WeaponViews.Clear();
            }
				
			if(MovementController!=null)
			    MovementController.Stop();
							
			if (SightLogic != null)
				SightLogic.Clean();
				
			CleanOnSkillTrigger();
			
			if (AiController != null)
				AiController.Clean();

            // Stops the skill coroutine on this behaviour so it cannot keep running on a recycled
            // view.
            if (Model != null && Model.Skill != null && Model.Skill.TriggeredSkillRoutine != null)
            {
                StopCoroutine(Model.Skill.TriggeredSkillRoutine);
            }

            if (Stats != null)
				Stats.Clean();
        
			if (WeaponInventory != null)
			{
				// The result of UnEquip is not used.
				bool nothing = WeaponInventory.UnEquip(WeaponInventory.EquippedWeapon);
			}

			// Clears every TargetTracker under this object, so no stale targets remain when the
			// view is reused.
			TargetTracker[] trackers = GetComponentsInChildren<TargetTracker>();
			foreach(TargetTracker tracker in trackers)
			{
				if(tracker==null)
					continue;
				tracker.Clear();
			}

			if (_isSubscribed && Health != null)
            {
                Health.MessageBus.UnSubscribe<Health.DamagedEvent>(OnDamagaReceivedEvent);
                Health.MessageBus.UnSubscribe<Health.HealedEvent>(OnHealReceivedEvent);
                Health.MessageBus.UnSubscribe<Health.DeathEvent>(OnDeathEvent);
                _isSubscribed = false;
            }

            if (Health != null)
                Health.Unbind();
            
            base.Clean();
        }
		
        /// <summary>
        /// Finds and caches the WeaponSwapper. With two or more weapon views, the second is
        /// sheathed and the first drawn; with one, it is only drawn. It does nothing without a
        /// swapper or weapon views.
        /// </summary>
        public void EquipPrimaryWeapon()
        {
            if(_weaponSwapper == null)
            {
                _weaponSwapper = GetComponentInChildren<WeaponSwapper>();
                if(_weaponSwapper == null)
                    return;
            }
            
            if (WeaponViews==null || WeaponViews.Count < 1)
                return;

            if(WeaponViews.Count > 1)
            {
                _weaponSwapper.SheatheWeapon(WeaponViews[1]);
            }
            _weaponSwapper.DrawWeapon(WeaponViews[0]);
        }

        /// <summary>
        /// Reports the AI controller's attacking state.
        /// </summary>
        public bool IsInCombat()
        {
			return AiController.IsAttacking;
		}

		public void ShowHealth()
		{
            Health.ShowHealthBar();
		}

		/// <summary>
		/// Copies the Health component's value into the model. The unit moves toward the damage
		/// source only when it is looking, not attacking, not using a skill and not already
		/// following a target.
		/// </summary>
		public void OnReceiveDamage(Transform source)
		{
            Model.HealthPoints = Health.HealthPoints;

            if (SightLogic.IsLooking() && !AiController.IsAttacking && !IsSkillOnProgress && !MovementController.IsFollowingTarget)
			{
				Debug.Log(this.name + " -> Counterattack! Moving closer of attacker, source: " + source.gameObject.name);
                MovementController.FollowTarget(source);
			}
		}

		public void SetCharacterAsDead()
		{
        }

		/// <summary>
		/// Returns true only when an attack was started. The checks run in order: battle paused,
		/// unit dead, a non-Worker already attacking, MOVE priority, position past the z limit, or
		/// no nearest enemy. Any one of these ends with false.
		/// </summary>
		public bool OnEnemyEnterVision()
		{
			// Pause battle
			if (	_battleController.IsBattlePaused() )
			{
				return false;
			}

			if (!Health.IsAlive)
			{
				return false;
			}

			if (Model.Role != CharacterStaticModel.ERole.Worker && AiController.IsAttacking)
			{
				return false;
			}

			if (AttackPriority == EAttackPriority.MOVE)
				return false;

			// A unit at or beyond the controller's z limit never engages.
			var z_limit = CharacterController.ZAxisLimit;
			if (transform.position.z >= z_limit)
				return false;
				
			IUpdatableView updatableView = SightLogic.GetNearestEnemy(Model.Faction) as IUpdatableView;
			if (updatableView == null)
			{
				return false;
			}

			// A door is attacked only when it is the next door on this unit's path, and the unit
			// resumes moving if it had stopped.
			DoorObstacleView door = updatableView as DoorObstacleView;
			if (door != null)
			{
				DoorObstacleView doorInPath = MovementController.GetNextDoorInPath();
				if (doorInPath == null)
				{
					return false;
				}
				if (doorInPath.Model.Id != door.Model.Id)
				{
					return false;
				}

				if(!MovementController.IsOnMovement)
					MovementController.ResumeAfterAttack();
			}
			else
			{	// Only move closer if the target is not at another room. We know it's not a door, so it's a character
                // A character target is skipped when it stands in a room with fog of war enabled.
                // Otherwise patrol ends and the unit follows the target.
                RoomView targetRoom = BaseCampController.View.GetRoomViewFromWorld(updatableView.GameObject.transform.position);
				if (targetRoom != null && targetRoom.IsFogOfWarEnabled)
				{
					return false;
				}

				if (MovementController.IsPatrolling)
				{
                    EndPatrol();
                }

				// Units with the "ZombieCinematic" template engage but do not move toward the
				// target.
				if (!Model.TemplateId.Equals("ZombieCinematic"))
					MovementController.FollowTarget(updatableView.GameObject.transform);
			}

			// The target must carry an AIEntityController. Without one, no attack starts even
			// though the unit may already be following it.
			AIEntityController ctrl = updatableView.GameObject.GetComponent<AIEntityController>();
			if ( ctrl == null )
				return false;

			AiController.StartAttack(ctrl);

			return true;
		}

		/// <summary>
		/// Looks at the nearest friendly obstacle. If it is the door returned by
		/// GetNextDoorInPath(1), that door gets a "Management" action and the method returns true.
		/// Anything else returns false.
		/// </summary>
		public bool SightOnManagement()
        {
			List<ITargeteable> friends = SightLogic.GetNearestFriends(1, Model.Faction, ETargeteableType.Obstacle);
			if (friends.Count < 1)
				return false;

			IUpdatableView updatableView = friends[0] as IUpdatableView;

			ObstacleView friendlyObstacle = updatableView.GameObject.GetComponent<ObstacleView>();
			if (friendlyObstacle!=null)
			{
				DoorObstacleView doorInPath = MovementController.GetNextDoorInPath(1);
				
				if (doorInPath == null)
				{
					return false;
				}
				if (doorInPath.Model.Id != friendlyObstacle.Model.Id)
				{
					return false;
				}

				friendlyObstacle.OnAction("Management");
				
				return true;
			}
            
            return false;
        }

		/// <summary>
		/// Ignored when the unit is dead, or when it is neither attacking nor waiting for a skill
		/// projectile. Otherwise the attack goes to MovementController.
		/// </summary>
		public void OnAttack(ITargeteable target)
		{
			if(!Health.IsAlive)
				return;
			if (!AiController.IsAttacking && !AiController.isSkillWaitingForProjectile)
			{
				return;
			}
			MovementController.OnAttack(target);
		}

		/// <summary>
		/// Stops movement and then looks for a new enemy at once. If one is engaged under ATTACK
		/// priority the method ends; otherwise the unit either returns to patrol after a delay or
		/// resumes its path.
		/// </summary>
		public void OnResumeAttack()
		{
			if (!Health.IsAlive)
				return;

			MovementController.Stop(false);
			if (OnEnemyEnterVision() && AttackPriority == EAttackPriority.ATTACK )
				return;

			if (MovementController.MustPatrol)
			{
                StartCoroutine(WaitAndStartPatrol());
            }
			else
			{
				MovementController.ResumeAfterAttack();
			}
        }

		/// <summary>
		/// Waits a random 0 to 0.5 seconds so that units do not start patrolling all at once. The
		/// unit must still be alive and not attacking after the wait before the patrol starts.
		/// </summary>
		IEnumerator WaitAndStartPatrol()
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f));

			if (!Health.IsAlive)
				yield break;

			if (AiController.IsAttacking)
				yield break;

			StartPatrol();
		}

		public void SetRoomTargeting(int x, int y)
		{
			RoomTargetingXIndex = x;
			RoomTargetingYIndex = y;
		}

		/// <summary>
		/// The unit's slot is its index in the room's Characters list. Slots are spread across the
		/// room width: a room at X=4 with Width 3 and 2 slots gives a step of 1.5, so index 1 lands
		/// at (4+1.5) times the sector width. Before the guided tutorial is finished, the step is
		/// fixed at 1. It returns Vector3.zero when there is no room or the unit is not in the
		/// list.
		/// </summary>
		public Vector3 GetAssignedPosition()
		{
			RoomModel assignedRoom = Model.AssignedRoom;
			if (assignedRoom == null)
				return Vector3.zero;

			var charactersList = assignedRoom.Characters;
			for (int i = 0; i < charactersList.Count; i++)
			{
				Character current = charactersList[i];
				if (current.Id.Equals(Model.Id) && assignedRoom != null)
				{
					RoomGridX = assignedRoom.X;
					RoomGridY = assignedRoom.Y;

					var slots = assignedRoom.CharactersSlotsCount;
					// Mathf.Max keeps the divisor at least 1 when a room reports zero slots.
					var spawnPerIndex = (float)assignedRoom.Width / Mathf.Max(1,slots);
					if (!_tutorialSystem.IsTutorialGuidedFinished)
						spawnPerIndex = 1;
					float xAxis = (assignedRoom.X + (i * spawnPerIndex)) * PathfinderController.SectorDimensions.x;
					float yAxis = assignedRoom.Y * PathfinderController.SectorDimensions.y + PathfinderController.NodeYAxisOffset;

					Vector3 assignedPosition = new Vector3(xAxis, yAxis, PathfinderController.NodeZDepth);
					return assignedPosition;
				}
			}
			return Vector3.zero;
		}

        /// <summary>
        /// Starts a patrol only when a route exists and the unit is not already patrolling, so
        /// calling it again does nothing.
        /// </summary>
        public void StartPatrol()
        {
            List<Vector3> route = GetRoomPatrolPoints();
            if (route.Count > 0 && !MovementController.IsPatrolling)
            {
				MovementController.SetAsPatrolling();
                AiController.RunPatrol(route);
            }
        }

        public void EndPatrol()
        {
			MovementController.EndPatrol();
			AiController.EndPatrol();
        }

		/// <summary>
		/// Builds the base route from two points: one past the room's last sector on the right,
		/// offset by PatrolOffsetNearDoors, and one the same offset left of its first sector. Both
		/// sit at NodeZDepth - 1. The route is empty when there is no assigned room or the unit is
		/// not a fighter there (index -1).
		/// </summary>
		List<Vector3> GetRoomPatrolPoints()
		{
			List<Vector3> route = new List<Vector3>();

			RoomModel assignedRoom = Model.AssignedRoom;
			if (assignedRoom == null)
				return route;

			int fighterIndex = assignedRoom.GetFighterIndex(Model);
			if (fighterIndex == -1)
				return route;

			
			// Initial fighter patrol point
			float nodeX = (assignedRoom.X + assignedRoom.Width - 1) * PathfinderController.SectorDimensions.x + CharacterController.PatrolOffsetNearDoors;
			float nodeY = assignedRoom.Y * PathfinderController.SectorDimensions.y + PathfinderController.NodeYAxisOffset;
			route.Add(new Vector3(nodeX, nodeY, PathfinderController.NodeZDepth - 1));

			// Second fighter patrol point
			float fighter2NodeX = assignedRoom.X * PathfinderController.SectorDimensions.x - CharacterController.PatrolOffsetNearDoors;
			route.Add(new Vector3(fighter2NodeX, nodeY, PathfinderController.NodeZDepth - 1));


			// Only fighters strictly between the first and last get their own column point,
			// inserted at 0 and 2, giving [own, right, own, left]. For example, fighter 1 of 3 in
			// a room at X=2 patrols via x = 3 sectors, at depth NodeZDepth.
			if ( fighterIndex > 0 && fighterIndex < Model.AssignedRoom.FightersCount - 1 )
			{
				float fighterNodeX = (assignedRoom.X + fighterIndex) * PathfinderController.SectorDimensions.x;
				route.Insert(0, new Vector3(fighterNodeX, nodeY, PathfinderController.NodeZDepth - 1 + (fighterIndex * 1f)));
				route.Insert(2, new Vector3(fighterNodeX, nodeY, PathfinderController.NodeZDepth - 1 + (fighterIndex * 1f)));
			}	

           return route;

		}

        public void SetPriorityToAttack()
        {
            AttackPriority = EAttackPriority.ATTACK;
		}

        public void SetPriorityToMove()
        {
            AttackPriority = EAttackPriority.MOVE;
        }

		/// <summary>
		/// A stun turns off sight, movement and attacking and sets the StunToggle animator flag.
		/// BoostedMovement only recalculates speed, and Weakness does nothing here.
		/// </summary>
		public void OnStatusGiven(StatusEffectLogic.EState state)
        {
			Debug.Log(this.name + ": OnStatusGiven -> " + state.ToString());
			switch (state)
			{
				case StatusEffectLogic.EState.Stunned:
					SightLogic.ToggleLooking(false);
					MovementController.ToggleMovementLogic(false, false);
					AiController.ToggleAttack(false);
					MovementController.Locomotion.animator.SetBool("StunToggle",true);
					break;
				case StatusEffectLogic.EState.Weakness:
					break;
				case StatusEffectLogic.EState.BoostedMovement:
					MovementController.RefreshMovementSpeed();
					break;
			}
		}

		/// <summary>
		/// Ignored for dead units, so a stun that ends after death does not revive behaviour.
		/// Ending a stun re-enables sight and movement, then resets the AI and sets its patrol up
		/// again.
		/// </summary>
		public void OnStatusRemoved(StatusEffectLogic.EState state)
        {
			Debug.Log(this.name + ": OnStatusRemoved -> " + state.ToString());
			if (Health.IsAlive)
			{
				switch (state)
				{
					case StatusEffectLogic.EState.Stunned:
						SightLogic.ToggleLooking(true);
						MovementController.ToggleMovementLogic(true, true);
						AiController.Clean();
						AiController.ConfigurePatrol();
						MovementController.Locomotion.animator.SetBool("StunToggle", false);

						break;
					case StatusEffectLogic.EState.Weakness:
						break;
					case StatusEffectLogic.EState.BoostedMovement:
						MovementController.RefreshMovementSpeed();
						break;
				}
			}
				
		}

		/// <summary>
		/// Paints every IColorable under this object with the ally or enemy colour, initializing
		/// each one first.
		/// </summary>
		void UpdateFactionVisuals()
		{
			Color color = Faction == _playerFaction ? allyFactionColor : enemyFactionColor;
			IColorable[] colorables = GetComponentsInChildren<IColorable>();
			foreach(IColorable colorable in colorables)
			{
				colorable.Initialize();
				colorable.Paint(color);
			}
		}

		/// <summary>
		/// Visibility also turns sight on or off, so an invisible unit stops noticing enemies.
		/// </summary>
		public void MakeVisible()
		{
			IsVisible = true;
			SightLogic.ToggleLooking(true);
		}

		public void MakeInvisible()
		{
			IsVisible = false;
			SightLogic.ToggleLooking(false);
		}

		/// <summary>
		/// Runs at most once per Show, guarded by Model.IsDead. It ends any patrol, zeroes health,
		/// disables the skill, informs the battle controller, turns off sight and the core
		/// collider, cancels status effects, and then starts the death animation.
		/// </summary>
		public void Kill()
		{
			if ( Model.IsDead)
			{
				Debug.LogWarning(this.name + " is set as already dead!");
				return;
			}
			MovementController.EndPatrol();
			Model.IsDead = true;
			Model.HealthPoints = 0;
			if (Model.Skill!=null)
			{	Model.Skill.OnSkillDisabled.Invoke(); }

			_battleController.OnCharacterDead(Model.Id);
	
			SightLogic.ToggleLooking(false);
			
			CoreCollider.enabled = false;
			StatusEffect.CancelAllStatus();
            
			MovementController.OnDeath();
			AiController.OnDeath();
			MovementController.Locomotion.animator.SetTrigger("Dead");
		}

		/// <summary>
		/// Holds a single skill callback; setting a new one replaces the old. Clean clears it.
		/// </summary>
		public void SetOnSkillTrigger(Action onSkill)
		{
			_onSkillTrigger = onSkill;
		}

		public void CleanOnSkillTrigger()
		{
			_onSkillTrigger = null;
		}

		/// <summary>
		/// Does nothing when no callback has been set.
		/// </summary>
		public void OnSkillTrigger()
		{
			if (_onSkillTrigger != null)
			{
				_onSkillTrigger();
			}
		}

		/// <summary>
		/// Each number comes from the pool and returns itself to the pool when it stops. Damage
		/// above zero shows as a floored number in the faction's colour; zero or less shows the
		/// localized "blocked" text instead. The sight check runs again afterwards.
		/// </summary>
		void OnDamagaReceivedEvent(IMessageBusEvent eventData)
		{
			var data = eventData as Health.DamagedEvent;

			GameObject numberObject = _numberDisplayerPool.Provide();
			DamageNumberDisplayer displayer = numberObject.GetComponent<DamageNumberDisplayer>();

			displayer.Prefix = string.Empty;
			displayer.OnStopAction = () => { _numberDisplayerPool.Free(displayer.gameObject); };

			if (data.Damage > 0f)
			{
				displayer.Color = Faction == _playerFaction ? _colorLibrary.GetAssociatedColor("allied_damage") : _colorLibrary.GetAssociatedColor("enemmy_damage");
				displayer.Number = Mathf.FloorToInt(data.Damage);
			}
			else
			{
				displayer.Message = LocalizationSystem.Localize("UI_BLOCKED", LocalizationSystem.ECategory.UI);
				displayer.Color = _colorLibrary.GetAssociatedColor("blocked_damage");				
			}

			displayer.Play(transform.position + Vector3.up);
			SightLogic.CheckSight();
		}

		/// <summary>
		/// A heal is capped at the missing health. With capacity 100 and 92 health points, a heal
		/// of 20 shows "+8" and raises the model to 100. Nothing is shown, and health does not
		/// change, when the unit is already full.
		/// </summary>
		void OnHealReceivedEvent(IMessageBusEvent eventData)
		{
			Health.HealedEvent data = eventData as Health.HealedEvent;
			int balance = (int)Model.HealthPointsCapacity - Mathf.FloorToInt(Model.HealthPoints);
			int heal = Mathf.FloorToInt(Mathf.Min(data.HealAmount, balance));

			if (heal > 0)
			{
				GameObject numberObject = _numberDisplayerPool.Provide();
				DamageNumberDisplayer displayer = numberObject.GetComponent<DamageNumberDisplayer>();

				displayer.Prefix = "+";
				displayer.Number = heal;
				displayer.Color = _colorLibrary.GetAssociatedColor("allied_heal");
				displayer.OnStopAction = () =>
				{
					_numberDisplayerPool.Free(displayer.gameObject);
				};
				displayer.Play(transform.position + Vector3.up);
				Model.HealthPoints += heal;
			}
		}

		/// <summary>
		/// Any event that is not a DeathEvent is ignored. Otherwise this leads to Kill, which has
		/// its own guard against running twice.
		/// </summary>
		void OnDeathEvent(IMessageBusEvent eventData)
		{
			var data = eventData as Health.DeathEvent;
			if(data == null)
				return;
			Kill();
		}

		/// <summary>
		/// Starts the current animator state at a random normalized time so copies of the unit are
		/// out of phase. It uses the MovementController that Show assigns.
		/// </summary>
		void Start()
		{	
			Animator animator = MovementController.Locomotion.animator;
			AnimatorStateInfo currentAnimator = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play(currentAnimator.fullPathHash,-1, UnityEngine.Random.value);
		}

	}

}
