/*
 * Drives one build menu entry for a single room template. InitializeWidget resolves the room's
 * building definition, localizes the title and description, caches the first build resource and
 * cost, loads the room sprite and calls UpdateQuantities. UpdateQuantities compares how many of
 * that building exist with the cap for the main building's level and with the main building
 * requirement. It shows an alert when either one blocks building and passes the outcome to
 * SetInteractable. OnClick acts only on a buildable outcome, then checks position, builder and
 * resources in turn before entering building mode.
 */
namespace Zaltanix.Zombies.UI.Widgets
{
	using Zaltanix.Core.Game;
	using Zaltanix.Core.Game.AssetsProviders;
	using Zaltanix.Core.Game.Base.Sectors;
	using Zaltanix.Core.Game.Base.Warehouses;
	using Zaltanix.Core.Game.Formatters;
	using Zaltanix.Game;
	using Zaltanix.Zombies.Systems.Rooms;
	using Zaltanix.Zombies.Utils;
	using Zaltanix.Zombies.Model.Rooms;
	using Zaltanix.Zombies.Controllers.Config;
	using Zaltanix.Zombies.Controllers.Rooms;
	using Zaltanix.Zombies.Controllers.Taxes;
	using Zaltanix.Zombies.Utils.Localization;
	using Zaltanix.Zombies.UI.Menus;
	using zaltanix.ui;
	using DoozyUI;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;
	using System;
	using Zaltanix.Zombies.Controllers.Hordes;
	using Zaltanix.Zombies.Controllers.News;
	using Zaltanix.Zombies.Systems.Tutorial;
	using Zaltanix.Zombies.UI.Widgets;
    using Zaltanix.Zombies.Controllers.Resources;
	using zaltanix.buildings;
	using Zaltanix.Zombies.Controllers.BaseCamps;
	using zaltanix.corebase.user;
	using Zaltanix.Zombies.Utils.Data;

	public class BuildRoomWidget : Widget
	{
		#region Editor Properties

		/// <summary>
		/// These are localization keys for the alert. The first is used when a higher main building
		/// level would allow building, and it receives that level as an argument. The second is
		/// used when no level's cap is above the current count.
		/// </summary>
		[Header("Parameters")]
		public string mainBuildingRequirementKey;
		public string maxQuantityKey;

		[Header("References")]
		public LocalizedLabel titleLabel;
		public TextMeshProUGUI buildingCostLabel;
		public LocalizedLabel infoLabel;
		public TextMeshProUGUI valueLabel;
		public UIButton button;
		public TextMeshProUGUI durationLabel;
		[SerializeField] private Image _buttonBackground;
		[SerializeField] private Image _buttonIcon;
		[SerializeField] private Image _timeIcon;
		[SerializeField] private Color _blackColor;
		[SerializeField] private Color _lightGreyColor;
		[SerializeField] private Color _greyColor;
		[SerializeField] private Button _button;

		[Header("References - Featured")]
		public Image featuredImage;
		public Material disabledMaterial;

		[Header("References - Alert")]
		public RectTransform alertArea;
		public FormattedLocalizedLabel alertMessageLabel;

		#endregion

		#region Private Fields

		private BuildMenu _buildMenu;

		#endregion

		#region Injections

		[Inject] private BaseCampController _baseCampController;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private RoomController _roomController;
		[Inject] private GameStaticModel _gameStaticModel;
		[Inject] private IWarehouse<global::zaltanix.buildings.Building> _buildingsWarehouse;
		[Inject] private BuildingsController _buildingsController;
		[Inject] private ResourcesController _resourcesController;
		[Inject] private IAssetProvider _assetProvider;
		[Inject(Id = "localplayer")] private global::zaltanix.corebase.user.UserModel _user;
		[Inject] private IconManager _iconManager;
		[Inject] private RoomSystem _roomSystem;

		#endregion

		/// <summary>
		/// These hold the results of the last UpdateQuantities pass. _canBeBuilt gates OnClick and
		/// starts false, so the widget is not buildable until a full pass succeeds.
		/// </summary>
		private int _currentAmount;
		private int _maxAmount;
		/// <summary>
		/// InitializeWidget caches these from the first build resource entry, and OnClick passes
		/// them to the resource check.
		/// </summary>
		private string _resourceId;
		private int _resourceCost;
		private bool _canBeBuilt;

		public RoomStaticModel RoomTemplate { get; set; }

		public void UpdateQuantities()
        {
            featuredImage.material = null;

			_currentAmount = _buildingsController.QuantityOf(RoomTemplate.building_static_id);

			zaltanix.buildings.Building mainBuilding = _buildingsWarehouse.Find(_buildingsController.main_building_id);
			zaltanix.buildings.BuildingStaticModel building = _gameStaticModel.GetBuilding(RoomTemplate.building_static_id);

            // While the tutorial runs, the widget and its button get names built from the building
            // id.
            if (_user.isTutorialRunning)
            {
                gameObject.name = building.id + "BuildMenuWidget";
                button.name = building.id + "Button";
            }

			// On these early returns the alert area, _canBeBuilt and the visuals keep the state
			// they had before this call.
			if (mainBuilding == null)
			{
				Debug.LogError("Failed to find main building with id " + _buildingsController.main_building_id);
				return;
			}

			if (building == null)
			{
				Debug.LogError("Failed to find building template with id " + RoomTemplate.building_static_id);
				return;
			}

			// The cap is read from the per-level table, with the main building level clamped to
			// the table's bounds. With a table of {1, 2, 3}, level 0 gives 1 and level 5 gives 3.
			_maxAmount = building.max_per_main_building_level[Mathf.Clamp(mainBuilding.Level, 0, building.max_per_main_building_level.Length-1)];

			valueLabel.text = string.Format("{0}/{1}", _currentAmount, _maxAmount);
			// Only the first entries of the duration and requirement tables are used here.
			durationLabel.text = _roomSystem.FormatBuildingTime(building.build_duration[0]);

			int mainBuildingRequirement = building.main_building_requeriment[0];
			int currentMainBuildingLevel = mainBuilding.Level;
			if(_currentAmount >= _maxAmount)
			{
				//Si el n√∫mero de edificios es superior al permitido
				mainBuildingRequirement = -1;
				// This finds the lowest main building level index whose cap is above the current
				// count, and the loop stops at the first match. With caps {1, 1, 2}, one building
				// and main level 1, index 2 is found and the alert receives 3.
				for (int i = 0; i < building.max_per_main_building_level.Length && mainBuildingRequirement == -1; i++)
				{
					if(building.max_per_main_building_level[i] > _currentAmount)
					{
						mainBuildingRequirement = i;
					}
				}

				alertArea.gameObject.SetActive(true);
				// An index of 0 and the not-found value -1 both fall through to the
				// maximum-quantity message.
				if(mainBuildingRequirement > 0)
				{
					alertMessageLabel.key = mainBuildingRequirementKey;
					alertMessageLabel.Localize(mainBuildingRequirement + 1);
				}
				else
				{
					alertMessageLabel.key = maxQuantityKey;
					alertMessageLabel.Localize();
				}
				_canBeBuilt = false;
			}
			else if(currentMainBuildingLevel < mainBuildingRequirement)
			{
				//Si el main building es de menor nivel de lo requerido
				alertArea.gameObject.SetActive(true);
				// The main building level is below the requirement, so the label again receives
				// the requirement plus one.
				alertMessageLabel.key = mainBuildingRequirementKey;
				alertMessageLabel.Localize(mainBuildingRequirement + 1);
				_canBeBuilt = false;
			}
			else
			{
				//Si el n√∫mero de edificios y el nivel del main building cumple los requesitos
				featuredImage.material = null;
				alertArea.gameObject.SetActive(false);
				_canBeBuilt = true;
			}

			SetInteractable(_canBeBuilt);
		}

		/// <summary>
		/// This switches between the normal and disabled look: the materials on the featured image
		/// and button images, the text and icon colours, and the Button's interactable flag. The
		/// normal state applies the featured image's default material to all three images.
		/// </summary>
		private void SetInteractable(bool isInteractable)
		{
			if (isInteractable)
			{
				featuredImage.material = featuredImage.defaultMaterial;
				_buttonBackground.material = featuredImage.defaultMaterial;
				_buttonIcon.material = featuredImage.defaultMaterial;
			    buildingCostLabel.color = Color.white;
			    valueLabel.color = Color.white;
                durationLabel.color = Color.white;
                titleLabel.Color = _blackColor;
                _timeIcon.color = Color.white;
				_button.interactable = true;
			}
			else
			{
				featuredImage.material = disabledMaterial;
				_buttonBackground.material = disabledMaterial;
				_buttonIcon.material = disabledMaterial;
				buildingCostLabel.color = _lightGreyColor;
				valueLabel.color = _lightGreyColor;
                durationLabel.color = _lightGreyColor;
				titleLabel.Color = _greyColor;
                _timeIcon.color = _lightGreyColor;
				_button.interactable = false;
			}
		}

		protected override void InitializeWidget()
		{
			// Without a template or a matching building definition, the widget is left unpopulated
			// and UpdateQuantities does not run.
			if (RoomTemplate == null)
			{
				Debug.LogWarning("No room template was set for widget " + this.name);
				return;
			}

			zaltanix.buildings.BuildingStaticModel buildingModel = _gameStaticModel.GetBuilding(RoomTemplate.building_static_id);

			if (buildingModel == null)
			{
				Debug.LogWarning("No building with id " + RoomTemplate.building_static_id + " was found in the warehouse.");
				return;
			}

			// The title and description keys come from the uppercased room id, with _DESCRIPTION
			// appended for the description.
			titleLabel.key = RoomTemplate.id.ToUpper();
			titleLabel.Localize();

			_resourceId = buildingModel.build_resource_1[0];
			_resourceCost = buildingModel.build_cost_1[0];

			buildingCostLabel.text = _resourceCost.ToString();

			infoLabel.key = RoomTemplate.id.ToUpper() + "_DESCRIPTION";
			infoLabel.Localize();

			UpdateQuantities();

			featuredImage.sprite = _assetProvider.ProvideResourceByName<Sprite>("Zaltanix/Zombies/Sprites/Rooms/"+RoomTemplate.id);
		}

		protected override void CleanWidget()
		{
		}

		public void OnClick()
		{
			if (RoomTemplate == null)
			{
				return;
			}

			// This relies on the last UpdateQuantities result, so quantities must be refreshed
			// after buildings change for the click to reflect them.
			if (!_canBeBuilt)
			{
				return;
			}

			Vector2 position = _baseCampController.FindBestPositionForBuilding(_baseCampController.View.Model, RoomTemplate);

			if (_baseCampController.IsSectorGridCoordinatesValid(_baseCampController.View.Model, position))
			{
					// The resource check runs only after the builder check succeeds, and building
					// mode is entered only after both pass. The builder failure callback does
					// nothing.
					_resourcesController.CheckBuilder(RoomTemplate,
						() => {
							_resourcesController.CheckResource(_resourceId, _resourceCost, () =>
							{
								_baseCampController.View.EnterBuildingMode(RoomTemplate);
							});
						},
						() =>
						{
						});
			}
			else
			{
				// The localized room name is inserted into the no-valid-position message, and that
				// same text is passed as both strings of the notification.
				string id = LocalizationSystem.Localize(RoomTemplate.id, LocalizationSystem.ECategory.Rooms);
				string text = string.Format(LocalizationSystem.Localize("RO_NO_VALID_POSITION", LocalizationSystem.ECategory.Rooms), id);
				UIManager.ShowNotification("Notification-Zombies", 3.5f, false, text, text);
			}
		}
	}
}
