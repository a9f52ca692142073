/*
 * Supplies arena opponents from a local list of enemies, each flagged by whether a battle with it
 * has been registered. Provide first searches the local list. If that finds nothing, it asks the
 * server to refresh the enemy list and searches again. ProvideForTutorial always refreshes first,
 * marked for the tutorial. Each search skips battled enemies and asks a chat connection check
 * about the rest, one after another or all at once depending on the enemy_search_parallel setting.
 * An enemy is picked when the check reports it as not connected. A loading popup is shown when a
 * request starts and hidden on each final success or failure path.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Game;
using Zaltanix.Zombies.Calls.Enemies;
using Zaltanix.Zombies.Factories.UI;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.UI.Popups;
using zaltanix.ui;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.Config;
using UnityEngine;
using Zenject;
using zaltanix.coreserver.calls;
using TutorialProgress = Zaltanix.Core.Game.Base.Model.Progress.Progress;

namespace Zaltanix.Zombies.Systems
{
    // Provides enemy opponents for arena battles
	public class EnemySystem : IEnemyProvider, IInitializable
	{
		/// <summary>
		/// A struct, so nodes read from _enemies are copies: a change reaches the list only after
		/// UpdateEnemyInfoNode writes it back.
		/// </summary>
		private struct EnemyInfoNode
		{
			public Enemy	enemy;
			public bool		hasBattled;
		}


		[Inject] private ChatIsConnected.Factory				_factoryIsConnected;
		[Inject] private DiContainer							_zenject;
		[Inject] private IWarehouse<Enemy>						_enemiesWarehouse;
		[Inject(Id="localplayer")] private GameDynamicModel		_gameDynamicModel;
		[Inject] private MenuProvider							_menuProvider;
		[Inject] private GameStaticModel						_gameStaticModel;
        [Inject] private Enemy.Factory                          _enemyFactory;


		private readonly List<EnemyInfoNode> _enemies;
		private bool _isInitialized;

		/// <summary>
		/// Shared by the callbacks of one parallel search and reset in ProvideLocal before each one
		/// starts. _found stops a second success, and _replyCount counts the answers received.
		/// </summary>
		private bool _found;
		private int _replyCount;

		private LoadingPopup _loadingPopup;


		public EnemySystem()
		{
			_enemies = new List<EnemyInfoNode>();
		}


		/// <summary>
		/// Builds the list from the dynamic model so there are enemies to search even if a later
		/// server refresh fails.
		/// </summary>
		public void Initialize()
		{
			if( _isInitialized )
				return;

			// Load enemies at least 1 time so it has something when the server request fails
			RefreshEnemiesModels();
		}


		/// <summary>
		/// Enemies whose Id is already listed are ignored. New ones start as not battled.
		/// </summary>
		public void Register( Enemy enemy )
		{
			if( HasEnemy( enemy.Id ) )
				return;

			var info = new EnemyInfoNode();
			info.enemy = enemy;
			info.hasBattled = false;
			_enemies.Add( info );
		}


		/// <summary>
		/// Null or unlisted enemies are ignored. For the others the flag is set on a copy, which
		/// UpdateEnemyInfoNode then stores back into the list.
		/// </summary>
		public void RegisterBattleWith( Enemy enemy )
		{
			if( enemy == null ) return;
			if( !HasEnemy( enemy.Id ) )
				return;

			var enemyInfo = FindEnemyInfoNode( enemy.Id );
			enemyInfo.hasBattled = true; // Update battled attribute
			UpdateEnemyInfoNode( enemyInfo );
		}


		private void UpdateEnemyInfoNode( EnemyInfoNode node )
		{
			int index = GetEnemyInfoNodeIndex( node.enemy.Id );
			if( index > -1 )
			{
				_enemies[index] = node;
			}
		}


		public bool HasEnemy( string enemyId )
		{
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i].enemy.Id == enemyId )
					return true;
			}

			return false;
		}


		public Enemy FindEnemy( string enemyId )
		{
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i].enemy.Id == enemyId )
					return _enemies[i].enemy;
			}

			return null;
		}


		/// <summary>
		/// Returns a default node with a null enemy when the id isn't found, so callers check
		/// HasEnemy first.
		/// </summary>
		private EnemyInfoNode FindEnemyInfoNode( string enemyId )
		{
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i].enemy.Id == enemyId )
					return _enemies[i];
			}

			return new EnemyInfoNode();
		}


		private int GetEnemyInfoNodeIndex( string enemyId )
		{
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i].enemy.Id == enemyId )
					return i;
			}

			return -1;
		}


		// Provide an enemy local opponent
		public void Provide( System.Action<Enemy> successAction, System.Action failureAction )
		{
			ShowLoadingPopup();

			ProvideLocal(
				enemy =>
				{
					HideLoadingPopup();
					successAction( enemy );
				},
				() =>
                {
                    // The local search failed, so the list is refreshed from the server and
                    // searched once more. A failed refresh ends in failureAction.
                    RefreshEnemiesList(
						() => ProvideLocal(
							enemy =>
							{
								HideLoadingPopup();
								successAction( enemy );
							},
							() =>
							{
								HideLoadingPopup();
								failureAction();
							} ),
						() =>
						{
							HideLoadingPopup();
							failureAction();
						}
                    );
				} );
		}



		// Provide an enemy for the tutorial
		public void ProvideForTutorial( TutorialProgress tutorialProgress, System.Action<Enemy> successAction, System.Action failureAction )
		{
			ShowLoadingPopup();

			// Refresh in the server the list of enemies the tutorial cares about
			RefreshEnemiesList(
				() => ProvideLocal(
					enemy =>
					{
						HideLoadingPopup();
						successAction( enemy );
					},
					() =>
					{
						HideLoadingPopup();
						failureAction();
					} ),
				() =>
				{
					HideLoadingPopup();
					failureAction();
				},
				true,
				tutorialProgress
			); 
		}



		// Provide an enemy local opponent
		private void ProvideLocal( System.Action<Enemy> successAction, System.Action failureAction )
		{
			var config = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
			
			if( config.enemy_search_parallel )
			{
				_found = false;
				_replyCount = 0;
				ProvideLocalParallel( successAction, failureAction );
			}
			else
			{
				ProvideLocalSecuencial( successAction, failureAction, 0 );
			}
		}



		/// <summary>
		/// Walks the list recursively from index, one check at a time. A connected enemy moves the
		/// search on to index + 1, a disconnected one succeeds, and running past the end fails.
		/// </summary>
		private void ProvideLocalSecuencial( System.Action<Enemy> successAction, System.Action failureAction, int index )
		{
			if( index >= _enemies.Count )
			{
				// If user is not connected in any battle, refresh battles and get a new one
				failureAction();
				return;
			}

			Debug.Log( $"Checking enemy #{index}" );

			if( _enemies[index].hasBattled )
			{
				ProvideLocalSecuencial( successAction, failureAction, index + 1 );
				return;
			}

			IsEnemyConnected(
				_enemies[index].enemy,
				enemy => ProvideLocalSecuencial( successAction, failureAction, index + 1 ),
				enemy => successAction( enemy )
			);
		}



		/// <summary>
		/// Example: three enemies, one battled, gives expectedReplies = 2. If both checks answer
		/// connected, the second answer brings _replyCount to 2 with _found false, and failure
		/// runs. If either answers disconnected first, success runs once and later answers change
		/// nothing.
		/// </summary>
		private void ProvideLocalParallel( System.Action<Enemy> successAction, System.Action failureAction )
		{
			int expectedReplies = 0;
			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( !_enemies[i].hasBattled )
					expectedReplies++;
			}

			if( expectedReplies == 0 )
			{
				failureAction();
				return;
			}

			for( int i = 0; i < _enemies.Count; i++ )
			{
				if( _enemies[i].hasBattled ) continue;

				IsEnemyConnected(
					_enemies[i].enemy,
					enemy => {
						_replyCount++;
						if( _replyCount == expectedReplies && !_found )
						{
							// User is not connected in any battle, refresh battles and get a new one
							failureAction();
						}
					},
					enemy => {
						_replyCount++;
						if( _found )
							return;

						_found = true;
						successAction( enemy );
					} );
			}
		}



		private void IsEnemyConnected( Enemy enemy, System.Action<Enemy> onConnectedAction, System.Action<Enemy> onDisconnectedAction )
		{
			// A new provider is created for each check. The enemy id and 5 are passed on as given.
			var chatIsConnectedProvider = _factoryIsConnected.Create();
			chatIsConnectedProvider.IsUserConnected(
				enemy.Id,
				5,
				() => onConnectedAction( enemy ),
				() => onDisconnectedAction( enemy )
			);
		}



		/// <summary>
		/// The tutorial flag and progress go on the call only when forTutorial is true. The models
		/// are rebuilt on success and on failure, so the search runs on whatever the dynamic model
		/// holds.
		/// </summary>
		private void RefreshEnemiesList( System.Action onSuccessAction, System.Action onFailureAction, bool forTutorial = false, Zaltanix.Core.Game.Base.Model.Progress.Progress progress = null )
		{
			var call = _zenject.Resolve<CallRefreshEnemies>();

			if ( forTutorial )
			{
				call.ForTutorial = forTutorial;
				if( progress != null )
					call.Progress = progress;
			}

			call.Call(
				call2 =>
				{
					RefreshEnemiesModels();

					onSuccessAction();
 				},
				call2 =>
				{
					RefreshEnemiesModels();

					onFailureAction();
				}
			);
		}



		/// <summary>
		/// Clears the warehouse and the list before rebuilding, so every hasBattled flag goes back
		/// to false.
		/// </summary>
		private void RefreshEnemiesModels()
		{
			_enemiesWarehouse.Clear();
			_enemies.Clear();

			foreach( string id in _gameDynamicModel.Enemies )
			{
				var enemy = _enemyFactory.Create( _gameDynamicModel.GetEnemy( id ) );
				_enemiesWarehouse.Register( id, enemy );
				Register( enemy );
			}

			_enemiesWarehouse.ResolveAllReferences();
		}



		private void ShowLoadingPopup()
		{
			// The popup is stored and shown inside the GetMenu callback, and HideLoadingPopup uses
			// that stored instance.
			_menuProvider.GetMenu<LoadingPopup>(
				"UI_LoadingPopup",
				menu =>
				{
					_loadingPopup = menu;
					_loadingPopup.SetLocalPosition( Vector3.zero );
					_loadingPopup.SetDescription( LocalizationSystem.Localize( "UI_ARENA_SEARCHING_OPPONENT", LocalizationSystem.ECategory.UI ) );
					_loadingPopup.Initialize();
					_loadingPopup.Show();
				}
			);
		}



		private void HideLoadingPopup()
		{
			_loadingPopup.Hide();
		}
	}
}
