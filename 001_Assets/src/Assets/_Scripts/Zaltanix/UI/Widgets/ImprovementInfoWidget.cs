/*
 * Shows a pop-up for one room improvement, either built (RoomImprovement set) or not yet built
 * (only StaticModel set), and runs its build or upgrade. Callers set the room, models, index,
 * position and callback, then call Show, which places the widget and picks a locked, max-level or
 * purchasable state. Pressing a price button switches, one frame later, to a confirm button and
 * redraws the stats with next-level values. Confirming checks the resource through
 * ResourcesController, then upgrades or creates through RoomSystem or hands off to the base camp
 * view's build mode. Update hides the widget on a touch outside it, except while the resource
 * check is running.
 */
using System.Collections;
using Zaltanix.Game;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Resources;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Localization;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using TMPro;

namespace Zaltanix.Zombies.UI.Widgets
{
	public class ImprovementInfoWidget : MonoBehaviour
	{
		/// <summary>
		/// Raised after a successful build or upgrade, just before the widget hides.
		/// </summary>
		public delegate void OnUpgraded();

		[SerializeField]
		private TextMeshProUGUI _descriptionLabel;
#pragma warning disable 0649
		[SerializeField]
		private SpecField[] _specFields;

		[SerializeField]
		private PriceButton _resourcesUpgradeButton;

		[SerializeField]
		private PriceButton _premiumUpgradeButton;

		[SerializeField]
		private DoozyUI.UIElement _uiElement;

		[SerializeField]
		private RectTransform _widgetRectTransform;

		[SerializeField]
		private TextMeshProUGUI _lockedLabel;

		[SerializeField]
		private Button _confirmUpgradeButton;

		[Header("Parameters")]
		[SerializeField]
		private Vector3 _positionOffset;

		// This info widget has two modes, showing the information
		// of an improvement already built, or of an improvement not built yet; for the second mode 
		// only the static model of the improvement is used.
		public RoomImprovement RoomImprovement { get; private set; }
		/// <summary>
		/// Needed in both modes, because the description and type are always read from it, so it
		/// must be set even when RoomImprovement is.
		/// </summary>
		public RoomImprovementStaticModel StaticModel { get; private set; }
		public RoomModel Room { get; private set; }
		/// <summary>
		/// Slot index passed to CreateImprovement when an improvement with no position is built.
		/// </summary>
		public int Index { get; private set; }

		private OnUpgraded _upgradeCallback;
		/// <summary>
		/// Set when the widget is shown and put back on Hide.
		/// </summary>
		private Vector3 _oldPosition;
		private Vector3 _newPosition;
		/// <summary>
		/// True while the confirm button is showing; it switches the stats to current-and-next
		/// values and shrinks the area Update treats as inside down to the confirm button.
		/// </summary>
		private bool _isConfirmUpgradeButtonEnabled;
		private RectTransform _confirmUpgradeButtonRectTransform;
		/// <summary>
		/// Kept so that a second price-button press can stop a pending switch before it runs.
		/// </summary>
		private Coroutine _waitAndEnableConfirmUpgradeButtonCoroutine;

		[Inject]
		private UIController _ui;
		
		[Inject]
		private RoomSystem _roomSystem;

		[Inject]
		private BaseCampController _baseCampController;

		[Inject]
		private zaltanix.buildings.BuildingsController _buildingsController;

		[Inject]
		private ResourcesController _resourcesController;

		[Inject]
		private IconManager _iconManager;

		// The data used in the upgrade process
		private string _resourceId;
		private int _resourceCost;

		/// <summary>
		/// Filled by EnableUpgradeButtons together with the resource fields and spent when a
		/// confirm button is pressed.
		/// </summary>
		private string _premiumResourceId;
		private int _premiumCost;

		// Disabled while the resources check is in progress, so the widget
		// doesn't close itself on touches that belong to that check.
		private bool _isAutoCloseEnabled;
		
		

		private void Awake()
		{
			// Cached once because Update tests touches against this rect on every frame while
			// confirming.
			_confirmUpgradeButtonRectTransform = _confirmUpgradeButton.GetComponent<RectTransform>();
			gameObject.GetComponent<RectTransform>();
		}

		public void SetUpgradeCallback (OnUpgraded upgradeCallback)
		{
			_upgradeCallback = upgradeCallback;
		}

		public void SetRoomImprovement (RoomImprovement roomImprovement)
		{
			RoomImprovement = roomImprovement;
		}

		public void SetRoomImprovementStaticModel (RoomImprovementStaticModel staticModel)
		{
			StaticModel = staticModel;
		}

		public void SetRoom(RoomModel room)
		{
			Room = room;
		}

		public void SetIndex (int index)
		{
			Index = index;
		}

		/// <summary>
		/// Only stored; it takes effect on the next Show, which adds _positionOffset.
		/// </summary>
		public void SetPosition (Vector3 position)
		{
			_newPosition = position;
		}

		/// <summary>
		/// Expects Room and StaticModel to be set beforehand; auto-close is turned back on and
		/// Refresh drops any confirm state left from before.
		/// </summary>
		public void Show ()
		{
			_uiElement.Show(false);
			_isAutoCloseEnabled = true;
			OnInAnimationStart ();
			Refresh ();
		}

		private void Refresh ()
		{
			if (RoomImprovement != null)
			{
				// Checks run in order: max level comes first, so an improvement at level 3 of 3
				// shows as maxed even if the room level is too low; otherwise the room must reach
				// UpgradeRoomLevelRequired.
				bool needRoomLevelUpgradeToUpgradeImprovement = RoomImprovement.Level >= RoomImprovement.MaxLevel;
				bool accomplishRoomLevelToUpgradeImprovement = Room.Level >= RoomImprovement.UpgradeRoomLevelRequired;

				if (needRoomLevelUpgradeToUpgradeImprovement)
				{
					ShowAsMaxLevelReached ();
				}
				else if (!accomplishRoomLevelToUpgradeImprovement)
				{
					ShowAsNotUpgradable ();
				}
				else
				{
					ShowAsUpgradable ();
				}
			}
			else
			{
				// Only the first entry of room_level_required gates creation, e.g. a room at level
				// 1 with a requirement of 2 shows as locked.
				bool notAccomplishRoomLevel = Room.Level < StaticModel.room_level_required[0];
				if(notAccomplishRoomLevel)
				{
					ShowAsNotCreable ();
				}
				else
				{
					ShowAsCreable ();
				}
			}

			// Every refresh starts without the confirm button, so the stats below show single
			// current values.
			_confirmUpgradeButton.gameObject.SetActive (false);
			_isConfirmUpgradeButtonEnabled = false;

			RefreshLabels ();
			RefreshRoomStats ();
		}

		private void RefreshLabels ()
		{
			_descriptionLabel.text = LocalizationSystem.Localize (StaticModel.description, LocalizationSystem.ECategory.Improvements);
		}

		private void ShowAsCreable ()
		{
			_lockedLabel.gameObject.SetActive (false);
			EnableUpgradeButtons ();
		}

		private void ShowAsNotCreable ()
		{
			_lockedLabel.gameObject.SetActive (true);

			string roomName = LocalizationSystem.Localize (Room.Template.id.ToUpper (), LocalizationSystem.ECategory.Rooms).ToLower ();
			// The required level is shown one higher than the stored number, so a stored 2 appears
			// as 3.
			_lockedLabel.text = string.Format (LocalizationSystem.Localize ("UI_IMPROVEMENT_INFO_WIDGET_ROOM_LEVEL_REQUIRED", LocalizationSystem.ECategory.UI),
				roomName, (StaticModel.room_level_required[0] + 1).ToString ());

			DisableUpgradeButtons ();
		}

		private void ShowAsMaxLevelReached ()
		{
			_lockedLabel.gameObject.SetActive (false);
			DisableUpgradeButtons ();
		}

		private void ShowAsNotUpgradable ()
		{
			_lockedLabel.gameObject.SetActive (true);

			string roomName = LocalizationSystem.Localize (Room.Template.id.ToUpper (), LocalizationSystem.ECategory.Rooms).ToLower ();
			_lockedLabel.text = string.Format (LocalizationSystem.Localize ("UI_IMPROVEMENT_INFO_WIDGET_ROOM_LEVEL_REQUIRED", LocalizationSystem.ECategory.UI),
				roomName, (RoomImprovement.UpgradeRoomLevelRequired + 1).ToString ());

			DisableUpgradeButtons ();
		}

		private void ShowAsUpgradable ()
		{
			_lockedLabel.gameObject.SetActive (false);
			EnableUpgradeButtons ();
		}

		private void RefreshRoomStats ()
		{
			// The type string from the static model chooses which stats fill the spec fields; the
			// default case only asserts and leaves the fields as they were.
			switch (StaticModel.type.ToEnum (RoomImprovement.EType.Defense))
			{
				case RoomImprovement.EType.Production:
					RefreshProductionImprovement ();
					break;
				case RoomImprovement.EType.Defense:
					RefreshDefenseImprovement ();
					break;
				case RoomImprovement.EType.Walls:
					RefreshWallsImprovement ();
					break;
				default:
					Debug.Assert (false, "Show in ImprovementInfowidget isn't defined for the room improvement type " + RoomImprovement.Type);
					break;
			}
		}
		
		private void RefreshProductionImprovement ()
		{
			// The icon is the resource that the room's building produces at the room's current
			// level.
			var iconSprite = _iconManager.Get(Room.Building.GetResourceProduced(Room.Level));

			if (RoomImprovement != null)
			{
				int nextLevel = RoomImprovement.Level + 1;

				if (_isConfirmUpgradeButtonEnabled)
				{
					// Boost values are multiplied by 100 for display, e.g. 0.15 shows as 15.
					EnableSpecField (0, "AT_PRODUCTION_BOOST",iconSprite, Color.white, "AT_PRODUCTION_BOOST_VALUE",
						RoomImprovement.ProductionBoost * 100f, RoomImprovement.GetProductionBoost (nextLevel) * 100f);
				}
				else
				{
					EnableSpecField (0, "AT_PRODUCTION_BOOST", iconSprite, Color.white, "AT_PRODUCTION_BOOST_VALUE",
						RoomImprovement.ProductionBoost * 100f);

				}

				DisableSpecField (1);
			}
			else
			{
				// An improvement not yet built shows the first level's boost from the static table
				// as stored.
				EnableSpecField (0, "AT_PRODUCTION_BOOST", iconSprite, Color.white, "AT_PRODUCTION_BOOST_VALUE",
					StaticModel.production_boost [0]);

				DisableSpecField (1);
			}
		}

		private void RefreshDefenseImprovement ()
		{
			var damageSprite = _iconManager.Get("damage_second");
			var hpSprite = _iconManager.Get("life");
			if (RoomImprovement != null)
			{
				int nextLevel = RoomImprovement.Level + 1;

				if (_isConfirmUpgradeButtonEnabled)
				{
					EnableSpecField (0, "AT_DPS",damageSprite, Color.white, "AT_DPS_VALUE",
						RoomImprovement.Dps, RoomImprovement.GetDps (nextLevel));
					EnableSpecField (1, "AT_RESISTANCE", hpSprite, Color.white, "AT_RESISTANCE_VALUE",
						RoomImprovement.HealthPointsCapacity, RoomImprovement.GetHealthPointsCapacity (nextLevel));
				}
				else
				{
					EnableSpecField (0, "AT_DPS",damageSprite, Color.white, "AT_DPS_VALUE", RoomImprovement.Dps);
					EnableSpecField (1, "AT_RESISTANCE",hpSprite, Color.white, "AT_RESISTANCE_VALUE", RoomImprovement.HealthPointsCapacity);
				}
			}
			else
			{
				// DPS is damage divided by attack time, e.g. damage 10 with attack_speed 0.5 gives
				// 20.
				float dps = StaticModel.damage [0] * (1f / StaticModel.attack_speed [0]);
				EnableSpecField (0, "AT_DPS",damageSprite, Color.white, "AT_DPS_VALUE", dps);

				EnableSpecField (1, "AT_RESISTANCE", hpSprite, Color.white, "AT_RESISTANCE_VALUE", StaticModel.hp [0]);
			}
		}

		private void RefreshWallsImprovement ()
		{
			var wallsSprite = _iconManager.Get("walls");
			if (RoomImprovement != null)
			{
				int nextLevel = RoomImprovement.Level + 1;

				if (_isConfirmUpgradeButtonEnabled)
				{
					EnableSpecField (0, "AT_RESISTANCE", wallsSprite,Color.white, "AT_RESISTANCE_VALUE",
						RoomImprovement.HealthPointsCapacity, RoomImprovement.GetHealthPointsCapacity (nextLevel));
				}
				else
				{
					EnableSpecField (0, "AT_RESISTANCE", wallsSprite, Color.white, "AT_RESISTANCE_VALUE", RoomImprovement.HealthPointsCapacity);
				}

				DisableSpecField (1);
			}
			else
			{ 
				EnableSpecField (0, "AT_RESISTANCE", wallsSprite, Color.white, "AT_RESISTANCE_VALUE", StaticModel.hp [0]);

				DisableSpecField (1);
			}
		}

		/// <summary>
		/// Shows the current and next values; the levels are passed as -1 when no built improvement
		/// exists.
		/// </summary>
		private void EnableSpecField (int specIndex, string nameKey, Sprite iconSprite, Color colorTint, string valueFormatKey,
			float value, float nextValue)
		{
			SpecField specField = _specFields [specIndex];
			int currentLevel = -1;
			int maxLevel = -1;

			if (RoomImprovement != null)
			{
				currentLevel = RoomImprovement.Level;
				maxLevel = RoomImprovement.MaxLevel;
			}

			specField.Enable (nameKey, iconSprite, colorTint, valueFormatKey, value, nextValue, currentLevel, maxLevel);
		}

		/// <summary>
		/// Shows the current value only, with no level data.
		/// </summary>
		private void EnableSpecField (int specIndex, string nameKey, Sprite iconSprite, Color colorTint, string valueFormatKey, float value)
		{
			SpecField specField = _specFields [specIndex];

			specField.Enable (nameKey, iconSprite, colorTint, valueFormatKey, value, false);
		}

		private void DisableSpecField (int specIndex)
		{
			SpecField specField = _specFields [specIndex];
			specField.Disable ();
		}

		/// <summary>
		/// Loads the price data that the confirm handlers spend later: a built improvement uses its
		/// upgrade cost and the premium cost for its next level, and an unbuilt one uses the first
		/// build entry of its static model.
		/// </summary>
		private void EnableUpgradeButtons ()
		{
			_resourcesUpgradeButton.gameObject.SetActive (true);
			_premiumResourceId = _buildingsController.resources.GetPremiumId();

			if (RoomImprovement != null)
			{
				_resourceId = RoomImprovement.UpgradeResource;
				_resourceCost = RoomImprovement.UpgradeCost;
				_premiumCost = _roomSystem.CalculateUpgradeImprovementPremiumCost (RoomImprovement.Id, RoomImprovement.Level + 1); ;
			}
			else
			{
				_resourceId = StaticModel.build_resource [0];
				_resourceCost = StaticModel.build_cost [0];
				_premiumCost = _roomSystem.CalculateUpgradeImprovementPremiumCost (StaticModel.id);
			}

			_resourcesUpgradeButton.priceLabel.text = _resourceCost.ToDotSeparated ();
			_premiumUpgradeButton.priceLabel.text = _premiumCost.ToDotSeparated ();
		}

		/// <summary>
		/// Only the resources button is hidden; the premium button keeps its state.
		/// </summary>
		private void DisableUpgradeButtons ()
		{
			_resourcesUpgradeButton.gameObject.SetActive (false);
		}

		/// <summary>
		/// Clears the callback and models, so a later Show needs them set again; auto-close stays
		/// enabled.
		/// </summary>
		public void Hide ()
		{
			_upgradeCallback = null;
			RoomImprovement = null;
			StaticModel = null;
			Room = null;

			_uiElement.Hide(false);
			OnOutAnimationStart ();
		}

		public void OnInAnimationStart ()
		{
			// The offset is added on each show, and the result is stored so that Hide can put the
			// widget back there.
			Vector3 position = _newPosition + _positionOffset;
			transform.position = position;
			_oldPosition = position;
		}

		public void OnOutAnimationStart ()
		{
			transform.position = _oldPosition;
		}

		private void Update ()
		{
			// Skipped when not injected, or while a resource check is pending, so touches on that
			// check's UI don't close the widget.
			if (_ui == null || !_isAutoCloseEnabled)
			{
				return;
			}

			// Only the first touch is checked, and only on the frame it begins.
			if (Input.touchCount > 0)
			{
				Touch touch = Input.touches [0];

				if (touch.phase == TouchPhase.Began)
				{
					// While confirming, any touch outside the confirm button closes the widget,
					// even one on the rest of the widget; otherwise only touches outside the whole
					// widget do.
					bool canHide = ((_isConfirmUpgradeButtonEnabled && !RectTransformUtility.RectangleContainsScreenPoint (_confirmUpgradeButtonRectTransform, touch.position, _ui.uiCamera))
					                || (!_isConfirmUpgradeButtonEnabled && !RectTransformUtility.RectangleContainsScreenPoint (_widgetRectTransform, touch.position, _ui.uiCamera)));

					if (canHide)
					{
						Hide ();
					}
				}
			}
		}

		/// <summary>
		/// The confirm button copies this button's colours, and a pending switch from the other
		/// price button is stopped so that only the latest choice gets bound.
		/// </summary>
		public void OnResourcesUpgradeButtonClick ()
		{
			_confirmUpgradeButton.colors = _resourcesUpgradeButton.button.colors;

			if (_waitAndEnableConfirmUpgradeButtonCoroutine != null)
			{
				StopCoroutine (_waitAndEnableConfirmUpgradeButtonCoroutine);
			}

			_waitAndEnableConfirmUpgradeButtonCoroutine = StartCoroutine (
				WaitAndEnableConfirmUpgradeButton (OnResourcesConfirmUpgradeButtonClick)
			);
		}

		public void OnPremiumUpgradeButtonClick ()
		{
			_confirmUpgradeButton.colors = _premiumUpgradeButton.button.colors;

			if (_waitAndEnableConfirmUpgradeButtonCoroutine != null)
			{
				StopCoroutine (_waitAndEnableConfirmUpgradeButtonCoroutine);
			}

			_waitAndEnableConfirmUpgradeButtonCoroutine = StartCoroutine (
				WaitAndEnableConfirmUpgradeButton (OnPremiumConfirmUpgradeButtonClick)
			);
		}

		/// <summary>
		/// Waiting one frame means the flag flips only after the pressing touch's Began frame, so
		/// Update tests that touch against the whole widget rather than the confirm button.
		/// </summary>
		private IEnumerator WaitAndEnableConfirmUpgradeButton (UnityEngine.Events.UnityAction action)
		{
			yield return null;

			_isConfirmUpgradeButtonEnabled = true;
			DisableUpgradeButtons ();

			_confirmUpgradeButton.gameObject.SetActive (true);
			// Removing the old listeners first keeps exactly one handler bound: the one for the
			// chosen currency.
			_confirmUpgradeButton.onClick.RemoveAllListeners ();
			_confirmUpgradeButton.onClick.AddListener (action);
			_waitAndEnableConfirmUpgradeButtonCoroutine = null;

			// Refresh the stats with new values
			RefreshRoomStats ();
		}

		/// <summary>
		/// Brings back the price buttons at once, then blocks auto-close until CheckResource
		/// answers; both callbacks turn it back on, and only the success callback performs the
		/// upgrade.
		/// </summary>
		public void OnResourcesConfirmUpgradeButtonClick ()
		{
			ShowUpgradeButtons ();

			_isAutoCloseEnabled = false;
			_resourcesController.CheckResource(_resourceId, _resourceCost,
			                                   delegate 
                {
                    _isAutoCloseEnabled = true;
                    DoResourcesUpgrade ();
                },
                                               delegate 
                {
                    _isAutoCloseEnabled = true;
                });
		}

		/// <summary>
		/// A built improvement is upgraded; an unbuilt one with position None is created as a
		/// placeholder and then built at Index with zero coordinates, facing right; a positioned
		/// one hands off to build mode and returns without callback or hiding. A false result
		/// leaves the widget open.
		/// </summary>
		private void DoResourcesUpgrade()
		{
            bool success = false;

			if (RoomImprovement != null) {
				success = _roomSystem.UpgradeImprovement (Room.Id, RoomImprovement.Id);
			}
			else if (StaticModel.position.ToEnum (RoomImprovement.EPosition.None) == RoomImprovement.EPosition.None)
			{
				RoomImprovement improvementPlaceholder = _roomSystem.CreateImprovementPlaceholder (Room.Id, StaticModel.id);
				success = _roomSystem.CreateImprovement (Room.Id, improvementPlaceholder.Id, Index, 0, 0, RoomImprovement.EOrientation.Right);
			}
			else
			{
				_baseCampController.View.EnterRoomImprovementsBuildMode (Room, StaticModel.id);
				return;
			}

			if (!success)
			{
				return;
			}

			FinishUpgradeProcess ();
		}

		/// <summary>
		/// The callback runs before Hide, because Hide clears it.
		/// </summary>
		private void FinishUpgradeProcess ()
		{
			if (_upgradeCallback != null)
			{
				_upgradeCallback.Invoke ();
			}

			Hide ();
		}

		/// <summary>
		/// Same flow as the resources confirm, but it checks the premium resource id and premium
		/// cost.
		/// </summary>
		public void OnPremiumConfirmUpgradeButtonClick ()
		{
			ShowUpgradeButtons ();

			_isAutoCloseEnabled = false;
			_resourcesController.CheckResource (_premiumResourceId, _premiumCost,
			                                    delegate 
                {
					_isAutoCloseEnabled = true;
					DoPremiumUpgrade ();
				},
			                                    delegate 
						{
			                    _isAutoCloseEnabled = true;
			                });
		}

		/// <summary>
		/// Mirrors DoResourcesUpgrade with the instant RoomSystem calls; build mode gets an extra
		/// true argument.
		/// </summary>
		private void DoPremiumUpgrade ()
		{
			bool success = false;


			if (RoomImprovement != null)
			{
				success = _roomSystem.UpgradeImprovementInstantly (Room.Id, RoomImprovement.Id);
			}
			else if (StaticModel.position.ToEnum (RoomImprovement.EPosition.None) == RoomImprovement.EPosition.None)
			{
				RoomImprovement improvementPlaceholder = _roomSystem.CreateImprovementPlaceholder (Room.Id, StaticModel.id);
				success = _roomSystem.CreateImprovementInstantly (Room.Id, improvementPlaceholder.Id, Index, 0, 0, RoomImprovement.EOrientation.Right);
			}
			else
			{
				_baseCampController.View.EnterRoomImprovementsBuildMode (Room, StaticModel.id, true);
				return;
			}

			if (!success)
			{
				return;
			}

			FinishUpgradeProcess ();
		}

		/// <summary>
		/// Leaves confirm mode and reloads prices without redrawing the stats.
		/// </summary>
		private void ShowUpgradeButtons ()
		{
			_isConfirmUpgradeButtonEnabled = false;
			_confirmUpgradeButton.gameObject.SetActive (false);

			EnableUpgradeButtons ();
		}
	}
}
