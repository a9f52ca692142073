/*
 * Tracks targetable objects inside a box trigger in front of its owner and answers queries for the
 * nearest friends or enemies. Initialize sizes the box, stores the per-state callbacks and
 * subscribes to death and per-second events. Trigger enter and exit add or remove targets, which
 * are kept in character, defence and door lists plus a list of all targets. CheckSight runs on
 * those events and once a second, and calls the battle or management callback depending on game
 * state. Clean empties the lists and unsubscribes.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Events;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using static Zaltanix.Zombies.Utils.Behaviours.Health;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zenject;

public class SightLogic : MonoBehaviour {
	
	#region PUBLIC FIELDS

    public bool printLogs;
    public ITargeteable Owner { get; private set; }
	public float RangeOfSight { get; private set; }

	public List<ITargeteable> TargetsOnRange { get; private set; }
	public List<ITargeteable> CharactersOnRange { get; private set; }
	public List<ITargeteable> DefensesOnRange { get; private set; }
	public List<ITargeteable> DoorsOnRange { get; private set; }
    /// <summary>
    /// When set, queries skip targets whose position is not inside an invisible room of the base
    /// camp view.
    /// </summary>
    public bool IgnoreTargetsOutsideRooms { get; set; }

    #endregion

    #region INJECTED FIELDS

    [Inject] public FactionsSystem FactionsSystem;
	
	[Inject]
	private IMessageBus _messageBus;
    [Inject] private StatesController _statesController;
    [Inject] private BaseCampController _baseCampController;
    [Inject] private HordeEventController _hordeEventController;

    #endregion
	
	#region PRIVATE FIELDS

	/// <summary>
	/// CheckSight does nothing until Initialize has set this.
	/// </summary>
	private bool _initialized;
	private Func<bool> _onBattleSight;
	private Func<bool> _onManagementSight;
	private int _layerMasksToCheck;
	private BoxCollider _collider;
	private bool _mustCheckSightLogic;

	#endregion
	
	#region PUBLIC METHODS

	/// <summary>
	/// Only z of the box's size and centre change; x and y keep their Inspector values. Example:
	/// range 4 and back 0.5 give size 4.5 and centre 1.5, so the box spans local z from -0.75 to
	/// 3.75.
	/// </summary>
	public void SetRangeOfSight(float rangeOfSight, float rangeOfSightBack = 0.5f)
	{
		RangeOfSight = rangeOfSight;

		if (_collider == null)
		{
			_collider = GetComponent<BoxCollider>();
		}

		var colliderSize = _collider.size;
		colliderSize.z = rangeOfSight + rangeOfSightBack;
		_collider.size = colliderSize;

		var colliderCenter = _collider.center;
		colliderCenter.z = rangeOfSight * .5f - rangeOfSightBack;
		_collider.center = colliderCenter;
		
		_mustCheckSightLogic = false;
	}

	/// <summary>
	/// Replaces the lists with new empty ones rather than clearing them, so lists obtained earlier
	/// through the properties keep their contents.
	/// </summary>
	public void ResetTargets()
	{
        TargetsOnRange = new List<ITargeteable>();
        CharactersOnRange = new List<ITargeteable>();
        DefensesOnRange = new List<ITargeteable>();
        DoorsOnRange = new List<ITargeteable>();
    }
	
	/// <summary>
	/// Owner is the nearest ITargeteable on this object or its parents. The target lists are
	/// created here, so the queries and trigger handlers depend on Initialize having run.
	/// </summary>
	public void Initialize(float rangeOfSight, float backRangeOfSight, int layersToCheck, Func<bool> onBattleSight, Func<bool> onManagementSight = null)
	{
		Owner = GetComponentInParent<ITargeteable>();
		
		SetRangeOfSight(rangeOfSight, backRangeOfSight);

		_onBattleSight = onBattleSight;
		_onManagementSight = onManagementSight;
		_layerMasksToCheck = layersToCheck;

		_collider.enabled = true;
		_initialized = true;
		
		ResetTargets();
		
		_messageBus.Subscribe<DeathEvent>(OnTargetDeath);
		_messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
    }

    /// <summary>
    /// Counterpart to Initialize: it stops event handling but leaves the collider state and the
    /// initialized flag as they are.
    /// </summary>
    public void Clean()
    {
	    ResetTargets();
		
	    _messageBus.UnSubscribe<DeathEvent>(OnTargetDeath);
		_messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
    }
	
    private void OnSecondElapsed(IMessageBusEvent eventData)
    {
	    CheckSight();
    }

	/// <summary>
	/// Looking means the trigger collider is enabled; while it is disabled, no enter or exit
	/// callbacks arrive.
	/// </summary>
	public bool IsLooking()
	{
		return _collider.enabled;
	}

	public void ToggleLooking(bool toggle)
	{
		_collider.enabled = toggle;
	}
	
	/// <summary>
	/// Only colliders that carry CoreColliderLogic count, and the target is looked up on their
	/// BaseViewObject, not on the collider's own object.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		var coreCollider = other.GetComponent<CoreColliderLogic>();
		if (coreCollider == null)
		{
			return;
		}

		var target = coreCollider.BaseViewObject.GetComponent<ITargeteable>();
        if (target != null)
        {
            // CheckTarget registers the target and then removes it again if it is dead, so only
            // living targets stay tracked.
            CheckTarget(target);
            CheckSight();
        }
	}

	private void OnTriggerExit(Collider other)
	{
		var coreCollider = other.GetComponent<CoreColliderLogic>();
		if (coreCollider == null)
		{
			return;
		}

		var target = coreCollider.BaseViewObject.GetComponent<ITargeteable>();

        if (target != null)
		{
			UnregisterTarget(target);
            CheckSight();
		}
	}

	public void CheckSight()
    {
	    if (!_initialized)
	    {
		    return;
	    }
	    
	    if (_baseCampController == null || _baseCampController.View == null || _statesController == null)
	    {
		    return;
	    }
	    
		// Building and edit states skip sight entirely. Horde event and battle run the battle
		// callback only once the base camp model exists. Management runs the management callback,
		// and any other state does nothing.
		switch (_statesController.CurrentStateId)
        {
        	case IState.EStateId.Building:
        	case IState.EStateId.Edit:
            case IState.EStateId.EditRoomImprovements:
        		return;
        	case IState.EStateId.HordeEvent:
      	    case IState.EStateId.Battle:
      			if (_baseCampController.View.Model == null)
      			{
      				return;
      			}
      			if (_onBattleSight != null) { _onBattleSight(); }
      			break;
      		case IState.EStateId.Management:
	            if (_onManagementSight != null) { _onManagementSight(); }
				break;
        }
	}
	
	#region SORTED LISTS
	
	public List<ITargeteable> GetNearestEnemies(int count, Faction faction, ETargeteableType targetType = ETargeteableType.Max)
	{
		return GetSortedTargetsByFaction(count, faction, targetType, false);
	}

	public List<ITargeteable> GetNearestFriends(int count, Faction faction, ETargeteableType targetType = ETargeteableType.Max)
	{
		return GetSortedTargetsByFaction(count, faction, targetType, true);
	}
	
	/// <summary>
	/// The default targetType Max falls through to the all-targets list. Returns the closest target
	/// that passes the room filter and is an alive, visible enemy of the faction, or null.
	/// </summary>
	public ITargeteable GetNearestEnemy(Faction faction, ETargeteableType targetType = ETargeteableType.Max)
	{
		var targetsList = GetUnsortedTargetsByType(targetType);
		SortByDistance(targetsList);

		for (var i = 0; i < targetsList.Count; i++)
		{
            if (IgnoreTargetsOutsideRooms && !_baseCampController.View.IsInsideInvisibleRoom(targetsList[i].Position))
            {
                continue;
            }
            if (IsTargetValidForSelection(targetsList[i], faction, false))
			{
				return targetsList[i];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Returns the stored list itself, so sorting the result reorders the tracked targets.
	/// </summary>
	private List<ITargeteable> GetUnsortedTargetsByType(ETargeteableType targetType)
	{
		switch (targetType)
		{
			case ETargeteableType.Character:
				return CharactersOnRange;
			case ETargeteableType.RoomImprovement:
				return DefensesOnRange;
			case ETargeteableType.Obstacle:
				return DoorsOnRange;
			default:
				return TargetsOnRange;
		}
	}

	/// <summary>
	/// Dead or invisible targets are never selected; otherwise FactionsSystem decides friendship or
	/// enmity between the two factions.
	/// </summary>
	private bool IsTargetValidForSelection(ITargeteable target, Faction faction, bool byFriends)
	{
		if (!target.Health.IsAlive || !target.IsVisible)
		{
			return false;
		}
		
		if (byFriends)
		{
			if (FactionsSystem.IsFriend(target.Faction, faction))
			{
				return true;
			}
		}
		else
		{
			if (FactionsSystem.IsEnemy(target.Faction , faction))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns null for a count of 0 or less; otherwise up to count matches in nearest-first order.
	/// Example: with count 2 and a sorted range of enemy, friend, enemy, an enemy query returns the
	/// first and the third.
	/// </summary>
	private List<ITargeteable> GetSortedTargetsByFaction(int count, Faction faction, ETargeteableType targetType, bool byFriends)
	{
		if (count <= 0)
		{
			return null;
		}
		
		var sortedList = new List<ITargeteable>();
		var targetsList = GetUnsortedTargetsByType(targetType); 
		
		SortByDistance(targetsList);
		
		for (var i = 0; i < targetsList.Count; i++)
		{
            if (IgnoreTargetsOutsideRooms && !_baseCampController.View.IsInsideInvisibleRoom(targetsList[i].Position))
            {
                continue;
            }
            if (IsTargetValidForSelection(targetsList[i], faction, byFriends))
			{
				sortedList.Add(targetsList[i]);
			}

			// This check runs after every item, including skipped and rejected ones, so the loop
			// stops as soon as count matches are collected.
			if (sortedList.Count == count)
			{
				return sortedList;
			}
		}
		
		return sortedList;
	}

	#endregion
	
	#region PRIVATE METHODS
	
	/// <summary>
	/// TargetsOnRange serves as the duplicate check. Traps and barbed wire return before reaching
	/// any list, so they are never tracked. Target types other than the three listed go only into
	/// TargetsOnRange.
	/// </summary>
	private void RegisterTarget(ITargeteable target)
	{
		if (TargetsOnRange.Contains(target))
		{
			return;
		}
		
		switch (target.TargeteableType)
		{
			case ETargeteableType.Character:
				CharactersOnRange.Add(target);
				break;
			case ETargeteableType.RoomImprovement:
                if (target is TrapImprovementView)
                {
                    return;
                }
                if(target is BarbedWireImprovementView)
                {
                    return;
                }
				DefensesOnRange.Add(target);
				break;
			case ETargeteableType.Obstacle:
				DoorsOnRange.Add(target);
				break;
		}
		
		TargetsOnRange.Add(target);
	}

	private void CheckTarget(ITargeteable target)
	{
		RegisterTarget(target);
		
		if (!target.Health.IsAlive)
		{
			UnregisterTarget(target);
		}
	}
	
	/// <summary>
	/// Returns whether the target was tracked; when it was, it is removed from the all-targets list
	/// and from its type list.
	/// </summary>
	private bool UnregisterTarget(ITargeteable target)
	{
		if (!TargetsOnRange.Contains(target))
		{
			return false;
		}
		
		TargetsOnRange.Remove(target);

		switch (target.TargeteableType)
		{
			case ETargeteableType.Character:
				CharactersOnRange.Remove(target);
				break;
			case ETargeteableType.RoomImprovement:
				DefensesOnRange.Remove(target);
				break;
			case ETargeteableType.Obstacle:
				DoorsOnRange.Remove(target);
				break;
			default:
				break;
		}

		return true;
	}

    /// <summary>
    /// Sorts in place by distance, with each target's z replaced by this object's z so only x and y
    /// differences count. Example: seen from (0,0,0), a target at (3,4,10) is 5 away.
    /// </summary>
    public void SortByDistance(List<ITargeteable> list)
    {
        list.Sort((ITargeteable left, ITargeteable right) => {
	        var posLeft = left.Position;
	        posLeft.z = transform.position.z;
	        var posRight = right.Position;
	        posRight.z = transform.position.z;
            var leftDistance = Vector3.Distance(posLeft, transform.position);
            var rightDistance = Vector3.Distance(posRight, transform.position);

            if (leftDistance < rightDistance) {
                return -1;
            } else if (leftDistance == rightDistance) {
                return 0;
            } else {
                return 1;
            }
        });
    }

    #endregion

    #region EVENT LISTENERS

    /// <summary>
    /// A tracked target that dies is removed even while still inside the trigger, and then sight is
    /// checked again.
    /// </summary>
    private void OnTargetDeath(IMessageBusEvent eventData)
	{
		if (!(eventData is DeathEvent dataEvent))
		{
			return;
		}
		
		UnregisterTarget(dataEvent.Target);

        CheckSight();
	}

	#endregion
	
	#endregion
}
