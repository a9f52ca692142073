/*
 * Drives the base management mode. On entry it turns off every room's improvements grid, hides the
 * building grid, picks the UI state, heals each character to capacity, makes room improvements
 * visible, unlocks navigation, starts the management music, enables building events and subscribes
 * the base view to its events. Grid clicks select rooms, collect pending resources or toggle
 * MainMenu's contextual room widget. _previousRoomView tracks the last room touched, so that the
 * next click or OnExit can deselect it. Other code can lock navigation to make grid clicks be
 * ignored, and can open or close the widget through the public methods.
 */
using Zenject;

using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;

using zaltanix.ui;

using Zaltanix.Zombies.States.Main;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.UI.Menus;

using Zaltanix.Zombies.Utils.Input.Events;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.User;
using UnityEngine;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Utils.Behaviours.States;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Audio;

namespace Zaltanix.Zombies.States.MainScene
{
	public class ManagementState : State
	{
		#region Controllers

		[Inject] private BaseCampController _baseCampController;
		[Inject] private RoomController _roomsController;
		[Inject] private RoomImprovementsController _roomImprovementsController;
		[Inject] private UIController _ui;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private RoomSystem _roomSystem;
		[Inject] private RoomInfoOverlayController _roomInfoOverlayController;
		[Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
		[Inject] private IWarehouse<Model.Rooms.RoomModel> _roomsWarehouse;

		[Inject] public AudioSystem _audioSystem;
		[Inject] public BuildingsEventsDispatcher _buildingsEventsDispatcher;

		#endregion

		#region Data

		[Inject(Id = "localplayer")] private zaltanix.corebase.user.UserModel _userModel;

		#endregion

		#region Debug

		[Inject] private IAssertionSystem _assertionSystem;

		#endregion

		#region Systems

		[Inject] private HordeEventSystem _hordeEventSystem;
		[Inject] private StatesController _statesController;

		#endregion

		#region Menus

		private MainMenu _mainMenu;
		private BaseCampMenu _baseCampMenu;

		#endregion

		/// <summary>
		/// While this is true, OnClickOnGrid ignores every click. OnEnter always resets it to
		/// false.
		/// </summary>
		private bool _navigationLocked;
		private RoomView _previousRoomView;

		public ManagementState() : base()
		{
		}

		protected override void OnEnter()
		{
			// Deshabilitar la posibilidad de entrar la interfaz de especialización
			// de las habitaciones existentes en la base.
			DisableEditionOfAllRooms();

			// Ocultar el modo de edición de la base.
			_ui.HideBuildingGrid();

			//---------------------------------------------------
			// Cargamos el menú principal.
			if (_mainMenu == null)
			{
				_menuProvider.GetMenu<MainMenu> ("UI_MainMenu", (menu) => 
				{
					_ui.Initialize ();
					_mainMenu = menu;
					_ui.TransitionTo (UIController.EState.Management);
				});

				_menuProvider.GetMenu<BaseCampMenu> ("UI_BaseCampMenu", (menu) => 
				{
					_ui.Initialize ();
					_baseCampMenu = menu;
				});
			}
			else
			{
				// Returning from the HordeEvent state while the event is still running keeps the
				// UI in its HordeEvent state. Any other return goes to Management.
				if (_statesController.PreviousStateId == "HordeEvent" && _hordeEventSystem.IsEventRunning())
				{
					_ui.TransitionTo (UIController.EState.HordeEvent);
				}
				else
				{
					_ui.TransitionTo (UIController.EState.Management);
				}	
			}

			// Every character in the warehouse is healed to full capacity on each entry. An entry
			// that is null or not the zombies Character type makes the cast yield null; the
			// assertion reports it and the loop skips it.
			foreach (var i in _charactersWarehouse)
			{
                Model.Characters.Character character = i as Model.Characters.Character;
				if (_assertionSystem.IsEqual (null, character, "Null character in Warehouse")) continue;
				character.HealthPoints = character.HealthPointsCapacity;
			}

			MakeImprovementsVisible ();

			UnlockNavigation();
		
			// Reproducimos la BSO de gestión.
			_audioSystem.PlayWhenPossible("zombies_music_builder", AudioSystem.ECategory.Music, 0.5f, 1.0f, AudioSystem.EPlayMode.Single, AudioSystem.EPriority.High);

			_buildingsEventsDispatcher.Enable ();

			_baseCampController.View.SubscribeToEvents ();
		}

		private void MakeImprovementsVisible ()
		{
			foreach (var i in _roomsWarehouse)
			{
				// Null improvements and improvements without a view are skipped.
				foreach (var improvement in i.Improvements)
				{
					if (improvement == null) continue;
					RoomImprovementView improvementView = _roomImprovementsController.FindView (improvement);
					if (improvementView == null)
					{
						continue;
					}
					improvementView.MakeVisible ();
				}
			}
		}

		protected override void OnExit()
		{
			// Necesitamos que la información del extractor se destruya al salir de este estado.
			if (_roomInfoOverlayController != null)
			{
				_roomInfoOverlayController.FreeView ();
			}

			// Deseleccionamos la habitación anteriormente tocada cuando abandonemos el estado.
			if (_previousRoomView != null && _previousRoomView.IsSelected) 
			{
				_previousRoomView.Deselect ();
			}

			// Ocultamos el menú principal.
			if (_mainMenu != null) _mainMenu.Hide (false);
			// Ocultamos el menú de la base principal.
			if (_baseCampMenu != null) _baseCampMenu.Hide (false);

			_buildingsEventsDispatcher.Disable ();
		}

		protected override void OnClickOnGrid(ClickOnGridEvent e)
		{
			// Clicks are dropped while navigation is locked, while a controller or the base view
			// is missing, or while another state is current.
			if (_navigationLocked) return;
			if (_baseCampController == null) return;
			if (_baseCampController.View == null) return;
			if (_statesController == null) return;
			if (_statesController.CurrentState != this) return;
			
			Model.Rooms.RoomModel clickedRoomModel = _baseCampController.GetRoom(_baseCampController.View.Model, e.Position);

			// When a room was touched before, it is deselected if the click lands on a different
			// room or on empty ground. A click on empty ground also hides the contextual widget.
			if (_previousRoomView != null)
			{
				bool hasToDeselectRoom = _previousRoomView.IsSelected && (clickedRoomModel != _previousRoomView.Model);
				if (hasToDeselectRoom)
				{
					_previousRoomView.Deselect ();
					_previousRoomView = null;
				}
				if (clickedRoomModel == null)
				{
					_mainMenu.HideContextualRoomWidget (true);
				}
			}

			if (clickedRoomModel == null)
				return;

			// The view is used without a null check, so each room returned by GetRoom needs a view
			// in the room controller.
			RoomView selected = _roomsController.FindView (clickedRoomModel);
			ResourcesProduction production = selected.GetComponent<ResourcesProduction>();

			// Inside a valid sector, a room with resources waiting has them produced and then
			// collected; otherwise the click toggles the widget. A click outside a valid sector
			// only updates the tracked room.
			if (_baseCampController.IsValidSector(e.Position))
			{
				if (production != null && production.HasResourcesToCollect)
				{
					production.ProduceResources ();
					production.CollectResources ();
				}
				else
				{
					ShowContextualRoomWidget (selected.Model);
				}
			}

			// The clicked view becomes the tracked room even after a toggle-off, in which case it
			// is already deselected.
			_previousRoomView = selected;
		}

		/// <summary>
		/// Toggles the widget. If the room's view is selected and the widget is shown, both are
		/// closed; otherwise the view is selected and tracked, and the widget opens for the room.
		/// Example: the first click on room A opens it, and a second click finds A selected with
		/// the widget shown and closes it. With onlyIfShown set, nothing happens unless the view is
		/// already selected.
		/// </summary>
		public void ShowContextualRoomWidget (Model.Rooms.RoomModel room, bool onlyIfShown = false)
		{
			RoomView selected = _roomsController.FindView (room);
			if (onlyIfShown && !selected.IsSelected)
				return;

			if (selected.IsSelected && _mainMenu.IsContextualRoomWidgetShown())
			{
				_mainMenu.HideContextualRoomWidget (true);
				ForceDeselectPreviousRoom ();
			}
			else
			{
				selected.Select ();
				_previousRoomView = selected;
				_mainMenu.ShowContextualRoomWidget (room);
			}
		}

		public void ForceDeselectPreviousRoom ()
		{
			if (_previousRoomView != null && _previousRoomView.IsSelected)
			{
				_previousRoomView.Deselect ();
				_previousRoomView = null;
			}
		}

		/// <summary>
		/// Locking only affects OnClickOnGrid. The public widget methods still work while
		/// navigation is locked.
		/// </summary>
		public void LockNavigation ()
		{
			_navigationLocked = true;
		}

		public void UnlockNavigation ()
		{
			_navigationLocked = false;
		}

		/// <summary>
		/// Walks every cell of the base grid, Width by Height, and disables the improvements grid
		/// of each room view found there. Cells without a room view are skipped.
		/// </summary>
		private void DisableEditionOfAllRooms ()
		{
			BaseCamp baseCamp = _baseCampController.View.Model;

			for (int x = 0; x < baseCamp.Width; ++x)
			{
				for (int y = 0; y < baseCamp.Height; ++y)
				{
					RoomView room = _baseCampController.View.GetRoomViewFromGrid (x, y);
					if (room == null) continue;
					room.DisableImprovementsGrid ();
				}
			}
		}
	}
}
