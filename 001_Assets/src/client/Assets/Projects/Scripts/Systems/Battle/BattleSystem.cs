/*
 * Sends the battle-related server calls. Each public method resolves its call object from the
 * Zenject container, fills its fields and runs Call with a success handler and an error handler.
 * Attack and cancel failures go to the caller's errorCallback. Failures of the battle-end and
 * level-end calls go to OnSyncError, which raises a SyncErrorEvent on the message bus only when
 * the configuration asks for a restart on sync errors. The two plunder methods also compare the
 * account's materials before and after the call, to report the gain to analytics.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenject;

using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;

using Zaltanix.Game;
using Zaltanix.Kernel;
using zaltanix.core.model.squad;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Model.Attributes;
using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zaltanix.Zombies.Utils.Injection;
using Squad = Zaltanix.Zombies.Model.Squads.Squad;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Model.Progress;

namespace Zaltanix.Zombies.Systems
{
	public class BattleSystem
	{
		#region Data models

		[Inject] private ServerTimeController _serverTime;
		[Inject] private DiContainer _zenject;
		[Inject] private IMessageBusGlobalSubscriber _messageBus;

		[Inject] private GameStaticModel _gameStaticModel;

		[Inject] private IWarehouse<Squad> _squadWarehouse;
		[Inject] private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;

		[Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
		[Inject(Id = "localplayer")] private UserModel _userModel;

		#endregion

		#region Data

		#endregion

		#region Controllers

		#endregion

		#region	Debug

		#endregion

		#region Analytics Data

		[Inject] private IAnalyticsProvider _analyticsProvider;

		#endregion

		public BattleSystem() : base()
		{
			
		}

		#region API Calls

		/// <summary>
		/// The success callback receives the call object cast with as, so it gets null if the
		/// object is not a CallAttackEnemy. Either callback may be null.
		/// </summary>
		public void AttackEnemy (
		                       string opponentId,
		                       System.Action<CallAttackEnemy> successCallback,
		                       System.Action errorCallback)
		{
			CallAttackEnemy instance = _zenject.Resolve<CallAttackEnemy>();
			instance.EnemyId = opponentId;
			instance.dynamicData = InjectionSystem.Zenject.Resolve<GameDynamicModel>();
			instance.Call (callObject => {
				if (successCallback != null)
					successCallback (callObject as CallAttackEnemy);
			}, callObject => {
				if( errorCallback != null)
					errorCallback();
			});
		}

		public void CancelAttack (
			string opponentId,
			System.Action<CallCancelAttack> successCallback,
			System.Action errorCallback)
		{
			CallCancelAttack instance = _zenject.Resolve<CallCancelAttack>();
			instance.EnemyId = opponentId;
			instance.Call (callObject => {
				if (successCallback != null)
					successCallback (callObject as CallCancelAttack);
			}, callObject => {
				if( errorCallback != null)
					errorCallback();
			});
		}

		/// <summary>
		/// Reports the end of a regular battle. The timestamp comes from server time, and the
		/// attacking squad is the player's main squad looked up in the squad warehouse. RevengeFor
		/// is set only when a non-empty revenge combat log id is given.
		/// </summary>
		public void Plunder (
		                    string opponentId,
			                string[] plunderedRoomIds,
		                    string victory,
		                    System.Action<CallBattleEnd> successCallback,
							string revengeCombatLogID = "")
		{
			int timestamp = _serverTime.GetServerTimestamp();
			Squad equippedSquad = _squadWarehouse.Find(_gameDynamicModel.GetMainSquad().id);
			// La composición de los Characters es un Dictionary con estructura: {characterTemplateId, characterLevel}
			Dictionary<string, int> attackingCharacters = new Dictionary<string, int>();
			// Null squad slots are skipped. Each template id may appear only once, because a
			// second character with the same TemplateId makes Dictionary.Add throw.
			foreach (var record in equippedSquad.Characters)
			{
				if (record == null) continue;
				attackingCharacters.Add(record.TemplateId, record.Level);
			}

			CallBattleEnd instance = _zenject.Resolve<CallBattleEnd>();
			instance.Time = timestamp;
			instance.OpponentId = opponentId;
			instance.LastBattleToken = _userModel.lastBattleToken;
			if (!string.IsNullOrEmpty (revengeCombatLogID))
			{
				instance.RevengeFor = revengeCombatLogID;
			}

			instance.PlunderedRoomsIds = plunderedRoomIds;
			instance.Victory = victory;
			instance.IsTutorial = false;
			instance.TutorialProgress = null;
			instance.AttackingCharacters = attackingCharacters;

			// Tomamos la cantidad de materiales que tiene la cuenta antes del pilaje para calcular los materiales ganados tras la batalla.
			int materialsBeforePlunder = _userModel.resources["materials"].Value;

			instance.Call (callObject => {

				// The success handler reads materials again and subtracts the earlier value.
				// Example: 1200 before and 1500 after gives 300 and one analytics event; 1200
				// after gives 0 and no event.
				int materialsAfterPlunder = _userModel.resources["materials"].Value;
				int materialsObtained = materialsAfterPlunder - materialsBeforePlunder;
				if (materialsObtained > 0)
				{					
					ResourceEvent sinksEvent = new ResourceEvent( ResourceEvent.EType.Sink, "Gameplay", "PVP", materialsObtained, "materials");
					_analyticsProvider.SendEvent (sinksEvent);
				}
				
				if (successCallback != null)
					successCallback (callObject as CallBattleEnd);

			}, callObject => {
				OnSyncError ();
			});
		}

		/// <summary>
		/// Same flow as Plunder, for tutorial battles: no squad composition, battle token or
		/// revenge id is sent. The materials event is sent on every success, even when the
		/// difference is zero or negative.
		/// </summary>
		public void PlunderTutorialLevel (
			string opponentId,
			string[] plunderedRoomIds,
			string victory,
			Progress tutorialProgress,
			System.Action<CallBattleEnd> successCallback)
		{
			int timestamp = _serverTime.GetServerTimestamp();

			CallBattleEnd instance = _zenject.Resolve<CallBattleEnd>();
			instance.Time = timestamp;
			instance.OpponentId = opponentId;
			instance.PlunderedRoomsIds = plunderedRoomIds;
			instance.Victory = victory;
			instance.IsTutorial = true;
			instance.TutorialProgress = tutorialProgress;

			// Tomamos la cantidad de materiales que tiene la cuenta antes del pilaje para calcular los materiales ganados tras la batalla.
			int materialsBeforePlunder = _userModel.resources["materials"].Value;

			instance.Call (callObject => {

				int materialsAfterPlunder = _userModel.resources["materials"].Value;
				int materialsObtained = materialsAfterPlunder - materialsBeforePlunder;

				ResourceEvent sinksEvent = new ResourceEvent( ResourceEvent.EType.Sink, "Gameplay", "PVP", materialsObtained, "materials");
				_analyticsProvider.SendEvent (sinksEvent);
				
				if (successCallback != null)
					successCallback (callObject as CallBattleEnd);

			}, callObject => {
				OnSyncError ();
			});
		}

		/// <summary>
		/// Reports a finished story level by chapter and level number. Failures go to OnSyncError
		/// instead of a caller callback.
		/// </summary>
		public void EndLevel (string chapter, int level, bool isVictory, System.Action<CallLevelEnd> successCallback)
		{
			int timestamp = _serverTime.GetServerTimestamp();

			CallLevelEnd instance = _zenject.Resolve<CallLevelEnd>();
			instance.Time = timestamp;
			instance.Id = chapter;
			instance.CurrentLevel = level;
			instance.Victory = isVictory;

			instance.Call (callObject => {
				if (successCallback != null)
					successCallback (callObject as CallLevelEnd);
			}, callObject => {
				OnSyncError ();
			});
		}
		#endregion


		/// <summary>
		/// The event is raised only when the configuration is a ConfigurationStaticModel with
		/// restart_on_sync_error set; otherwise nothing happens.
		/// </summary>
		private void OnSyncError ()
		{
			ConfigurationStaticModel _conf = _gameStaticModel.GetConfiguration () as ConfigurationStaticModel;
			if (_conf != null && _conf.restart_on_sync_error)
			{
				_messageBus.Notify(new zaltanix.corebase.SyncErrorEvent { });
			}
		}
	}
}
