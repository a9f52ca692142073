/*
 * Runs a timed attack cycle against one Health target. Initialize stores the damage, the attack
 * period and the start/end callbacks, then at the end of the frame scales the animator so the
 * attack clips fit one period. StartAttackCycle locks a target, stretches the box trigger to the
 * attack range and enters pre-attack. When the trigger touches that target's collider, the state
 * becomes attacking and the start callback fires. FixedUpdate then repeats the start callback
 * every period while the target lives and looping is on; otherwise FinishAttackCycle clears all
 * state and calls the end callback.
 */
using System;
using Zaltanix.Core.Game.UI.Bars;
using Zaltanix.Rts.Extensions;
using Zaltanix.Zombies.Controllers.Leaderboards;
using Zaltanix.Zombies.Controllers.Projectiles;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Model.Skills.Projectiles;
using Zaltanix.Zombies.Services.Messaging.Events.Skills;
using Zaltanix.Zombies.Utils.Anim;
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;
using Zenject;

public class AttackActionLogic : MonoBehaviour
{
    [Inject]
    private ProjectilesController _projectilesController;
    
    public Transform ProjectilePivot;

    private float _damage;
    private int _weaponPivotIdx;

    private float _attackTimer;
    /// <summary>
    /// Seconds added up in FixedUpdate since attacking began or since the last repeat, compared
    /// against _attackTimer to decide when the next attack fires.
    /// </summary>
    private float _dpsWatcher;
    private Animator _animator;

    private Action<Transform> _onStartAttack;
    private Action _onEndAttack;

    
    
    /// <summary>
    /// When set, trigger events go only to this callback and the pre-attack target check is skipped
    /// entirely.
    /// </summary>
    private Action<Collider> _onTrigger;

    private bool _enableAttackLoop;

    private BoxCollider _collider;

    public ITargeteable Owner { get; private set; }
    /// <summary>
    /// The current target; non-null means a cycle owns a target, and StartAttackCycle refuses any
    /// new one until FinishAttackCycle clears it.
    /// </summary>
    public Health Health { get; private set; }
    public bool IsPreAttacking { get; private set; }
    public bool IsAttacking { get; private set; }
    public bool OnAttackCycle => IsPreAttacking || IsAttacking;
    public bool IsAttackEnabled { get; private set; }

    private Faction _faction;
    private int _layerMasksToCheck;
    private string _projectileType;

    [HideInInspector]
    public bool IsSkillWaitingForProjectile;
    
    [HideInInspector]
    public bool IsSkillWaitingForAttackCycle;

    public void Initialize(
        ITargeteable owner,
        float modelAttackPerSecs,
        float damage,
        string projectileType,
        int layersToCheck,
        Faction faction,
        Action<Transform> onStartAttack,
        Action onEndAttack,
        Animator animator=null)
    {
        Owner = owner;
        _damage = damage;
        _projectileType = projectileType;
        _weaponPivotIdx = 0;
        // The value passed as modelAttackPerSecs is used as the number of seconds between attacks,
        // both by FixedUpdate and by the animator speed calculation.
        _attackTimer = modelAttackPerSecs;
        _collider = GetComponent<BoxCollider>();
        _onStartAttack = onStartAttack;
        _onEndAttack = onEndAttack;

        _dpsWatcher = 0f;

        IsAttacking = false;
        IsPreAttacking = false;
        _collider.enabled = false;

        _faction = faction;
        _layerMasksToCheck = layersToCheck;

        // Animator setup waits for the end of the frame, so _animator stays null until then and
        // the animator calls in FinishAttackCycle and FixedUpdate are skipped meanwhile.
        StartCoroutine(InitializeAnimatorRoutine(animator));
        IsAttackEnabled = true;
    }

    private System.Collections.IEnumerator InitializeAnimatorRoutine(Animator animator)
    {
        yield return new WaitForEndOfFrame();
        
        if (animator != null)
        {
            float clipTime = 0;
            var ctrl = animator.runtimeAnimatorController;
            for (int i = 0; i < ctrl.animationClips.Length; i++)
            {
                // Name matching is case-sensitive; lengths of clips matching either string are
                // summed.
                if (ctrl.animationClips[i].name.Contains("Pre-attack"))
                {
                    clipTime += ctrl.animationClips[i].length;
                }

                if (ctrl.animationClips[i].name.Contains("Attack"))
                {
                    clipTime += ctrl.animationClips[i].length;
                }
            }
            
            // Scales the summed clip length to one period, e.g. a 0.5s "Pre-attack" clip and a
            // 1.0s "Attack" clip with a 3s period give speed 1.5 / 3 = 0.5.
            var speed = clipTime / _attackTimer;

            animator.SetFloat("AttackSpeed", speed);
            animator.SetFloat("PreAttackSpeed", speed);
            animator.SetBool("AttackToggle", false);
            animator.SetBool("StunToggle", false);
            animator.SetBool("SkillToggle", false);
            _animator = animator;
        }
    }

    public void SerAnimator(Animator animator)
    {
        StartCoroutine(InitializeAnimatorRoutine(animator));
    }

    public void ToggleAttackLogic(bool toggle)
    {
        // Disabling while enabled ends any active cycle without the end callback; enabling only
        // sets the flag.
        if (IsAttackEnabled && !toggle)
            FinishAttackCycle(false);

        IsAttackEnabled = toggle;
    }

    public void SetAttackCollider(float attackRange, Action<Collider> onTrigger = null)
    {
        _collider.enabled = true;
        var size = _collider.size;
        // Extends the box along local z from -0.5 to attackRange, e.g. range 2 gives size 2.5 and
        // centre 0.75.
        size.z = attackRange + 0.5f;
        _collider.size = size;
        var center = _collider.center;
        center.z = (attackRange * 0.5f) - 0.25f;
        _collider.center = center;

        // Passing no callback clears any earlier one, which restores the pre-attack target check.
        _onTrigger = onTrigger;
    }
    
    public void StartAttackCycle(Health healthLogic, float attackRange, bool loopCycle=true)
    {
        if (!IsAttackEnabled)
            return;

        if (Health != null)
        {
            // An existing target is kept: a different one only logs a warning, and the same one is
            // a no-op that does not restart the cycle.
            if (Health != healthLogic)
                Debug.LogWarning("Attacking " + healthLogic.gameObject.name + " while another one is a target! " + Health.gameObject.name);

            return;
        }

        // Called without a callback, so _onTrigger is cleared for this cycle.
        SetAttackCollider(attackRange);
        _enableAttackLoop = loopCycle;
        Health = healthLogic;
        IsPreAttacking = true;
        IsAttacking = false;

        _dpsWatcher = 0f;

    }

    public void AttackStartAction()
    {
    }

    public void AttackTarget(Transform t)
    {
        
    }
    
    public void FinishAttackCycle(bool onEndAttack = true)
    {
        IsPreAttacking = false;
        Health = null;
        IsAttacking = false;
        _dpsWatcher = 0f;
        _collider.enabled = false;
        _weaponPivotIdx = 0;
        IsSkillWaitingForProjectile = false;
        IsSkillWaitingForAttackCycle = false;
        
        if (_animator != null)
        {
            _animator.SetBool("AttackToggle", false);
        }

        // Callers pass false when the end callback must not fire, as ToggleAttackLogic does.
        if (onEndAttack)
        {
            _onEndAttack();
            // The log line expects this object to have both a parent and a grandparent.
            Debug.Log(transform.parent.parent.name + ": Attack finished");
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_onTrigger != null)
        {
            _onTrigger(other);
            return;
        }
        
        OnPreattackCheck(other);
    }

    /// <summary>
    /// Stay repeats the check each physics step, so a target already inside the box when the cycle
    /// starts is still detected.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (_onTrigger != null)
        {
            _onTrigger(other);
            return;
        }
        
        OnPreattackCheck(other);
    }

    private void OnPreattackCheck(Collider other)
    {
        if (!IsAttackEnabled)
            return;
        
        if (!IsPreAttacking)
            return;
        
        if (Health != null)
        {
            // The other collider must carry CoreColliderLogic whose BaseViewObject holds the same
            // Health as the target; any other collider is ignored.
            var critterCollider = other.GetComponent<CoreColliderLogic>();

            if (critterCollider == null)
                return;

            var critterHealth = critterCollider.BaseViewObject.GetComponent<Health>();
            
            if (critterHealth == null)
                return;
            
            if(critterHealth.transform != Health.transform)
                return;

            if (IsPreAttacking)
            {
                // A dead target ends the cycle with the end callback instead of starting the
                // attack.
                if (!Health.IsAlive)
                {
                    FinishAttackCycle();
                    return;
                }

                IsPreAttacking = false;
                IsAttacking = true;
                // The first attack fires here on contact; later ones come from FixedUpdate once
                // each period elapses.
                _onStartAttack(Health.transform);
            }
        }
    }
    
    private void FixedUpdate()
    {
        if (!IsAttackEnabled)
            return;
        if (Health != null)
        {
            if (IsPreAttacking && !Health.IsAlive)
            {
                FinishAttackCycle();
                return;
            }
            if (IsAttacking)
            {
                _dpsWatcher += Time.fixedDeltaTime;

                // With fixedDeltaTime 0.02 and a 1s period this fires after about 50 steps, then
                // the counter starts again from 0.
                if (_dpsWatcher >= _attackTimer)
                {
                    if (IsSkillWaitingForAttackCycle)
                    {
                        IsSkillWaitingForAttackCycle = false;
                    }
                    if (Health.IsAlive && _enableAttackLoop)
                    {
                        _onStartAttack(Health.transform);
                        _dpsWatcher = 0f;
                        if (_animator != null)
                            _animator.SetTrigger("Attack");
                    }
                    else
                    {
                        // Non-looping cycles end here after one period, as do cycles whose target
                        // has died.
                        FinishAttackCycle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the target and animator without invoking callbacks or disabling the collider.
    /// </summary>
    public void Clean()
    {
        IsAttacking = false;
        Health = null;
        
        _animator = null;
    }
}
