/*
 * Flies a pooled projectile from the model's origin to its target with DOTween, on either a
 * straight or an arcing path, while turning it to face the target. When the movement tween
 * completes, or when Update sees a straight shot reach the target's x and z, it applies point or
 * area damage and any status. It then clears the source AI's waiting flag and returns the view to
 * ProjectilesController. An attack sound is chosen at launch from the source's type and weapon.
 * Clean kills the tweens so a reused view starts fresh.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.Projectiles;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Projectiles;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using DG.Tweening;
using UnityEngine;
using Zenject;
using AudioSystem = Zaltanix.Core.Game.Audio.AudioSystem;

namespace Zaltanix.Zombies.Views.Projectiles
{
    public class ProjectileView : View<Projectile>
    {
        /// <summary>
        /// Fallback speed, used when the model's Speed is 0.
        /// </summary>
        public float Speed;
        public EProjectileTrajectory Trajectory;
        public EProjectileHit HitType;
        /// <summary>
        /// Radius of the sphere searched for victims when HitType is AREA.
        /// </summary>
        public float AreaAttackRadius;

        private float _currentSpeed;

        [Inject] protected ProjectilesController ProjectilesController;
        [Inject] private FactionsSystem _factionsSystem;
        [Inject] private AudioSystem _audioSystem;
        [Inject] private OneShotFXSystem _fxSystem;

        /// <summary>
        /// Show creates at most one of these two, depending on Trajectory; the rotate tween is
        /// always created.
        /// </summary>
        private Tweener _moveTweener;
        private Sequence _jumpSequence;
        private Tweener _rotateTweener;
        /// <summary>
        /// Target position sampled at launch; the tweens aim at this snapshot and do not follow a
        /// moving target.
        /// </summary>
        private Vector3 oldTargetPosition;

        private Vector3 _sourcePosition;
        
        private bool _drawAreaAttack;

        protected override void Show(Projectile model)
        {
            _sourcePosition = model.pivotOrigin;

            transform.position = model.pivotOrigin;
            oldTargetPosition = model.target.Position;
            transform.LookAt(oldTargetPosition);

            // Travel time is distance over speed, e.g. a model speed of 0 and a prefab Speed of 10
            // over 20 units gives 2 s; the distance is measured to the unadjusted target position.
            _currentSpeed = model.Speed == 0 ? Speed : model.Speed;
            float distance = Vector3.Distance(model.pivotOrigin, oldTargetPosition);
            float timeToTarget = distance / _currentSpeed;

            Vector3 targetPosition;

            switch (Trajectory)
            {
                case EProjectileTrajectory.LINEAR:
                    // The straight path keeps the launch height, so the projectile flies level to
                    // the target's x and z.
                    targetPosition = model.target.Position;
                    targetPosition.y = model.pivotOrigin.y;
                    _moveTweener = transform
                        .DOMove(targetPosition, timeToTarget)
                        .SetEase(Ease.Linear)
                        .OnComplete(OnTweenComplete);

                    _moveTweener.Play();
                    break;
                case EProjectileTrajectory.PARABOLIC:
                    // The arc lands half a unit below the target point with a jump height of 1 and
                    // a single jump.
                    targetPosition = model.target.Position - (Vector3.up * 0.5f);
                    _jumpSequence = transform
                        .DOJump(targetPosition, 1f, 1, timeToTarget)
                        .SetEase(Ease.Linear)
                        .OnComplete(OnTweenComplete);

                    _jumpSequence.Play();
                    break;
                // Other trajectories get no movement tween here; only the rotation tween below
                // runs.
                default:
                    targetPosition = model.target.Position;
                    break;
            }

            // Turns toward the end point over the same duration as the flight, so it faces the
            // target on arrival.
            _rotateTweener = transform
                .DOLookAt(targetPosition, timeToTarget)
                .SetEase(Ease.Linear);

            _rotateTweener.Play();

            PlayAttackSound();

            _drawAreaAttack = false;
        }

        /// <summary>
        /// Stops all three tweens and drops their references, so a pooled view carries no running
        /// tween into its next Show.
        /// </summary>
        public override void Clean()
        {
            _moveTweener.Kill();
            _moveTweener = null;

            _rotateTweener.Kill();
            _rotateTweener = null;

            _jumpSequence.Kill();
            _jumpSequence = null;

            base.Clean();
        }

        /// <summary>
        /// Damage is applied before the source's AI is released from waiting for this projectile;
        /// the view is freed last.
        /// </summary>
        private void OnTweenComplete()
        {
            ApplyDamage();
            if (Model.sourceLogic.AiController.isSkillWaitingForProjectile == true)
            {
                Model.sourceLogic.AiController.isSkillWaitingForProjectile = false;
            }
            ProjectilesController.FreeView(this);
        }

        private void ApplyDamage()
        {
            switch (HitType)
            {
                case EProjectileHit.POINT:
                    ApplyPointDamage();
                    break;
                case EProjectileHit.AREA:
                    ApplyAreaDamage();
                    break;
            }
        }

        /// <summary>
        /// Damages only when the target's Health exists and its GameObject is active in the
        /// hierarchy; the status is applied only when it is not None, and a warning is logged
        /// otherwise.
        /// </summary>
        private void ApplyPointDamage()
        {
            Health health = Model.target.Health;
            if (health != null && health.gameObject.activeInHierarchy)
            {
                health.ApplyDamage(Model.sourceLogic, Model.damage);
                if (Model.Status != StatusEffectLogic.EState.None)
                {
                    Model.target.StatusEffect.Apply(
                        Model.Status,
                        Model.StatusDuration);
                }
            }
            else
            {
                Debug.LogWarning("Trying to apply damage to an invalid component with projectile: " + name);
            }
        }

        /// <summary>
        /// Searches the model's layers around the projectile's landing position and hits only
        /// targets whose faction is an enemy of the owner faction. The explosion FX and sound play
        /// even when nothing is hit.
        /// </summary>
        private void ApplyAreaDamage()
        {
            var detections = Physics.OverlapSphere(
                transform.position,
                AreaAttackRadius,
                Model.LayersToCheck);

            for (int index = 0; index < detections.Length; index++)
            {
                ITargeteable targeteable = detections[index].GetComponent<ITargeteable>();
                if (_factionsSystem.IsEnemy(targeteable.Faction, Model.OwnerFaction))
                {
                    if (targeteable.Health != null && targeteable.Health.gameObject.activeInHierarchy)
                    {
                        targeteable.Health.ApplyDamage(Model.sourceLogic, Model.damage);
                        if (Model.Status != StatusEffectLogic.EState.None)
                        {
                            targeteable.StatusEffect.Apply(
                                Model.Status,
                                Model.StatusDuration);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("Trying to apply damage to an invalid component with projectile: " + name);
                    }
                }
            }

            // FX
            _fxSystem.Play("grenade_explosion", transform.position);
            
            // SFX
            int index2 = UnityEngine.Random.Range(1, 3);
            _audioSystem.Play("grenade_explosion_" + index2);
        }

        /// <summary>
        /// Covers straight shots whose x and z exactly match the target's current position, which
        /// can end the flight before the move tween completes; height is ignored because the
        /// straight path is level.
        /// </summary>
        private void Update()
        {
            if (Model == null)
            {
                return;
            }

            if (Trajectory == EProjectileTrajectory.LINEAR &&
                Model.target.Position.x == transform.position.x &&
                Model.target.Position.z == transform.position.z)
            {
                OnTweenComplete();
            }
        }
        
        /// <summary>
        /// Only character and room-improvement sources play a sound; any other source type plays
        /// nothing.
        /// </summary>
        public void PlayAttackSound()
        { 
            switch (Model.sourceLogic.TargeteableType)
            {
                case ETargeteableType.Character:
                    CharacterView characterView = Model.sourceLogic as CharacterView;
                    if (characterView != null)
                    {
                        PlayCharacterAttackSound(characterView);
                    }
                    break;

                case ETargeteableType.RoomImprovement:
                    RoomImprovementView improvementView = Model.sourceLogic as RoomImprovementView;
                    if (improvementView != null)
                    {
                        PlayImprovementAttackSound(improvementView);
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps the weapon name to a sound family and picks a variant; Random.Range(1, 4) gives 1
        /// to 3, e.g. "Shotgun_Attack2". Zombie melee and the "none" weapon use only variants 1 and
        /// 2, and unlisted weapons pass an empty name to the audio system.
        /// </summary>
        public void PlayCharacterAttackSound(CharacterView character)
        {
            if (character == null)
            {
                return;
            }
            
            string sound;
            int index;

            switch (character.Model.WeaponType)
            {
                case "pitchfork":
                case "shield":
                case "baton":
                case "pipeline":
                case "bat":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "CCBig_Attack" + index;
                    break;

                case "shotgun":
                case "shotgun02":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "Shotgun_Attack" + index;
                    break;

                case "uzi":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "SMG_Attack" + index;
                    break;

                case "hockey_stick":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "CCSmall_Attack" + index;
                    break;
                      
                case "handgun":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "Gun_Attack" + index;
                    break;
                    
                case "beretta":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "Gun_Attack" + index;
                    break;
                    
                case "desert_eagle":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "Gun_Attack" + index;
                    break;
                    
                case "sniper_rifle":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "Gun_Attack" + index;
                    break;
                
                case "zombie_melee":
                    index = UnityEngine.Random.Range(1, 3);
                    sound = "Zombie_Attack" + index;
                    break;
                    
                case "syringe":
                    index = UnityEngine.Random.Range(1, 4);
                    sound = "throwable_attack_" + index;
                    break;

                default:
                    if (character.Model.WeaponType == "none")
                    {
                        index = UnityEngine.Random.Range(1, 3);
                        sound = "Zombie_Attack" + index;
                    }
                    else
                    {
                        sound = string.Empty;
                    }

                    break;
            }
            
            _audioSystem.Play(sound);
        }
        
        /// <summary>
        /// Checks the improvement types in order: machine gun, then cannon, then grenade launcher,
        /// which has a single fixed sound; any other improvement passes an empty name.
        /// </summary>
        public void PlayImprovementAttackSound(RoomImprovementView improvement)
        {
            if (improvement == null)
            {
                return;
            }
            
            string sound = string.Empty;

            // Different sound based on improvement
            if (improvement is MachinegunImprovementView)
            {
                int index = UnityEngine.Random.Range(1, 4);
                sound = "SMG_Attack" + index;
            }
            else if (improvement is CannonImprovementView)
            {
                int index = UnityEngine.Random.Range(1, 4);
                sound = "Shotgun_Attack" + index;
            }
            else if (improvement is GrenadeLauncherImprovementView)
            {
                sound = "GrenadeLauncher_Attack1";
            }
            else
            {
                sound = string.Empty;
            }

            _audioSystem.Play(sound);
        }
    }
}
