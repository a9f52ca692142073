/*
 * Runs the base-camp building mode. On entry it shows the edit menu and the building grid, hides
 * each room's resource-production visuals and the building-in-progress visuals, flushes the limbo,
 * cleans the doors and unsubscribes the base view from its events. On exit it restores all of that
 * and frees every room editor. Grid clicks go to OnRoomClicked, which opens or refocuses a
 * RoomEditorView and keeps the focused one in _currentView. The RoomEditor models opened during
 * the state are kept in _editors, so that saving or moving one room can push SaveChanges to the
 * other open editors.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenject;

using zaltanix.ui;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Input.Events;
using Zaltanix.Zombies.Views.Rooms;

using Zaltanix.Frameworks.Assertion.Systems;

using Zaltanix.Zombies.Utils.Behaviours.States;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;

namespace Zaltanix.Zombies.States.MainScene
{
	public class EditState : State
	{
		[Inject] private UIController _ui;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private BaseCampController _baseCampController;
		[Inject] private RoomController _roomController;
		[Inject] private RoomEditorController _roomEditorController;
		[Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;
		[Inject] private IAssertionSystem _assertionSystem;

		#region Menus

		private EditMenu _editMenu;
		private MainMenu _mainMenu;

		#endregion

		public Zaltanix.Zombies.Model.Rooms.RoomModel RoomToEdit { get; set; }

		private RoomEditorView _currentView;
		/// <summary>
		/// Models of the editors opened in this state. An entry leaves the list only when its view
		/// raises OnSaved. OnRoomSaved and OnRoomMoved walk this list to reach the other open
		/// views.
		/// </summary>
		private List<RoomEditor> _editors;

		public EditState() : base()
		{	
			_editors = new List<RoomEditor>();
		}

		protected override void OnEnter()
		{
			//----------------------------------------------------
			// Abrimos el menú de edición.
			if (_editMenu == null)
			{
				_menuProvider.GetMenu<EditMenu>("UI_EditMenu", (menu) =>
				{
					_editMenu = menu;
					_editMenu.Initialize();
					_editMenu.Show(false);
				});
			}
			else
			{
				_editMenu.Show(false);
			}

			_menuProvider.GetMenu<MainMenu>("UI_MainMenu", (menu) =>
			{
				_mainMenu = menu;
			});

			// Mostramos la cuadricula.
			_ui.ShowBuildingGrid();

			// Resource-production visuals of every room in the base stay hidden while editing.
			// OnExit shows them again through RoomView.ResourceProduction.
			foreach(RoomModel room in _baseCampController.View.Model)
			{
				RoomView roomView = _roomController.FindView(room);
				ResourcesProduction resourcesProduction = roomView.GetComponent<ResourcesProduction>();
				if (resourcesProduction != null)
				{
					resourcesProduction.HideVisuals();
				}
			}

			// Eliminamos los props de la base
			_baseCampController.FlushLimbo(_baseCampController.View.Model);
			_baseCampController.BaseDoorsSystem.CleanDoors(_baseCampController.View.Model);
			// Base view events stay unsubscribed for the whole edit session and are subscribed
			// again in OnExit.
			_baseCampController.View.UnsubscribeToEvents();

			_baseCampController.View.HideBuildingInProgressVisuals();
		}

		protected override void OnExit()
		{
			foreach (RoomModel room in _baseCampController.View.Model)
			{
				RoomView roomView = _roomController.FindView(room);
				if (roomView.ResourceProduction != null)
				{
					roomView.ResourceProduction.ShowVisuals();
				}
			}

			_baseCampController.View.SubscribeToEvents();
			_baseCampController.View.RefreshBuildingInProgressVisuals();

			// Mostramos los props de la base.
			_baseCampController.RefreshBaseProps(_baseCampController.View.Model);
			_baseCampController.FlushLimbo(_baseCampController.View.Model);

			_camera.DisableBorderScroll();
			_camera.EnableMovement();

			// _editMenu is only assigned inside the OnEnter menu callback, so hiding it here
			// relies on that callback having run.
			_editMenu.Hide(false);

			// Liberamos todos los RoomEditor
			_roomEditorController.FreeAll();
			
			_ui.HideBuildingGrid();
		}

		#region CTRLS

		protected override void OnClickOnGrid (ClickOnGridEvent e)
		{
			base.OnClickOnGrid (e);
			this.OnRoomClicked (e.Position);
		}

		/// <summary>
		/// Long clicks do nothing in edit mode, because this override does not call the base State
		/// handling.
		/// </summary>
		protected override void OnLongClickOnGrid (LongClickOnGridEvent e)
		{
		}

		protected void OnRoomClicked (Vector2 gridPosition)
		{
			//--------------------------------------
			// Data validation.
			_assertionSystem.IsNotEqual(null, _baseCampController, "BaseCampController injection lost", EErrorMode.Default);
			_assertionSystem.IsNotEqual(null, _baseCampController.View, "BaseCampView lost", EErrorMode.Default);
			_assertionSystem.IsNotEqual(null, _baseCampController.View.Model, "BaseCamp lost", EErrorMode.Default);

			// A grid position with no placed room is looked up again in the limbo, so a room held
			// there can still be selected.
			RoomModel room = _baseCampController.GetRoom(_baseCampController.View.Model, gridPosition);
			if (room == null)
			{
				room = _baseCampController.GetRoomFromLimbo(_baseCampController.View.Model, gridPosition);
			}

			// Exterior walls are never edited, and clicking one leaves the current editor
			// untouched.
			if (room is ExteriorWall) 
				return;
			
			// Clicking the room already being edited keeps its editor open and only tells its view
			// to ignore input for this frame.
			if (_currentView != null && _currentView.Model.room == room) 
			{
				_currentView.IgnoreInputDuringThisFrame ();
				return;
			}

			// Before switching, the current view tries SaveChanges(false). If that returns true
			// the reference is dropped; otherwise the view stays open but loses focus, so several
			// editors can be open while one is focused. This also runs when the click hits a
			// position with no room.
			if (_currentView != null) 
			{
				if (_currentView.SaveChanges (false))
				{
					_currentView = null;
				}
				else
				{
					_currentView.LoseFocus ();
				}
			}				

			if (room == null) return;

			// An editor already open for this room is reused. Only when none is found is a
			// RoomEditor model created, recorded in _editors and shown.
			_currentView = _roomEditorController.Find (i => i.room == room);
			if (_currentView == null)
			{
				RoomEditor model = new RoomEditor( room );
				_editors.Add (model);
				_currentView = _roomEditorController.Show (model);
			}

			_currentView.Focus ();
			// Removing the handlers before adding them keeps each one attached only once, even
			// when a reused view is focused again. Removing a handler that is not attached has no
			// effect.
			_currentView.OnSaved -= OnRoomSaved;
			_currentView.OnMoved -= OnRoomMoved;
			_currentView.OnSaved += OnRoomSaved;
			_currentView.OnMoved += OnRoomMoved;
		}

		/// <summary>
		/// After a save, the saved model leaves _editors and its handlers are detached. Every other
		/// open editor except _currentView is then saved with SaveChanges(true). Example: editors
		/// A, B and C are open with C focused; saving A saves B, leaves C open, and _currentView
		/// stays C.
		/// </summary>
		private void OnRoomSaved(RoomEditorView view) 
		{
			_editors.Remove (view.Model);
			view.OnSaved -= OnRoomSaved;
			view.OnMoved -= OnRoomMoved;

			// Guardamos los cambios en todas las habitaciones abiertas.
			for (int i = 0; i < _editors.Count; i++) 
			{
				RoomEditorView editor = _roomEditorController.Find (model => model == _editors [i]);
				if (editor != null && editor != _currentView)
				{
					editor.SaveChanges (true);
				}
			}

			// Liberamos la referencia a la vista recien guardada.
			if (_currentView == view)
			{
				_currentView = null;
			}
		}

		/// <summary>
		/// A moved room makes each other open editor, including _currentView unless it is the moved
		/// view, try SaveChanges(false). Models whose view can no longer be found are skipped.
		/// </summary>
		private void OnRoomMoved(RoomEditorView view)
		{
			for (int i = 0; i < _editors.Count; i++) 
			{
				RoomEditorView editor = _roomEditorController.Find (model => model == _editors [i]);
				if (editor != null && editor != view)
				{
					editor.SaveChanges (false);
				}
			}
		}

		#endregion
	}
}
