/*
 * Drives the in-battle HUD. When shown with a Battle bound in the parent container, it looks up
 * both players' characters and fills the name, level and Elo panels. It also subscribes to the
 * battle's result, remaining time and finished flag, and totals warehouse materials for the
 * plunder panel. InitCharacters builds squad and skill views that share one selection, and the
 * next grid click from the message bus fires the selected action on the room under it.
 * Subscriptions are disposed on every show and hide, and a finished battle opens a PVE or PVP
 * result popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using UniRx;

using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Repository.Warehouse;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI.Menus.Plunder;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using Zaltanix.Zombies.Utils.DotweenAnimations;
using Zaltanix.Zombies.Utils.Input.Events;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Skills;
using Zaltanix.Zombies.Views.Squads;
using Zaltanix.Core.Game.Utils;
using System.Diagnostics;

namespace Zaltanix.Zombies.UI.Menus
{
	public class GameplayMenu : Menu
	{
		public static Color defeatIconColor = new Color32(189, 189, 189, 255);
		public static Color victoryIconColor = new Color32(243, 175, 54, 255);

		[Header("Plunder")]
		[SerializeField]
		Zaltanix.Zombies.UI.Menus.Plunder.PlunderMenu _plunderMenu;

		[Header("Player Widget References")]
		public GameObject PlayerWidgetObj;
		public Text PlayerNameLabel;
		public TextMeshProUGUI PlayerLevelLabel;
		public TextMeshProUGUI PlayerEloLabel;
		public Image PlayerEloIcon;

		[Header("Enemy Widget References")]
		public GameObject EnemyWidgetObj;
		public GameObject MaxMaterialsWidgetObj;
		public GameObject EloResultsWidgetObj;

		public Text EnemyNameLabel;
		public TextMeshProUGUI EnemyLevelLabel;
		public TextMeshProUGUI EnemyEloLabel;
		public Image EnemyEloIcon;

		[Header("Victory Widget References")]
		public GameObject VictoryGroup;

		public ParticleSystem _victoryAchievedParticle;

		[Header("Resources and Elo References")]
		public GameObject warehouseWidget;
		public TextMeshProUGUI winEloAmountLabel;
		public TextMeshProUGUI loseEloAmountLabel;

		[SerializeField]
		RectTransform _playerInfoTransform;

		[SerializeField]
		RectTransform _resourceBarTransform;

		[SerializeField]
		RectTransform _enemyInfoTransform;

		[SerializeField]
		RectTransform _victoryGroupTransform;

		#region Dependency Injection Management

		[Inject]
		BaseCampController _baseCampController;

		[Inject]
		zaltanix.kernel.Kernel _kernel;

		[Inject]
		zaltanix.ui.MenuProvider _menuProvider;

		[Inject]
		Zaltanix.Zombies.Controllers.Battle.BattleController _battleController;

		[Inject]
		DiContainer _zenject;

		[Inject]
		Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Squad> _squadWarehouse;

		[Inject]
		Zaltanix.Zombies.Controllers.Squads.SquadController _squadController;

		[Inject]
		Zaltanix.Zombies.Controllers.Characters.CharactersController _charactersController;

		[Inject]
		Zaltanix.Zombies.Controllers.Skills.SkillController _skillController;

		[Inject]
		protected zaltanix.corebase.user.UserController _userController;

		[Inject]
		protected Zaltanix.Core.Game.Base.Warehouses.IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;

		[Inject]
		zaltanix.buildings.BuildingsController _buildingsController;

		[Inject]
		Zaltanix.Game.GameStaticModel _staticModel;

		[Inject]
		Zaltanix.Zombies.Utils.Data.IconManager _iconManager;

		[Inject]
		Zaltanix.Zombies.Controllers.Rooms.RoomController _roomController;

		[Inject]
		Zaltanix.Zombies.Systems.SkillSystem _skillSystem;


		[Inject]
		Zaltanix.Messaging.IMessageBus _messageBus;

		[Inject]
		Zaltanix.Zombies.Controllers.Arena.ArenaController _arenaController;

		[Inject]
		Zaltanix.Frameworks.Assertion.Systems.AssertionSystem _assertionSystem;

		#endregion

		Battle _battle;
		/// <summary>
		/// Disposables from the battle's reactive streams. UnsubscribeUi disposes and empties them
		/// at the start of every ShowMenu and HideMenu, so a re-shown menu keeps no callbacks from
		/// an earlier battle.
		/// </summary>
		List<IDisposable> _subscriptions = new List<IDisposable>();

		Character _localUser;
		Character _enemyUser;

		/// <summary>
		/// The action waiting for a target room, or null when nothing is selected. SelectSkillView
		/// sets it and OnClickOnGrid consumes it.
		/// </summary>
		Zaltanix.Zombies.Utils.Behaviours.ISelectableAction _selectedSkillView;
		/// <summary>
		/// Squad and skill views added by InitCharacters, kept so that selecting one can deselect
		/// the rest. HideMenu empties it after freeing the views.
		/// </summary>
		List<Zaltanix.Zombies.Utils.Behaviours.ISelectableAction> _selectableActionsComponents = new List<Zaltanix.Zombies.Utils.Behaviours.ISelectableAction>();
		[Inject]
		IAnalyticsProvider _analytics;

		[Inject]
		Zaltanix.Zombies.Systems.OneShotFXSystem _oneShotFxSystem;

		public TextMeshProUGUI timeLeftLabel;
		public RectTransform skillsParent;
		public RectTransform squadParent;
		public DoozyUI.UIElement goalAnimatedElement;
		public Image goalIcon;
		public GameObject timeWidget;
		public GameObject closeButton;
		/// <summary>
		/// Running plunder total already passed to the plunder panel, so each new plunder reports
		/// only the difference. InitializePlunder resets it to zero.
		/// </summary>
		int _previousTotalPlunder;

		/// <summary>
		/// Accept callback of the surrender confirmation built in OnCloseButtonClick. It ends the
		/// battle and stops the victory particle together with its children.
		/// </summary>
		public void ExitBattle()
		{
			_battleController.EndBattle();
			_victoryAchievedParticle.Stop(true);
		}

		protected override void InitializeMenu()
		{
			_plunderMenu.Initialize();
			_victoryAchievedParticle.Stop(true);
			// Paired with the unsubscribe in CleanMenu, so grid clicks reach OnClickOnGrid for the
			// menu's whole life, not only while it is shown.
			_messageBus.Subscribe<ClickOnGridEvent>(OnClickOnGrid);
			// On iPhone X the player and enemy panels move 60 units inward from their sides and 10
			// down, and the victory group moves to x 350.
			if (IPhoneXDetector.IsIPhoneX) {
				_playerInfoTransform.anchoredPosition = new Vector2(60, -10);
				_enemyInfoTransform.anchoredPosition = new Vector2(-60, -10);
				_victoryGroupTransform.anchoredPosition = new Vector2(350, 0);
			}
		}

		protected override void CleanMenu()
		{
			_messageBus.UnSubscribe<ClickOnGridEvent>(OnClickOnGrid);
		}

		protected override void ShowMenu()
		{
			// Dropping earlier subscriptions first keeps a second ShowMenu from stacking duplicate
			// handlers on the battle streams.
			UnsubscribeUi();

			// Without a Battle binding, no battle data is loaded and only the widgets are enabled.
			if (_zenject.ParentContainer.HasBinding<Battle>())
			{
				_battle = _zenject.Resolve<Battle> ();
				// Both players' characters are stored under MAIN_PLAYER- plus a user id. The enemy
				// lookup may give null, which InitPlayersData handles with fallbacks.
				_localUser = _characterWarehouse.Find("MAIN_PLAYER-" + _userController.View.Model.id_user) as Character;
				_enemyUser = _characterWarehouse.Find("MAIN_PLAYER-" + _battle.opponentId) as Character;
				InitializeGoal ();
				// Must run before any OnWarehousePlundered, so the plunder delta starts from zero
				// for this battle.
				InitializePlunder ();
				SubscribeUi ();

				InitPlayersData();

				RefreshWarehousesLabel();

				// Activated and then hidden instantly, so the goal banner starts invisible until
				// the victory callback shows it.
				goalAnimatedElement.gameObject.SetActive(true);
				goalAnimatedElement.Hide(instant: true);
			}

			EnableWidgets();
		}

		public void EnableWidgets()
		{
			ToggleElements (true);
		}

		public void DisableWidgets()
		{
			ToggleElements(false);
		}

		public Vector3 GetMaterialWidgetLocation()
		{
			return _resourceBarTransform.position;
		}

		/// <summary>
		/// Shows or hides all HUD parts together. The plunder panel animates in but hides
		/// instantly. Elo results appear only when showing a battle that is not a tutorial.
		/// </summary>
		private void ToggleElements(bool toggle)
		{
			squadParent.gameObject.SetActive(toggle);
			skillsParent.gameObject.SetActive(toggle);
			timeWidget.SetActive(toggle);
			closeButton.SetActive(toggle);
			VictoryGroup.SetActive(toggle);
			warehouseWidget.SetActive(toggle);
			PlayerWidgetObj.SetActive(toggle);
			EnemyWidgetObj.SetActive(toggle);
			MaxMaterialsWidgetObj.SetActive(toggle);
			if(toggle)
			{
				_plunderMenu.Show(instant: false);
			}
			else
			{
				_plunderMenu.Hide(instant: true);
			}


			bool showEloResults = _battle != null && !_battle.isTutorial && toggle;
			EloResultsWidgetObj.SetActive(showEloResults);
		}

		public void DisableCloseButton()
		{
			closeButton.SetActive(false);
		}

		public void EnableSquadsLayout()
		{
			squadParent.gameObject.SetActive(true);
		}

		public void EnableSkillsLayout()
		{
			skillsParent.gameObject.SetActive(true);
		}

		/// <summary>
		/// Builds views for squad "1". HideMenu frees views for the same key, so the two lookups
		/// must match.
		/// </summary>
		public void InitCharacters()
		{
			Squad squadModel = _squadWarehouse.Find("1");
			SquadView squadView = _squadController.Show(squadModel, squadParent.transform);
			squadView.SetOnSelectCallback(SelectSkillView);
			_selectableActionsComponents.Add(squadView);

			// Null squad slots are skipped, and only characters with a skill get a SkillView.
			// Every view shares SelectSkillView as its select callback.
			foreach( Character character in squadModel.Characters)
			{
				if(character == null)
				{
					continue;
				}
				CharacterView characterView = _charactersController.FindView(character);
				if (character != null && character.Skill != null)
				{
					// Creates and shows the Skill Views of the Squad
					SkillView skillView = _skillController.Show(character, skillsParent.transform);
					skillView.SetOnSelectCallback(SelectSkillView);
					_selectableActionsComponents.Add(skillView);
				}
			}
		}

		/// <summary>
		/// Acts only while an action is selected. If no room is under the input plane, the
		/// selection stays for another click. Otherwise all views are deselected, the action runs
		/// on the room, a movement analytic is sent and the selection is cleared.
		/// </summary>
		private void OnClickOnGrid(IMessageBusEvent e)
		{
			ClickOnGridEvent castedEvent = e as ClickOnGridEvent;
			if(_selectedSkillView != null)
			{
				RoomView pooledRoom = _baseCampController.GetLastRoomFromInputPlane();
				if(pooledRoom == null)
				{
					return;
				}
				foreach (var skillView in _selectableActionsComponents)
				{
					skillView.Deselect();
				}
				_selectedSkillView.ActivateActionOnRoom(pooledRoom);
				SendTapTapMovementAnalytic();
				_selectedSkillView = null;
			}
		}

		/// <summary>
		/// Works as a toggle. Picking the selected view deselects it and leaves nothing selected;
		/// picking another view deselects all others first, so at most one stays selected.
		/// </summary>
		public void SelectSkillView(Zaltanix.Zombies.Utils.Behaviours.ISelectableAction skillView)
		{
			if(skillView == _selectedSkillView)
			{
				_selectedSkillView.Deselect();
				_selectedSkillView = null;
			}
			else
			{
				_selectedSkillView = skillView;
				foreach (var iSelectable in _selectableActionsComponents)
				{
					if (_selectedSkillView != iSelectable)
					{
						iSelectable.Deselect();
					}
				}
				_selectedSkillView.Select();
			}
		}

		/// <summary>
		/// Sends a TAPTAP_MOVEMENT design event tagged Gameplay and Movement, with no parameters.
		/// </summary>
		private void SendTapTapMovementAnalytic()
		{
			Dictionary<string, string> eventParams = new Dictionary<string, string>();
			List<string> eventTags = new List<string>{ "Gameplay", "Movement"};
			var movementEvent = new DesignEvent("TAPTAP_MOVEMENT", eventParams, eventTags);
			_analytics.SendEvent(movementEvent);
		}

		/// <summary>
		/// The goal icon starts in the defeat color and changes to the victory color only when the
		/// victory payoff plays.
		/// </summary>
		private void InitializeGoal()
		{
			goalIcon.color = defeatIconColor;
			var disposable = _battle.result.Subscribe((value) =>
			{
				// Only a VICTORY result that arrives while the battle is still running starts the
				// effect.
				if(_battle.finished.Value == false && value == Battle.BATTLE_RESULT.VICTORY)
				{
					var particle = _oneShotFxSystem.Provide("FX_FlyingStar") as TravelParticle;
					// The star starts at the first fighter of the first pooled headquarters room,
					// or at the viewport origin when that slot is empty.
					var headquarters = _roomController.FindPool("headquarters").Pool.pooledElements[0].SceneObject.GetComponent<RoomView>();


					Vector3 fromPosition;
					var worshipper = headquarters.Model.Fighters[0];
					if(worshipper != null)
					{
						var characterView = _charactersController.FindView(worshipper);
						fromPosition = characterView.transform.position;
						// WorldToViewportPoint gives x and y in the 0 to 1 range across the view
						// and z as the distance from the camera; a fighter at screen center gives
						// (0.5, 0.5, depth). The menu's own position is then added.
						fromPosition = Camera.main.WorldToViewportPoint(fromPosition);
					}
					else
					{
						fromPosition = Vector3.zero;
					}
					fromPosition += transform.position;

					// The star flies to the goal icon for one second, and the sequence waits that
					// same second before the payoff callback.
					var sequence = DOTween.Sequence();

					particle.transform.position = fromPosition;
					particle.duration = 1.0f;
					particle.stopDelay = 1.0f;
					particle.originPoint = fromPosition;
					particle.targetPoint = goalIcon.transform.position;
					particle.Play();

					sequence.AppendInterval(1.0f);
					sequence.AppendCallback(delegate {
						// Checked again because the battle may finish during the one-second
						// flight; in that case the explosion, sound, color change and banner are
						// skipped.
						if(_battle.finished.Value == false)
						{
							_oneShotFxSystem.Play("FX_ExplosionStar", goalIcon.transform.position);
							_victoryAchievedParticle.Play(true);
							un.Play("star_win", AudioSystem.ECategory.SFX, 1.0f, AudioSystem.EPlayMode.First, AudioSystem.EPriority.ALWAYS_PLAY);
							goalIcon.color = victoryIconColor;
							goalAnimatedElement.Show(false);
						}
					});
				}
			});
			_subscriptions.Add(disposable);
		}

		private void SubscribeUi()
		{
			
			var disposable = _battle.timeLeft.Subscribe((value) =>
			{
				timeLeftLabel.text = value.ToCronometer(TIME_UNIT.MINUTES, TIME_UNIT.SECONDS);
			});
			_subscriptions.Add(disposable);

			disposable = _battle.finished.Subscribe((value) =>
			{
				// Only a true value opens the result popup.
				if (value) {
					ShowBattleResultPopup ();
				}
			});
			_subscriptions.Add(disposable);
		}

		/// <summary>
		/// Stops the victory particle and opens the popup that matches the game mode. Any mode
		/// other than PVE or PVP raises an assertion and shows no popup.
		/// </summary>
		void ShowBattleResultPopup()
		{
			_victoryAchievedParticle.Stop();

			switch (_battle.gameMode) {
			case Battle.GAME_MODE.PVE:
				{
					var menu = _menuProvider.GetMenuNow<PveBattleResultPopup>("UI_PveBattleResultPopup");
					menu.Initialize ();
					menu.Show (false);
					break;
				}
			case Battle.GAME_MODE.PVP:
				{
					var menu = _menuProvider.GetMenuNow<PvpBattleResultPopup>("UI_PvpBattleResultPopup");
					menu.Initialize ();
					menu.Show (false);
					break;
				}
				default:
				{
					UnityEngine.Debug.Assert (false, "SubscribeUI in GameplayMenu isn't defined for the game mode " + _battle.gameMode);
					break;
				}
			}
		}

		void UnsubscribeUi()
		{
			foreach (var subscription in _subscriptions)
			{
				subscription.Dispose();
			}
			_subscriptions.Clear();
		}

		/// <summary>
		/// Frees the skill views and squad view before hiding the widgets, then drops the selection
		/// and the selectable list, which would otherwise still point at freed views.
		/// </summary>
		protected override void HideMenu()
		{
			UnsubscribeUi();

			Squad squadModel = _squadWarehouse.Find("1");
			if(squadModel != null && squadModel.Characters != null)
			{
				foreach (Character character in squadModel.Characters)
				{
					if (character != null && character.Skill != null)
					{
						// Destroys the Skill Views instantiated for the Squad
						_skillController.FreeView(character);
					}
				}
			}

			if (_squadController.View != null)
			{
				_squadController.FreeView();
			}
			DisableWidgets();
			_selectedSkillView = null;
			_selectableActionsComponents.Clear();
		}

		/// <summary>
		/// Asks for surrender confirmation only while the battle is unfinished, and accepting runs
		/// ExitBattle. After the battle ends, the click does nothing here.
		/// </summary>
		public override void OnCloseButtonClick()
		{
			if(!_battleController.IsBattleFinished())
			{
				var confirmMenu = _menuProvider.GetMenuNow<ConfirmationPopup>("UI_ConfirmationPopup");
				confirmMenu.Initialize();
				confirmMenu.SetLocalPosition(Vector3.zero);
				confirmMenu.SetAcceptCallback(ExitBattle);
				confirmMenu.SetCancelCallback(null); // make sure there isn't a cancel callback
				confirmMenu.SetDescription(Language.Get("UI_SURRENDER_CONFIRMATION_POPUP", "UI"));
				confirmMenu.SetAcceptText(Language.Get("UI_ACCEPT", "UI"));
				confirmMenu.SetCancelText(Language.Get("UI_CANCEL", "UI"));
				confirmMenu.EnableCancelButton();
				confirmMenu.Show(instant: false);
			}
		}

		/// <summary>
		/// A missing opponent user falls back to a fixed name and Elo 0. A missing enemy character
		/// falls back to level 0, which is displayed as 1.
		/// </summary>
		private void InitPlayersData()
		{
			SetNickText(PlayerNameLabel, _userController.GetNick());
			SetLevelText(PlayerLevelLabel, _localUser.Level);

			int localUserElo = _userController.GetElo();
			PlayerEloLabel.text = localUserElo.ToDotSeparated ();
			// Each Elo value also selects the arena icon for that rating.
			PlayerEloIcon.sprite = _arenaController.FindArenaIcon(localUserElo) ;

			string enemyUserName = _battle.opponentUser != null ? _battle.opponentUser.nick.Value : "John Doe";

			SetNickText(EnemyNameLabel, enemyUserName);
			SetLevelText(EnemyLevelLabel, _enemyUser != null ? _enemyUser.Level : 0);

			int enemyElo = _battle.opponentUser != null ? _battle.opponentUser.elo.Value : 0;
			EnemyEloLabel.text = enemyElo.ToDotSeparated ();
			EnemyEloIcon.sprite = _arenaController.FindArenaIcon(enemyElo);

			if(_battle.isTutorial == false)
			{
				SetBattleElo();
			}
		}

		/// <summary>
		/// Levels are shown one-based, so a stored 0 reads as 1.
		/// </summary>
		private void SetLevelText(TextMeshProUGUI label, int level)
		{
			label.text = (level + 1).ToString();
		}

		/// <summary>
		/// Splits at the last '#': "Name#1234" becomes "Name" plus "#1234" in small grey rich text,
		/// and "a#b#c" keeps "a#b" as the name. A nick with no '#' is shown as it is.
		/// </summary>
		private void SetNickText(Text label, string nick)
		{
			if(nick.Contains("#"))
			{
				string realNick, discriminator;
				int index = nick.LastIndexOf('#');
				realNick = nick.Substring(0, index);
				discriminator = index < nick.Length ? nick.Substring(index) : string.Empty; 
				label.text = realNick + "<color=#909090><size=16>" + discriminator + "</size></color>";
			} else {
				label.text = nick;
			}
		}

		/// <summary>
		/// Adds up the materials of plundered warehouses. Given a room view, it passes only the
		/// increase since the last report: with warehouses of 100 and 50, the first plunder reports
		/// 100 and the second reports 150 - 100 = 50.
		/// </summary>
		private void RefreshWarehousesLabel(RoomView lastPlunderedRoomView = null)
		{
			int totalPlundered = 0;
			int totalRemaining = 0;

			foreach(RoomModel warehouseModel in _battle.warehouses)
			{
				int warehouseAmount = _battleController.GetWarehouseMaterialAmount(warehouseModel.Data.id);
				if(warehouseModel.hasBeenPlundered)
				{
					totalPlundered += warehouseAmount;
				}
				else
				{
					totalRemaining += warehouseAmount;
				}
			}

			if(lastPlunderedRoomView != null)
			{
				_plunderMenu.LastPlunderedRoom = lastPlunderedRoomView;
				_plunderMenu.Plunder(totalPlundered - _previousTotalPlunder);
				_previousTotalPlunder = totalPlundered;
			}
		}

		/// <summary>
		/// Sets the panel's total to all warehouse materials, plundered or not, and restarts the
		/// running total at zero.
		/// </summary>
		private void InitializePlunder()
		{
			int totalRequired = 0;

			foreach (RoomModel warehouseModel in _battle.warehouses)
			{
				int warehouseAmount = _battleController.GetWarehouseMaterialAmount(warehouseModel.Data.id);
				totalRequired += warehouseAmount;
				
			}

			_previousTotalPlunder = 0;
			_plunderMenu.AvailableToPlunderAmount = totalRequired;
		}

		public void OnWarehousePlundered(RoomView plunderedRoomView)
		{
			RefreshWarehousesLabel(plunderedRoomView);
		}

		/// <summary>
		/// Shows the Elo gain and loss with explicit + and - signs. It is called only outside
		/// tutorials.
		/// </summary>
		private void SetBattleElo()
		{
			winEloAmountLabel.text = "+" + _battle.eloOnVictory;
			loseEloAmountLabel.text = "-" + _battle.eloOnDefeat;
		}
	}
}
