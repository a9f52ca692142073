/*
 * Shows one arena entry: its localized name, zone, an Elo requirement or tutorial progress, its
 * reward views sorted by rarity, and a featured image tinted by lock state. Show builds
 * _rewardsViews and then calls RefreshState, which picks playable, unlocked or locked from the
 * player's Elo and the progress of every tutorial arena. A battle click checks the nickname and
 * one unit of supplies, then follows one of two paths. The tutorial path builds the opponent from
 * a chapter level's base camp, and the PvP path asks the enemy provider for one. Both paths rebind
 * a Battle in the project container and enter scene 2.
 */
using System.Collections.Generic;
using Zaltanix.Assets.Zaltanix.Zombies.Calls.User;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Injection;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Model.Arena;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;
using Zenject;
using zaltanix.corebase.user;
using zaltanix.ui;
using zaltanix.kernel;
using zaltanix.buildings;
using zaltanix.coreserver.calls;
using zaltanix.core.model.character;
using Chapter = Zaltanix.Zombies.Model.PvE.Chapter;

namespace Zaltanix.Zombies.Views.Arenas
{
	public class ArenaUIView : View<Arena>
	{
		/// <summary>
		/// Passed to zoneLabel.Localize in Show, so it must hold its value before the model is
		/// shown.
		/// </summary>
		[HideInInspector]
		public int index;

		public FormattedLocalizedLabel zoneLabel;
		public Image zoneIcon;
		public LocalizedLabel nameLabel;
		public Transform rewardsContainer;

		public Image featuredImage;

		public UIButton battleButton;
		public TextMeshProUGUI requiredEloLabel;
		public Image eloIcon;

		/// <summary>
		/// featuredImage uses normalMaterial when the arena is unlocked or playable and
		/// greyscaleMaterial when it is locked.
		/// </summary>
		[Header("Materials")]

		public Material normalMaterial;
		public Material greyscaleMaterial;

		[Inject]
		private GameStaticModel _staticModel;

		/// <summary>
		/// Used as the local player of every Battle built here, and as the source of the main
		/// character level in analytics.
		/// </summary>
		[Inject(Id = "localplayer")]
		private GameDynamicModel _dynamicModel;

		[Inject]
		private zaltanix.kernel.Kernel _kernel;

		[Inject]
		private IAnalyticsProvider _analytics;

		[Inject]
		private UserController _userController;

        [Inject]
        private MenuProvider _menuProvider;

		[Inject]
		private ArenaRewardsController _rewardsController;

        [Inject]
        private BuildingsController _buildingsController;

		[Inject]
		private IEnemyProvider _enemyProvider;

		[Inject]
		private IconManager _iconManager;

		[Inject]
		private IWarehouse<Progress> _progressWarehouse;

		[Inject]
		private IWarehouse<Chapter> _chapterWarehouse;

		[Inject]
		private IWarehouse<Core.Game.Arenas.Arena> _arenasWarehouse;

		[Inject(Id = "localplayer")]
		private UserModel _userModel;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private CallConsumeResource.Factory _callConsumeResource;

		[Inject]
		private IAssetProvider _assetProvider;

		/// <summary>
		/// Null until Show runs, so AsPlayable, AsUnlocked, AsLocked and RefreshState must not be
		/// called before Show.
		/// </summary>
		private ArenaRewardView[] _rewardsViews;

		/// <summary>
		/// AsUnlocked hides the battle button, so it must run first and the button is re-enabled
		/// after it.
		/// </summary>
		public void AsPlayable()
		{
			AsUnlocked();
			battleButton.gameObject.SetActive(true);
		}

		public void AsUnlocked()
		{
			for (int i = 0; i < _rewardsViews.Length; i++)
			{
				_rewardsViews[i].AsUnlocked();
			}
			featuredImage.material = normalMaterial;
			battleButton.gameObject.SetActive(false);
		}

		public void AsLocked()
		{
			for (int i = 0; i < _rewardsViews.Length; i++)
			{
				_rewardsViews[i].AsLocked();
			}
			featuredImage.material = greyscaleMaterial;
			battleButton.gameObject.SetActive(false);
		}

		protected override void Show(Arena model)
		{
			Arena arena = model;

			nameLabel.key = arena.Template.id;
			nameLabel.Localize();

			// Tutorial arenas show progress instead of Elo, for example Level 2 and MaxProgress 5
			// give "2/5". Other arenas show MinElo with a plus sign, for example 1200 gives
			// "1200+".
			if (arena.IsTutorial)
			{
                eloIcon.gameObject.SetActive(false);
				if (arena.Progress != null)
				{
					requiredEloLabel.text = string.Format("{0}/{1}", arena.Progress.Level, arena.MaxProgress);
				}
                else
                {
                    Debug.LogError("Failed to find progress for " + arena.Id);
                }
			}
			else
			{
                eloIcon.gameObject.SetActive(true);
				requiredEloLabel.text = arena.MinElo + "+";
			}

			zoneLabel.Localize(index);
			zoneIcon.sprite = _iconManager.Get(arena.Pin);


			// The sort runs on this copy, so the order of arena.Rewards in the model stays
			// unchanged.
			List<ArenaReward> rewards = new List<ArenaReward>(arena.Rewards);

			//1. Create the rewards views
			_rewardsViews = new ArenaRewardView[rewards.Count];

			//2. Sort the rewards by rarity
			rewards.Sort((ArenaReward a, ArenaReward b) =>
				{
					// Rewards are ordered by ascending rarity of the character each RewardId
					// names, so every reward must refer to a character in the static model.
					CharacterStaticModel chA = _staticModel.GetCharacter(a.RewardId);
					CharacterStaticModel chB = _staticModel.GetCharacter(b.RewardId);

					return chA.rarity.CompareTo(chB.rarity);
				});

			for (int i = 0; i < rewards.Count; i++)
			{
				// The array was just allocated, so each slot is null and every reward gets a view
				// from the rewards controller.
				ArenaRewardView rewardView = _rewardsViews[i];

				if (rewardView == null)
				{
					rewardView = _rewardsController.Show(rewards[i]);
				}
				
				rewardView.transform.SetParent(rewardsContainer);
				_rewardsViews[i] = rewardView;
			}

			// The sprite is loaded by name from a fixed resources folder joined with the model's
			// FeaturedImage value.
			featuredImage.sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Arenas/"+model.FeaturedImage);

			// Runs last because the state methods iterate the reward views filled in above.
			RefreshState();
		}

		/// <summary>
		/// Views are released by passing the model's reward entries to the controller, not by
		/// walking _rewardsViews.
		/// </summary>
		public override void Clean()
		{
			for(int i = 0; i < Model.Rewards.Count; i++)
			{
				_rewardsController.FreeView(Model.Rewards[i]);
			}
		}

		/// <summary>
		/// For a tutorial arena, unfinished progress makes it playable, finished progress plus all
		/// tutorials finished makes it unlocked, and otherwise it is locked. For other arenas with
		/// MinElo 1000 and MaxElo 1500, once all tutorials are finished an Elo of 1200 is playable,
		/// 1600 is unlocked, and 900 is locked.
		/// </summary>
		public void RefreshState()
		{
			if(Model.IsTutorial)
			{
				if (IsPlayable())
				{
					AsPlayable();
				}
				else if(IsTutorialComplete())
				{
					AsUnlocked();
				}
				else
				{
					AsLocked();
				}

			}
			else
			{
				if (IsPlayable())
				{
					AsPlayable();
				}
				else if (HasEnoughElo() && IsTutorialComplete())
				{
					AsUnlocked();
				}
				else
				{
					AsLocked();
				}
			}
		}

		/// <summary>
		/// Compares the main building's level with pvp_min_level from the configuration, which must
		/// be the Zombies configuration type.
		/// </summary>
		private bool HasEnoughLevel()
		{
            Zaltanix.Zombies.Model.Config.ConfigurationStaticModel config = _staticModel.GetConfiguration() as Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;
            int minLevel = config.pvp_min_level;

            int mainBuildingLevel = _buildingsController.GetData(_buildingsController.main_building_id).level;

            return mainBuildingLevel >= minLevel;
		}

		private bool HasNick()
		{
			// The nickname "guest" counts as having no nickname.
			return (_userController.GetNick() != "guest");
		}

		private bool HasSupplies()
		{
			int amount = _userController.GetResourceAmount("supplies");
			return amount > 0;
		}

		public bool HasEnoughElo()
		{
			return _userController.GetElo() >= Model.MinElo;
		}

		/// <summary>
		/// True when no tutorial arena in the warehouse has Level below MaxProgress, including when
		/// the warehouse holds no tutorial arenas. Every entry is cast to the Zombies arena type
		/// and its Progress is read.
		/// </summary>
		private bool IsTutorialComplete()
		{
			//Check tutorial progress
			foreach (var a in _arenasWarehouse)
			{
				Zaltanix.Zombies.Model.Arena.Arena arena = a as Zaltanix.Zombies.Model.Arena.Arena;

				if(arena.IsTutorial && arena.Progress.Level < arena.MaxProgress)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A tutorial arena is judged only by its own progress. Other arenas need every tutorial
		/// finished and an Elo from MinElo inclusive up to MaxElo exclusive.
		/// </summary>
		public bool IsPlayable()
		{
			if(Model.IsTutorial)
			{
				return Model.Progress.Level < Model.MaxProgress;
			}

			//Check tutorial progress, if not completed it is not playable
			foreach (var a in _arenasWarehouse)
			{
				Zaltanix.Zombies.Model.Arena.Arena arena = a as Zaltanix.Zombies.Model.Arena.Arena;

				if(arena.IsTutorial && arena.Progress.Level < arena.MaxProgress)
				{
					return false;
				}
			}

			int elo = _userController.GetElo();

			return elo >= Model.MinElo && elo < Model.MaxElo;
		}

		private void GoFight()
		{
			if(Model.IsTutorial)
			{
				GoFightTutorial();
			}
			else
			{
				GoFightPvP();
			}


		}

		/// <summary>
		/// Progress is looked up by arena id, and its Level indexes the "arena" chapter's Levels
		/// from zero, so Level 2 selects the third level. IsPlayable keeps Level below MaxProgress,
		/// and the chapter must hold at least that many levels.
		/// </summary>
		private void GoFightTutorial()
		{
			SendTutorialAttackAnalytic();

			Progress progress = _progressWarehouse.Find(Model.Id);

			Chapter chapter = _chapterWarehouse.Find("arena");

			Level level = chapter.Levels[progress.Level];

			GameDynamicModel enemy = GenerateEnemyGameModel(level);

			// Rebinding under the "rival" id makes later resolutions of the rival model return
			// this generated opponent.
			InjectionSystem.Zenject.Rebind<GameDynamicModel>("rival").FromInstance(enemy);

			SendTutorialAnalytic(progress);

			var callConsumeResource = _callConsumeResource.Create ();
			callConsumeResource.amount = 1;
			callConsumeResource.resource = "supplies";
			// The call gets no callbacks, so the battle starts below without waiting for the
			// server's answer.
			callConsumeResource.Call (null, null);

			StartTutorialBattle(enemy, level.Id, true);
		}

		/// <summary>
		/// Fills the model resolved from the container with every base camp room's building, room
		/// data and non-null improvements, then with the base camp's characters.
		/// </summary>
		private GameDynamicModel GenerateEnemyGameModel(Level level)
		{
			GameDynamicModel game = InjectionSystem.Zenject.Resolve<GameDynamicModel> ();

			//Convert BaseCamp model to the PvP model
			foreach (var roomModel in level.BaseCamp)
			{
				game.SetBuilding(roomModel.Building.Id, roomModel.Building.Data);
				game.SetRoom(roomModel.Id, roomModel.Data);

				for (int i = 0; i < roomModel.Improvements.Length; i++)
				{
					if (roomModel.Improvements[i] == null) { continue; }
					game.SetRoomImprovement(
						roomModel.Improvements[i].Id, 
						roomModel.Improvements[i].Data);
				}
			}

			foreach (var character in level.BaseCamp.Characters)
			{
				game.SetCharacter(character.Id, character.Data);
			}
				

			return game;
		}

		/// <summary>
		/// On success the enemy is logged and analytics are sent before the battle starts. On
		/// failure a localized notification shows for 3.5 seconds and the loading popup is hidden.
		/// </summary>
		private void GoFightPvP()
		{
			_enemyProvider.Provide(
				enemy =>
				{
					Debug.Log("#ARENA#Found enemy " + enemy.Id);

					SendPvPAttackAnalytic();

					StartBattle(enemy);
				}
				,
				() =>
				{
					string msg = LocalizationSystem.Localize("UI_ARENA_SEARCH_FAILED", LocalizationSystem.ECategory.UI);

					UIManager.ShowNotification("Notification-Zombies", 3.5f, false, string.Empty, msg);

					LoadingPopup loadingMenu = _menuProvider.GetMenuNow<LoadingPopup>("UI_LoadingPopup");

					loadingMenu.Hide(false);
				} );
		}

		/// <summary>
		/// Only GoFightPvP calls this and it passes no flag, so isTutorial stays false and no
		/// tutorial progress is attached.
		/// </summary>
		private void StartBattle(Enemy enemy, bool isTutorial = false)
		{
			Battle battle = new Battle
			{
				opponentId = enemy.Id,
				gameMode = Battle.GAME_MODE.PVP,
				localPlayer = _dynamicModel,
				isTutorial = isTutorial
			};

			if(isTutorial)
			{
				battle.tutorialProgress = Model.Progress;
			}

			// The Battle is bound in the project-wide container so that it can still be resolved
			// after the scene change.
			ProjectContext.Instance.Container.Rebind<Battle>().FromInstance(battle);

			//Load scene 2: Battle Screen
			SceneModel sceneModel = _kernel.settings.GetSceneById(2);

			_kernel.EnterScene(sceneModel);
		}

		/// <summary>
		/// Unlike StartBattle, this sets the opponent model directly, and enemyId receives the
		/// level id.
		/// </summary>
		private void StartTutorialBattle(GameDynamicModel enemy, string enemyId, bool isTutorial = false)
		{
			Battle battle = new Battle
			{
				opponentId = enemyId,
				gameMode = Battle.GAME_MODE.PVP,
				localPlayer = _dynamicModel,
				isTutorial = isTutorial,
				opponent =	enemy
			};

			//insert plunderables
			foreach (var item in enemy.buildings)
			{
				// Only buildings whose template is "warehouse" become plunderables, keyed by
				// building id with their stored resources.
				if(item.Value.templateId=="warehouse")
				{
					battle.plunderables.Add (item.Key, item.Value.storedResources);
				}
			}

			if(isTutorial)
			{
				battle.tutorialProgress = Model.Progress;
			}

			ProjectContext.Instance.Container.Rebind<Battle>().FromInstance(battle);

			//Load scene 2: Battle Screen
			SceneModel sceneModel = _kernel.settings.GetSceneById(2);

			_kernel.EnterScene(sceneModel);
		}

		/// <summary>
		/// Tutorial arenas skip the nickname requirement. Without a nickname, the nickname popup
		/// opens, and its OnSuccess calls GoFight without going through CheckResource.
		/// </summary>
		public void OnBattleButtonClicked()
		{
			if(HasNick() || Model.IsTutorial)
			{
				_resourcesController.CheckResource ("supplies", 1, delegate() {
					GoFight();
				});
			}
			else
			{
				_menuProvider.GetMenu<NicknameMenu>("UI_Nickname_Popup", menu =>
					{
						menu.Initialize();
						menu.OnSuccess = GoFight;
						menu.Show();
					});
			}
		}

		/// <summary>
		/// Sends PVP_ATTACK twice: first with the keys Balance and PVP, then with the main
		/// character's level added as a key, using 0 when there is no main character. It then
		/// records a sink of one unit of supplies.
		/// </summary>
		public void SendPvPAttackAnalytic()
		{
			//Normal analytic
			Dictionary<string, string> parameters = new Dictionary<string, string>();

			List<string> keys = new List<string>
				{
					"Balance",
					"PVP"
				};

			DesignEvent deEvent = new DesignEvent("PVP_ATTACK", parameters, keys);

			_analytics.SendEvent(deEvent);



			CharacterDynamicModel character = _dynamicModel.GetMainCharacter();

			int level = character != null ? character.level : 0;

			keys.Add(level.ToString());

			deEvent = new DesignEvent("PVP_ATTACK", parameters, keys);

			_analytics.SendEvent(deEvent);

			ResourceEvent resEvent = new ResourceEvent(
				ResourceEvent.EType.Sink, 
				"Gameplay", 
				"PvP", 
				1, 
				"supplies");

			_analytics.SendEvent(resEvent);
		}

		/// <summary>
		/// Sends a single PVP_ATTACK event marked with a TUTORIAL key and no level or resource
		/// event.
		/// </summary>
		public void SendTutorialAttackAnalytic()
		{
			//Normal analytic
			Dictionary<string, string> parameters = new Dictionary<string, string>();

			List<string> keys = new List<string>
				{
					"Balance",
					"PVP",
					"TUTORIAL"
				};

			DesignEvent deEvent = new DesignEvent("PVP_ATTACK", parameters, keys);

			_analytics.SendEvent(deEvent);
		}

		/// <summary>
		/// The level goes into the parameters as user_level rather than into the keys.
		/// </summary>
		public void SendPvPAttackFailedAnalytic()
		{
			//Normal analytic
			Dictionary<string, string> parameters = new Dictionary<string, string>();

			int level = _dynamicModel.GetMainCharacter().level;
			parameters.Add("user_level", level.ToString());

			List<string> keys = new List<string>
			{
				"PvP"
			};

			DesignEvent deEvent = new DesignEvent("PVP_ATTACK_FAILED", parameters, keys);

			_analytics.SendEvent(deEvent);
		}

		public void SendTutorialAnalytic(Progress progress)
		{

		}
	}
}
