/*
 * Tracks the targeteable objects inside this object's trigger collider that pass a faction filter,
 * and answers queries about them. Unity trigger callbacks add a target on entry if it is new and
 * valid, and drop it on exit. Each change posts an enter or leave event on the tracker's own
 * message bus. Initialize caches the box or sphere collider and the owning targeteable, and
 * creates the list that triggers and queries use, so it must run first; Start calls it, and repeat
 * calls return at once. Range reads and resizes the collider, and the pivot shifts it along local
 * x.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay
{
    public class TargetTracker : MonoBehaviour, IInitializable, IEnumerable<ITargeteable>
    {
        /// <summary>
        /// Where the tracker sits along the collider's local x axis, applied by RepositionCollider.
        /// </summary>
        public enum EPivot 
        {
            Left, Center, Right,
        }

        /// <summary>
        /// Which targets are accepted. None accepts nothing, because both validity checks return
        /// false for it.
        /// </summary>
        public enum EFilter 
        {
            None,
            Allies,
            Enemies,
            Defenses,
            
        }

        public class TargetEnterTrackingAreaEvent : IMessageBusEvent
        {
            public ITargeteable Target { get; private set; }

            public TargetEnterTrackingAreaEvent(ITargeteable target)
            {
                Target = target;
            }
        }

        public class TargetLeaveTrackingAreaEvent : IMessageBusEvent
        {
            public ITargeteable Target { get; private set; }

            public TargetLeaveTrackingAreaEvent(ITargeteable target)
            {
                Target = target;
            }
        }

        /// <summary>
        /// Created in Initialize when not already set. Listeners subscribe here for enter and leave
        /// events.
        /// </summary>
        public IMessageBus MessageBus { get; private set; }

        public EFilter filter;
        public EPivot pivot = EPivot.Center;
        
        [Inject]
        private FactionsSystem _factionsSystem;
        
        /// <summary>
        /// Stays null until Initialize runs, and the trigger callbacks and queries dereference it.
        /// </summary>
        private List<ITargeteable> _targets;
        
        private Collider _collider;
        private BoxCollider _boxCollider;
        private SphereCollider _sphereCollider;
        
        /// <summary>
        /// Found in this object or its parents. Its faction is compared against each target's
        /// faction.
        /// </summary>
        private ITargeteable _owner;
    
        private bool _isInitialized;

        /// <summary>
        /// These two factions are used only when no owning ITargeteable was found.
        /// </summary>
        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject(Id = "rival")] private Faction _enemyFaction;

        public float Range
        {
            get
            {
                // A box gives its half-diagonal: size (2,2,2) yields sqrt(3), about 1.73. With
                // neither collider cached, as before Initialize, the result is 0.
                if (_boxCollider != null)
                {
                    return (_boxCollider.size / 2f).magnitude;
                }
                
                if (_sphereCollider != null)
                {
                    return _sphereCollider.radius;
                }

                return 0f;
            }

            set
            {
                // Force normalization to avoid scaling issues
                if (_boxCollider != null)
                {
                    // The box keeps its proportions but gets a full diagonal of 2×value, so
                    // reading Range afterwards returns value. Example: size (2,2,2) with value 3
                    // becomes about (3.46,3.46,3.46), whose half-diagonal is 3. A zero-size box
                    // stays zero.
                    Vector3 normalized = _boxCollider.size.normalized;
                    _boxCollider.size = normalized * (value * 2f);
                }
                
                if (_sphereCollider != null)
                {
                    _sphereCollider.radius = value;
                }
                
                // Runs after resizing because the Left and Right offsets depend on the new Range.
                RepositionCollider(pivot);
            }
        }
        
        public bool IsInitialized
        {
            get { return _isInitialized; }
        }
        
        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }
            
            // Set before any other work, so a later call from Start after a manual call does
            // nothing.
            _isInitialized = true;

            _collider = GetComponent<Collider>();
            _boxCollider = _collider as BoxCollider;
            _sphereCollider = _collider as SphereCollider;

            _owner = GetComponentInParent<ITargeteable>();

            if (_targets == null)
            {
                _targets = new List<ITargeteable>();
            }
            else
            {
                _targets.Clear();
            }

            if (MessageBus == null)
            {
                MessageBus = new MessageBus();
            }
        }

        public void Clear()
        {
            if (_targets != null)
            {
                _targets.Clear();
            }
        }

        public void ForceCheckTargets()
        {            
            // Always queries a sphere of radius Range around the transform, on the Characters
            // layer only, whatever the collider's shape or pivot offset. Each hit goes through
            // OnTriggerEnter, so duplicates are ignored, filtering applies and events are posted
            // as usual.
            Collider[] overlapped = Physics.OverlapSphere(transform.position, Range, 
                LayerMask.GetMask("Characters"));
            
            foreach (Collider overlap in overlapped)
            {
                OnTriggerEnter(overlap);
            }
        }

        public ITargeteable GetClosestTarget()
        {
            return GetClosestTarget(transform.position);
        }

        /// <summary>
        /// Linear scan. Only a strictly closer target replaces the current one, so ties keep the
        /// first found. Returns null when nothing is tracked.
        /// </summary>
        public ITargeteable GetClosestTarget(Vector3 position)
        {
            float distance = float.MaxValue;
            ITargeteable result = null;
                
            foreach (ITargeteable target in _targets)
            {
                float targetDistance = Vector3.Distance(position, target.Position);
    
                if (targetDistance >= distance)
                {
                    continue;
                }
    
                distance = targetDistance;
                result = target;
            }

            return result;
        }
        
        /// <summary>
        /// Measures from the tracker's position, not from the collider centre, uses a strict
        /// less-than, and returns a new list.
        /// </summary>
        public List<ITargeteable> GetTargetsInRange(float range)
        {
            List<ITargeteable> targets = new List<ITargeteable>();
                
            foreach (ITargeteable target in _targets)
            {
                float targetDistance = Vector3.Distance(transform.position, target.Position);
    
                if (targetDistance < range)
                {
                    targets.Add(target);
                }
            }
    
            return targets;
        }
        
        public List<ITargeteable> GetTargetsInRange()
        {
            // Returns a copy, so callers can change it or keep it while triggers modify the
            // tracked set.
            List<ITargeteable> targets = new List<ITargeteable>(_targets);
            return targets;
        }
        
        // Check if the given target is a valid one respecting the tracker's filter mechanism
        private bool IsValidTarget(ITargeteable target)
        {
            // The warning is logged on every check while no owner exists.
            if (_owner == null)
            {
                Debug.LogWarning("Target Tracker is not owned by an ITargetable. Falling back to using player and enemy faction");
                return IsValidTargetFallback(target);
            }
            
            switch (filter)
            {
                case EFilter.Allies:
                    // Ally if they are the same faction, or if the faction is an ally
                    return _factionsSystem.IsFriend(target.Faction, _owner.Faction); 
                case EFilter.Enemies:
                    // Enemy if their faction is an enemy
                    return _factionsSystem.IsEnemy(target.Faction, _owner.Faction);
                case EFilter.Defenses:
                    // Enemy improvement only
                    RoomImprovementView improvement = target as RoomImprovementView;
                    return improvement != null && _factionsSystem.IsEnemy(improvement.Faction, _owner.Faction);
                default:
                    // Neither an ally nor an enemy
                    return false;
            }
        }

        private bool IsValidTargetFallback(ITargeteable target)
        {
            switch (filter)
            {
                case EFilter.Allies:
                    // Ally if it belongs to the player faction
                    return target.Faction == _playerFaction;
                case EFilter.Enemies:
                    // Enemy if it belongs to the rival faction
                    return target.Faction == _enemyFaction;
                case EFilter.Defenses:
                    // Enemy improvement only
                    RoomImprovementView improvement = target as RoomImprovementView;
                    return improvement != null && target.Faction == _enemyFaction;
                default:
                    // Neither an ally nor an enemy
                    return false;
            }
        }

        /// <summary>
        /// Left moves the centre by +Range/2 and Right by −Range/2 on local x. With Range 4, Left
        /// puts the centre at (2,0,0).
        /// </summary>
        private void RepositionCollider(EPivot pivot)
        {
            Vector3 center = Vector3.zero;
            switch (pivot)
            {
                case EPivot.Center:
                    center = Vector3.zero;
                    break;
                case EPivot.Left:
                    center = new Vector3(Range / 2f, 0f, 0f);
                    break;
                case EPivot.Right:
                    center = new Vector3(-Range / 2f, 0f, 0f);
                    break;
            }

            if (_boxCollider != null)
            {
                _boxCollider.center = center;
            }
            else if (_sphereCollider)
            {
                _sphereCollider.center = center;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Searches the collider's own object and its children first, then its parents.
            ITargeteable target = other.GetComponentInChildren<ITargeteable>();
            if (target == null)
            {
                target = other.GetComponentInParent<ITargeteable>();
                if (target == null)
                {
                    return;
                }
            }

            // The Contains check keeps each target listed once, even with several colliders or
            // repeated ForceCheckTargets calls. Validity is checked only on entry, so a listed
            // target stays listed if its faction changes.
            if (!_targets.Contains(target) && IsValidTarget(target))
            {
                _targets.Add(target);
                MessageBus.Notify<TargetEnterTrackingAreaEvent>(new TargetEnterTrackingAreaEvent(target));
            }
        }
        
        private void OnTriggerExit(Collider other)
        {
            ITargeteable target = other.GetComponentInChildren<ITargeteable>();
            if (target == null)
            {
                target = other.GetComponentInParent<ITargeteable>();
                if (target == null)return;
            }
            
            // Exit applies no filter and removes only listed targets. A target with several
            // colliders is dropped as soon as any one of them leaves.
            if (_targets.Contains(target))
            {
                _targets.Remove(target);
                MessageBus.Notify<TargetLeaveTrackingAreaEvent>(new TargetLeaveTrackingAreaEvent(target));
            }
        }

        private void Start()
        {
            Initialize();
        }
        
        protected void OnDrawGizmos()
        {
        }

        #region IEnumerable implementation

        /// <summary>
        /// Enumerates the live list, so changing it during enumeration throws. GetTargetsInRange()
        /// gives a copy.
        /// </summary>
        public IEnumerator<ITargeteable> GetEnumerator()
        {
            return _targets.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _targets.GetEnumerator();
        }

        #endregion
    }
}
