/*
 * Unlocks level achievements for the main player character. On Initialize it finds the character
 * keyed by "MAIN_PLAYER-" plus the user id, checks its current level once, then subscribes to its
 * level stream. Dispose drops the subscription and resets the remembered level to 0.
 * OnPlayerLevelUp compares each new level with _previousLevel and acts only when the level rises.
 */
using System;
using zaltanix.core.model.character;
using zaltanix.corebase.user;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Game.Static.DynaTables.Dao;
using Zaltanix.Zombies.Model.Rooms;
using UniRx;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Controllers.Characters;
using Zenject;

namespace Zaltanix.Zombies.Achievements
{
	public class AchievementsEventListener : IInitializable, IDisposable
	{
		private readonly IAchievementSystem _achievementSystem;
		private readonly IWarehouse<Character> _charactersWarehouse;
		private readonly CharactersController _charactersController;
		private readonly UserController _userController;
		
		/// <summary>
		/// Last level acted on. It starts at 0, so a player still at level 0 unlocks nothing on the
		/// first check.
		/// </summary>
		private int _previousLevel;
		private IDisposable _levelSubscription;

		public AchievementsEventListener(IAchievementSystem achievementSystem,
			IWarehouse<Character> charactersWarehouse, CharactersController charactersController,
			UserController userController)
		{
			_achievementSystem = achievementSystem;
			_charactersController = charactersController;
			_charactersWarehouse = charactersWarehouse;
			_userController = userController;
		}

		public void Initialize()
		{
			SubscribeToPlayerLevelChange();
		}
		
		public void Dispose()
		{
			UnSubscribeToPlayerLevelChange();
		}

		private void SubscribeToPlayerLevelChange()
		{
			// If no such character exists yet, the method returns without subscribing, and no
			// later level change is seen.
			var playerLeader = _charactersWarehouse.Find("MAIN_PLAYER-" + _userController.View.Model.id_user) as Model.Characters.Character;

			if (playerLeader == null)
			{
				return;
			}

			// This check runs before _previousLevel is set, so a level above 0 unlocks at once.
			// Assigning afterwards means a first value pushed by the subscription with the same
			// level is ignored.
			OnPlayerLevelUp(playerLeader.Level);
			_previousLevel = playerLeader.Level;

			_levelSubscription = playerLeader.Data.rxLevel.Subscribe(OnPlayerLevelUp);
		}

		private void UnSubscribeToPlayerLevelChange()
		{
			if (_levelSubscription != null)
			{
				_levelSubscription.Dispose();
			}

			_previousLevel = 0;
		}

		private void OnPlayerLevelUp(int level)
		{
			if (level == _previousLevel)
			{
				//Same level, means the character wasn't updated
				return;
			}

			if (level < _previousLevel)
			{
				//Nerf lol
				return;
			}

			// Levels are shown one higher than stored. Stored level 4 gives 5, which unlocks
			// AC_LEVEL_2 and AC_LEVEL_5. Every threshold at or below the level is requested again
			// on each rise.
			var visualLevel = level + 1;
			
			if(visualLevel >= 2) 		_achievementSystem.Unlock("AC_LEVEL_2");
			if(visualLevel >= 5) 		_achievementSystem.Unlock("AC_LEVEL_5");
			if(visualLevel >= 8) 		_achievementSystem.Unlock("AC_LEVEL_8");
			if(visualLevel >= 10) 		_achievementSystem.Unlock("AC_LEVEL_10");
			if(visualLevel >= 14) 		_achievementSystem.Unlock("AC_LEVEL_14");

			_previousLevel = level;
		}
	}
}
