/*
 * Manages character level-ups and equip checks, and fills the character warehouse from the local
 * player's dynamic model. LevelUp first checks CanLevelUp, then removes the fragments through
 * ItemSystem, queues a CallLevelUp on the server calls queue and raises the character's level
 * locally without waiting for the reply. The queued callbacks send analytics events and pass the
 * outcome to the caller. On failure they also call OnSyncError, which raises a SyncErrorEvent when
 * the configuration has restart_on_sync_error set. RefreshWarehouse must run before other methods
 * can find characters by id, because they look them up in the warehouse.
 */
using System.Collections.Generic;
using Zaltanix.Game;
using Zaltanix.Kernel;
using Zaltanix.Zombies.Calls.CharacterService;
using Zaltanix.Zombies.Calls.CharacterService.Calls;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Instances;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Utils;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Analytics;
using UnityEngine;
using Zenject;
using GameStaticModel = Zaltanix.Game.GameStaticModel;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Item = Zaltanix.Zombies.Model.Items.Item;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;


namespace Zaltanix.Zombies.Systems
{
	public class CharacterSystem
	{
		[Inject] private DiContainer						_zenject;
		[Inject] private IMessageBusGlobalSubscriber 	_messageBus;
		[Inject] private ServerTimeController		_serverTimeController;
		[Inject] private IWarehouse<zaltanix.core.model.character.Character>			_charactersWarehouse;
		[Inject(Id="localplayer")] private GameDynamicModel		_gameDynamicModel;
		[Inject] private GameStaticModel			_gameStaticModel;
		[Inject] private IAnalyticsProvider			_analyticsProvider;
		[Inject] private ItemSystem					_itemSystem;



		/// <summary>
		/// Server calls are sent through this queue, which is built with the UIController passed to
		/// the constructor.
		/// </summary>
		private readonly ServerCallsQueue<CallCharactersBase>	_callsQueue;



		public CharacterSystem( UIController uiController )
		{
			_callsQueue = new ServerCallsQueue<CallCharactersBase>( uiController );
		}



		/// <summary>
		/// Returns false for an id that isn't in the warehouse or doesn't resolve to a Character.
		/// Otherwise it compares owned LevelUpItem quantity with FragmentsRequired: with 10
		/// required, owning 9 gives false and owning 10 gives true.
		/// </summary>
		public bool CanLevelUp( string characterId )
		{
			var levelingCharacter = _charactersWarehouse.Find( characterId ) as Character;
			if( levelingCharacter == null )
				return false;

			// Check that the player has enough fragments to level up the character
			int requiredFragments = levelingCharacter.FragmentsRequired;

			int ownedFragments = _gameDynamicModel.GetItemQuantity( levelingCharacter.LevelUpItem );
			if( ownedFragments < requiredFragments )
				return false;

			return true;
		}



		// If the character has enough fragments the level up request will be generated, no other verifications are done.
		public bool LevelUp( string characterId, System.Action<bool> onServerResponse = null )
		{
			if( !CanLevelUp( characterId ) )
				return false;

			var character = _charactersWarehouse.Find( characterId ) as Character;
			if( character == null )
				return false;

			// The cost is read before Level is raised, so the analytics report the cost of this
			// level-up.
			int resourceAmountRequired = character.ResourcesRequired;
			int fragmentsUsed = _itemSystem.RemoveItem( character.LevelUpItem, character.FragmentsRequired );

			var call = _zenject.Resolve<CallLevelUp>();
			call.Id =		characterId;
			call.Time =		_serverTimeController.GetServerTimestamp();

			// The lambdas capture the character, so character.Level is read when a callback runs,
			// not when the call is queued.
			_callsQueue.Enqueue(
				call,
				() => {
					SendLevelUpSuccessAnalytic( character, character.Level, "characters_currency", resourceAmountRequired );
					onServerResponse?.Invoke( true );
				},
				() => {
					SendLevelUpFailedAnalytic( character, character.Level + 1, "characters_currency", resourceAmountRequired, (EError)call.errorCode );
					onServerResponse?.Invoke( false );
					OnSyncError();
				} );

			// The level is raised locally right after queuing, whatever the server later answers.
			character.Level++;
			return true;
		}



		/// <summary>
		/// True only when both arguments are non-null and ItemSystem reports the item as based on
		/// the character's LinkedItem.
		/// </summary>
		public bool CanEquip( Character character, Item item )
		{
			if( character == null ) return false;
			if( item == null ) return false;

			// Check that the character can equip the item
			if( !_itemSystem.IsBasedOn( item, character.LinkedItem ) )
				return false;

			return true;
		}



		public bool CanEquip( Character character, ItemStaticModel item )
		{
			if( character == null ) return false;
			if( item == null ) return false;

			// Check that the character can equip the item
			if( !_itemSystem.IsBasedOn( item, character.LinkedItem ) )
				return false;

			return true;
		}



		/// <summary>
		/// Creates a Character only for ids in the dynamic model that the warehouse doesn't hold
		/// yet, so existing entries are left as they are. Each new character gets an empty
		/// inventory dictionary. References are resolved once, after every registration, so
		/// characters registered in the same pass can refer to each other.
		/// </summary>
		public void RefreshWarehouse()
		{
			foreach( string id in _gameDynamicModel.Characters )
			{
				var characterDynamicModel = _gameDynamicModel.GetCharacter( id ) as CharacterDynamicModel;
				var characterModel = _charactersWarehouse.Find( id );

				// Ids with no CharacterDynamicModel are skipped.
				if( characterDynamicModel == null )
					continue;

				if( characterModel != null )
					continue;

				var characterStaticModel = _gameStaticModel.GetCharacter( characterDynamicModel.templateId ) as CharacterStaticModel;
				var levelingStaticModel = _gameStaticModel.GetLeveling();
				var inventory = new Dictionary<string, zaltanix.corebase.Inventory>();

				characterModel = new Character( characterStaticModel, characterDynamicModel, levelingStaticModel, inventory );

				_charactersWarehouse.Register( id, characterModel );
			}

			_charactersWarehouse.ResolveAllReferences();
		}



		private void OnSyncError()
		{
			var configurationStaticModel = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
			if( configurationStaticModel != null && configurationStaticModel.restart_on_sync_error )
			{
				_messageBus.Notify( new SyncErrorEvent() );
			}
		}



		/// <summary>
		/// Sends two events: a resource-spent event under "Characters", and a design event keyed by
		/// the level with level, character and cost parameters.
		/// </summary>
		private void SendLevelUpSuccessAnalytic( zaltanix.core.model.character.Character character, int level, string resourceUsed, int amountSpent )
		{
			// Resource event
			var resourceEvent = new ResourceEvent(
				ResourceEvent.EType.Spent,
				"Characters",
				character.Template.id,
				amountSpent,
				resourceUsed
			);
			_analyticsProvider.SendEvent( resourceEvent );

			// Design event
			var designParameters = new Dictionary<string, string> {
				{ "level", level.ToString() },
				{ "character", character.Template.id },
				{ "cost", amountSpent.ToString() }
			};
			var designList = new string[] { "Characters", "Operations", "Level Up", character.Template.id };
			var designEvent = new DesignEvent( level.ToString(), designParameters, designList, amountSpent );
			_analyticsProvider.SendEvent( designEvent );
		}



		private void SendLevelUpFailedAnalytic( zaltanix.core.model.character.Character character, int level, string resourceUsed, int amountSpent, EError error )
		{
			string errorMessage = $"Character { character.Template.id } failed to level up to { level } spending { amountSpent } { resourceUsed } with error {error}";
			var errorEvent = new ErrorEvent( "CHARACTER_LEVEL_UP_FAILED", ErrorEvent.ESeverity.Error, errorMessage );
			_analyticsProvider.SendEvent( errorEvent );
		}



		/// <summary>
		/// LevelUp's failure path casts call.errorCode to this enum. A code with no matching member
		/// still casts, and then prints as its number.
		/// </summary>
		public enum EError
		{
			None =					600,
			NoResources =			601,
			NoFragments =			602,
			InvalidDefinition =		603,
			NotAtMaxLevel =			605,
			MaxRarityReached =		607,
			Unknown =				610,
			InvalidTemplateId =		611,
			InvalidInstanceId =		613,
			InvalidTime =			650
		}
	}
}
