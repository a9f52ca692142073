/*
 * Manages door obstacles between base-camp rooms: it creates pooled door views, takes each door's
 * hit points and level from the "walls" improvements of its neighbouring rooms, works out whether
 * a door separates two world positions, and releases doors when they are destroyed. Every door
 * model is kept in _obstacles as well as in the pool, and lookups go through Find, so only doors
 * with a live view count. Initialize must run before CreateDoorObstacle, because it creates the
 * list and resets the id counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Obstacles;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Obstacles;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Obstacles {
	public class DoorObstaclesController : PooledController<Obstacle, DoorObstacleView>, IEnumerable<Obstacle> {
		[Inject] protected BaseCampController _baseCampController;
		[Inject] BattleController _battleController;
		[Inject] StatesController _statesController;

		public Vector3 PositionOffset;
		List<Obstacle> _obstacles;
		/// <summary>
		/// Next door id, also used in the view name. It only grows until Initialize resets it, so
		/// removing a door never lets a later door reuse its id.
		/// </summary>
		int _doorCounter;

		public override void Initialize() {
			_obstacles = new List<Obstacle>();
			_doorCounter = 0;
			base.Initialize();
		}

		/// <summary>
		/// The first room alone sets the starting hit point capacity, and Level stays at the
		/// model's default. AddRoomReferences or UpdateRoomReferences adds the contribution of
		/// other rooms.
		/// </summary>
		public DoorObstacleView CreateDoorObstacle(Vector3 position, RoomView roomView) {
			var model = new Obstacle {
				Id = _doorCounter.ToString(),
				HealthPointsCapacity = GetCurrentRoomWallsHp(roomView),
				Type = EObstacleType.Door.ToString(),
				Faction = roomView.Model.Faction
			};

			var view = Show(model, roomView.transform);
			view.AddRoom(roomView.Model);
			// The view is moved under the pool's parent after Show, and its world position is set
			// after that move, shifted by PositionOffset.
			view.transform.SetParent(Pool.pooledParent);
			view.transform.position = position + PositionOffset;
			view.name = $"Door_{_doorCounter}";

			_obstacles.Add(model);
			_doorCounter++;
			return view;
		}

		/// <summary>
		/// Adds to the existing values rather than recomputing them. For example, a door created
		/// from a room with 100 walls HP gets a capacity of 100; adding a neighbour with 80 walls
		/// HP raises it to 180. Current HealthPoints is left unchanged.
		/// </summary>
		public void AddRoomReferences(DoorObstacleView doorView, RoomView roomView) {
			int roomWallsHp = GetCurrentRoomWallsHp(roomView);
			var portalModel = doorView.Model;
			int roomWallsLevel = GetWallsLevel(roomView.Model);
			portalModel.HealthPointsCapacity += roomWallsHp;
			portalModel.Level += roomWallsLevel;
			doorView.AddRoom(roomView.Model);
			doorView.UpdateView(portalModel);
		}

		/// <summary>
		/// Rebuilds capacity and level from scratch over every neighbour room and also refills
		/// HealthPoints to the new capacity. For example, rooms with 100 and 80 walls HP give
		/// 180/180.
		/// </summary>
		public void UpdateRoomReferences(DoorObstacleView view) {
			int maxLvl = 0;
			int maxHp = 0;
			foreach (var room in view.NeighborRooms) {
				maxHp += GetCurrentRoomWallsHp(room);
				maxLvl += GetWallsLevel(room);
			}
			var portalModel = view.Model;
			portalModel.HealthPointsCapacity = maxHp;
			portalModel.HealthPoints = maxHp;
			portalModel.Level = maxLvl;

			Debug.Log("Door " + portalModel.Id + " is level " + portalModel.Level);
			view.UpdateView(portalModel);
		}

		public bool HasDoorInBetween(Vector3 a, Vector3 b) {
			return GetDoorInBetween(a, b) != null;
		}

		/// <summary>
		/// Both points are rounded to grid cells. Positions in the same room never have a door
		/// between them; otherwise the first live door that passes IsPortalBetween is returned.
		/// </summary>
		public Obstacle GetDoorInBetween(Vector3 a, Vector3 b) {
			var roomACoordinates = _baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(a);
			var roomBCoordinates = _baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(b);
			var directionAB = (b - a).normalized;

			var roomA = _baseCampController.GetRoom(_baseCampController.View.Model, roomACoordinates);
			var roomB = _baseCampController.GetRoom(_baseCampController.View.Model, roomBCoordinates);

			if (roomA == roomB)
				return null;

			foreach (var door in _obstacles) {
				var doorView = Find(model => model == door);
				if (doorView == null) continue;

				if (IsPortalBetween(door, roomACoordinates, roomBCoordinates, directionAB)) {
					return door;
				}
			}

			return null;
		}

		/// <summary>
		/// Looks up the grid cell one unit above the door, after shifting the door by the travel
		/// direction. That cell must be on the same row as cell a.
		/// </summary>
		bool IsPortalBetween(Obstacle door, Vector2 aCoordinates, Vector2 bCoordinates, Vector3 direction) {
			// Get the door from the model
			var door_ = Find(model => model == door);

			if (door_ == null)
				return false;

			var roomA = _baseCampController.GetRoom(_baseCampController.View.Model, aCoordinates);
			var roomB = _baseCampController.GetRoom(_baseCampController.View.Model, bCoordinates);
			// Calculate portal coordinates

			var doorPosition = GetRoomCoordinatesForDoor(door_.transform.position + direction);

			// Validate
			if (doorPosition.y < aCoordinates.y || doorPosition.y > aCoordinates.y)
				return false;

			// Moving right (positive x) expects room A in the cell to the left and room B in the
			// cell itself. Any other x, including zero, uses the cell to the right. Both rooms
			// must match the rooms found at a and b.
			var portalRoomA = direction.x > 0 ? doorPosition + Vector2.left : doorPosition + Vector2.right;
			var portalRoomB = direction.x > 0 ? doorPosition : doorPosition;
			var roomA_ = _baseCampController.GetRoom(_baseCampController.View.Model, portalRoomA);
			var roomB_ = _baseCampController.GetRoom(_baseCampController.View.Model, portalRoomB);

			if (roomA_ == roomA && roomB_ == roomB)
				return true;

			return false;
		}

		Vector2 GetRoomCoordinatesForDoor(Vector3 doorWorldPosition) {
			// Sampling one unit above the door's position decides which grid cell is rounded to.
			var positionAbove = doorWorldPosition + Vector3.up * 1f;
			return _baseCampController.View.mouseToGrid.ConvertToGridPositionRounded(positionAbove);
		}

		int GetCurrentRoomWallsHp(RoomView roomView) {
			return GetCurrentRoomWallsHp(roomView.Model);
		}
		/// <summary>
		/// Takes HP from the walls template's hp array, indexed by level clamped to its last entry.
		/// For example, level 5 with three entries reads hp[2]. With no walls improvement the
		/// result is 0; if there are several, the last one found wins.
		/// </summary>
		int GetCurrentRoomWallsHp(RoomModel room) {
			var roomImprovements = room.Improvements;
			int roomWallsHp = 0;

			for (int j = 0; j < roomImprovements.Length; j++) {
				if (roomImprovements[j] == null)
					continue;

				if (roomImprovements[j].TemplateId.Equals("walls")) {
					var roomWallLvl = roomImprovements[j].Level;
					var roomWallLevelArrayMax = roomImprovements[j].Template.hp.Length;
					roomWallLvl = Mathf.Min(roomWallLvl, roomWallLevelArrayMax - 1);
					roomWallsHp = roomImprovements[j].Template.hp[roomWallLvl];
				}
			}

			return roomWallsHp;
		}

		/// <summary>
		/// Unlike the HP lookup, this sums the levels of every walls improvement.
		/// </summary>
		int GetWallsLevel(RoomModel room) {
			int wallsLevel = 0;

			foreach (RoomImprovement improvement in room.Improvements) {
				if(improvement == null)
					continue;

				if (improvement.TemplateId != "walls")
					continue;

				wallsLevel += improvement.Level;
			}

			return wallsLevel;
		}

		/// <summary>
		/// During the "Battle" state, battle enters each neighbouring room before the model is
		/// dropped from tracking and its view is returned to the pool.
		/// </summary>
		public void DoorDestroyed(DoorObstacleView view) {
			if (_statesController.CurrentStateId == "Battle") {
				for (int i = 0; i < view.NeighborRooms.Count; i++) {
					_battleController.EnterRoom(view.NeighborRooms[i]);
				}
			}

			_obstacles.Remove(view.Model);
			FreeView(view);
		}
		[Inject]
		FactionsSystem _factionsSystem;

		/// <summary>
		/// Faction checks are delegated to FactionsSystem with the door model as one side.
		/// </summary>
		public bool IsFriend(Obstacle model, IFactionRelated other) {
			return _factionsSystem.IsFriend(model, other);
		}
		public bool IsNeutral(Obstacle model, IFactionRelated other) {
			return _factionsSystem.IsNeutral(model, other);
		}
		public bool IsEnemy(Obstacle model, IFactionRelated other) {
			return _factionsSystem.IsEnemy(model, other);
		}

		/// <summary>
		/// Enumerates the tracked door models, which hides the base class's GetEnumerator.
		/// </summary>
		public new IEnumerator<Obstacle> GetEnumerator() {
			return _obstacles.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return _obstacles.GetEnumerator();
		}
	}
}
