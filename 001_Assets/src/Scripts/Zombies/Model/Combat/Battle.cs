/*
 * Holds the mutable state of one battle: the players and squads involved, room lists, plunderable
 * amounts, tutorial and revenge flags, Elo values for either result, and the chosen mode. Start,
 * finish, remaining time and result are reactive properties, so observers are notified when they
 * change; they begin as false, false, 0 and UNKNOWN.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Squads;
using zaltanix.corebase.user;
using UniRx;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Combat
{
	public class Battle
	{
		public enum GAME_MODE
		{
			PVE,
			PVP,
			MAX
		}

		public enum BATTLE_RESULT
		{
			UNKNOWN,
			VICTORY,
			DEFEAT,
			MAX,
		}


		public List<Zaltanix.Zombies.Model.Rooms.RoomModel> warehouses = new List<RoomModel>();
		public List<Zaltanix.Zombies.Model.Rooms.RoomModel> fakeWarehouses = new List<RoomModel>();
		public List<Zaltanix.Zombies.Model.Rooms.RoomModel> discoveredRooms = new List<RoomModel>();

		public Dictionary<string, int> plunderables = new Dictionary<string, int>();

		public GameDynamicModel localPlayer;
		public Zaltanix.Zombies.Model.Squads.Squad localPlayerSquad;
		public GameDynamicModel opponent;
		public Zaltanix.Zombies.Model.Characters.Character opponentLeader;
		public UserModel opponentUser;
		public bool isTutorial;
		public bool isRevenge;
		public Zaltanix.Core.Game.Base.Model.Progress.Progress tutorialProgress;
		public int eloOnVictory;
		public int eloOnDefeat;
		/// <summary>
		/// ReactiveProperty notifies subscribers only when the value changes, so setting the same
		/// value again raises nothing.
		/// </summary>
		public ReactiveProperty<bool> started = new ReactiveProperty<bool>();
		public ReactiveProperty<bool> finished = new ReactiveProperty<bool>();
		public ReactiveProperty<float> timeLeft = new ReactiveProperty<float>();
		public ReactiveProperty<BATTLE_RESULT> result = new ReactiveProperty<BATTLE_RESULT>();
		public string opponentId;
		public string revengeCombatLogID;
		public string chapter;
		public int nextLevel;
		public bool Paused;
		public GAME_MODE gameMode;
	}
}
