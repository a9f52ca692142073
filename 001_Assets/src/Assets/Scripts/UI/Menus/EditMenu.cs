using System.Collections.Generic;
using UnityEngine;
using DoozyUI;
using Zenject;

using Zaltanix.Core.Analytics;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Factions;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;

namespace Zaltanix.Zombies.UI.Menus
{
    /// <summary>
    /// Edit-mode menu. On Show it clones the base camp and starts a list of rooms placed in this
    /// session, so that cancelling can undo both the placements and any other model changes.
    /// </summary>
    public class EditMenu : Menu
    {
		[Inject]
		private BaseCampController _baseCampController;
		[Inject]
		protected RoomButtonController roomButtonController;
		[Inject]
		private RoomEditorController _roomEditorController;

		[Inject(Id = "mainCamera")]
		private CameraBoxedZoom _camera;

		public Transform RoomsInventory; //Referencia necesaria para instanciar las RoomButtonView's

		private BaseCamp _backupBaseCamp; //Referencia a la baseCamp anterior a este menú
		private List<RoomModel> _builtRooms;

		[Inject]
		private IAnalyticsProvider _analytics;

		public EditMenu() : base() { }

        public override void Show(bool instant = false)
        {
            base.Show(instant);

			// The clone must be taken before any edit, because CancelAllChanges refills the live
			// model from it.
			_backupBaseCamp = _baseCampController.View.Model.Clone() as BaseCamp; //Preparamos el respaldo del estado inicial de la baseCamp para este modo
            // Buttons from pool 0 are parented under RoomsInventory. This must be set before
            // RefreshInventory creates them.
            roomButtonController.Pools[0].Pool.Pool.pooledParent = RoomsInventory;

            // A new list on each Show, so cancelling removes only the rooms placed since the menu
            // opened.
            _builtRooms = new List<RoomModel>();

			RefreshInventory();

			_baseCampController.View.FreeAllCharacters();
			SendEnterEditModeAnalytic();
		}

		/** Guarda las modificaciones realizadas durante este modo */
		public void OnSaveChangesButtonClicked()
		{
			bool res = true;
			// Stops at the first editor whose SaveChanges fails. Editors after it are not saved,
			// and res stays false.
			for(int i = 0; i < _roomEditorController.Pool.pooledElements.Count; i++)
			{
				if (_roomEditorController.Pool.pooledElements[i].IsUsed)
				{
					RoomEditorView roomEditor = _roomEditorController.Pool.pooledElements[i].SceneObject.GetComponent<RoomEditorView>();
					res = roomEditor.SaveChanges(true);
					

					if (!res)
					{
						//Notificar ERROR
						string title = LocalizationSystem.Localize("RO_INVALID_POSITION", LocalizationSystem.ECategory.Rooms);
						string msg = LocalizationSystem.Localize( _baseCampController.PreviousLayoutCheckError.ToString(), LocalizationSystem.ECategory.Rooms );
						DoozyUI.UIManager.ShowNotification("Notification-Zombies", 3.5f, false, title, msg);

						MouseToGrid mouseToGrid = _baseCampController.View.mouseToGrid;

						// The room's position is a corner, so half its size in cells is added to
						// centre the camera on it. For example, Width 3 and CellWidth 2 add 3 to
						// x. z keeps the camera's own depth.
						Vector3 newPos = roomEditor.transform.position;
						newPos.x += (mouseToGrid.CellWidth * roomEditor.Model.room.Width / 2.0f);
						newPos.y += (mouseToGrid.CellHeight * roomEditor.Model.room.Height / 2.0f);
						newPos.z = _camera.Camera.transform.position.z;

						_camera.MoveTo(newPos, 0.5f, true);

						SendSaveChangesWithErrorInEditModeAnalytic(_baseCampController.PreviousLayoutCheckError.ToString());
						break;
					}
				}
			}

			// Returning here keeps the player in edit mode until every room is valid. Only the
			// underground tiles are redrawn.
			if (!res)
			{ 
				//Evitamos que puedan salir de edición en caso de cuartos mal ubicados.
				_baseCampController.RefreshUndegroundTiles(_baseCampController.View.Model);
				return;
			}
			
			// The whole layout is checked after the per-room checks. On failure everything rolls
			// back to the backup instead of staying in edit mode.
			if (!_baseCampController.IsValidLayout( _baseCampController.View.Model ) )
			{ 
				Debug.LogError("Invalid Layout!! Returning to original."); //NO deberías de poder jamas salir de este if al validar los cuartos uno a uno.
				CancelAllChanges();
				SendSaveChangesWithErrorInEditModeAnalytic("INVALID_LAYOUT");
				return;
			}

			//Al guardar los cambios, reposcisionamos los personajes y renderizamos la minimap según la baseCamp resultante.
			_baseCampController.UpdateBaseCamp(_baseCampController.View.Model); //Actualizamos la aperturas de la baseCamp según los nuevos cuartos.
			_baseCampController.Show(_baseCampController.View.Model); //Actualizamos el centro de la baseCamp en base a los cuartos actualmente instalados.
			_baseCampController.RefreshBaseProps(_baseCampController.View.Model); // Actualizamos las decoraciones de la baseCamp según los nuevos cuartos.
			_baseCampController.UpdatePath(); // Reposcisionamos a nuestros Zombies según los caminos actualmente disponibles.

			_baseCampController.View.EnterManagementMode(); //Regresamos al menú principal BaseCampUI
			SendSaveChangesInEditModeAnalytic();
			_baseCampController.RefreshUndegroundTiles(_baseCampController.View.Model);
		}

		/** Cancela absolutamente todos los cambios (Sale del modo Edición) */
		public void OnCancelChangesButtonClicked()
		{
			CancelAllChanges();
			_baseCampController.View.EnterManagementMode();
			SendCancelChangesinEditModeAnalytic();
		}

		public override void OnCloseButtonClick()
		{
			base.OnCloseButtonClick();
			// Closing the menu discards all changes, the same as the cancel button.
			OnCancelChangesButtonClicked();
		}

		private void CancelAllChanges()
        {
			// Rollback order: editors cancel their pending moves first, then rooms placed this
			// session are removed, then the model is restored from the backup.
			for (int i = 0; i < _roomEditorController.Pool.pooledElements.Count; i++)
			{
				if (_roomEditorController.Pool.pooledElements[i].IsUsed)
				{
					RoomEditorView roomEditor = _roomEditorController.Pool.pooledElements[i].SceneObject.GetComponent<RoomEditorView>();
					roomEditor.CancelChanges();
				}
			}

			for (int i = 0; i < _builtRooms.Count; i++)
			{
				_baseCampController.RemoveRoom(_baseCampController.View.Model, _builtRooms[i], true);
			}
			// Cleared so a later cancel or clean does not remove these rooms again.
			_builtRooms.Clear();

			// The live model is refilled in place rather than replaced, so View.Model stays the
			// same object.
			_baseCampController.View.Model.Populate(_backupBaseCamp); //Regresamos el estado original de la baseCamp
			_baseCampController.Show(_backupBaseCamp);
			_baseCampController.RefreshBaseProps(_backupBaseCamp);
			_baseCampController.RefreshUndegroundTiles(_backupBaseCamp);

			// Editors are freed only after each one has cancelled its changes.
			_roomEditorController.FreeAll();
			RefreshInventory();
		}

		/** Limpiar todos los cuartos del Mapa de la base */
		public void OnCleanAllButtonClicked()
		{
			for (int i = 0; i < _roomEditorController.Pool.pooledElements.Count; i++)
			{
				if (_roomEditorController.Pool.pooledElements[i].IsUsed)
				{
					RoomEditorView roomEditor = _roomEditorController.Pool.pooledElements[i].SceneObject.GetComponent<RoomEditorView>();
					roomEditor.CancelChanges();
				}
			}

			for (int i = 0; i < _builtRooms.Count; i++)
			{
				_baseCampController.RemoveRoom(_baseCampController.View.Model, _builtRooms[i], true);
			}
			_builtRooms.Clear();
			// Unlike cancel, this does not restore the backup. A later cancel can still bring back
			// the state from when the menu opened.
			_baseCampController.RemoveAllRooms(_baseCampController.View.Model);
			_baseCampController.Show(_baseCampController.View.Model);
			_baseCampController.RefreshUndegroundTiles(_baseCampController.View.Model);

			_roomEditorController.FreeAll();
			RefreshInventory();
		}

		public void RefreshInventory()
        {
			// Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
			// while this loop runs.
			for (int i = 0; i < RoomsInventory.childCount; i++)
				GameObject.Destroy(RoomsInventory.GetChild(i).gameObject);

			foreach (RoomModel room in _baseCampController.View.Model)
			{
                // Only rooms not yet placed, excluding exterior walls, get an inventory button.
                if (room.IsPlaced || room is ExteriorWall)
                {
                    continue;
                }

                RoomButtonView roomButton = roomButtonController.Show("RoomButtonView", room) as RoomButtonView;
                roomButton.Initialize(room, this);
            }
		}
		

		public void BuildRoom(RoomModel room, int x, int y)
		{
			// A room is recorded only when PlaceRoom succeeds, so cancelling removes only real
			// placements.
			bool built = _baseCampController.PlaceRoom(_baseCampController.View.Model, room, new Vector2( x, y ), true);
			if (built)
			{
				_baseCampController.Show(_baseCampController.View.Model);
				_builtRooms.Add(room);
			}
		}

		public void ToggleMouseToGridLogic(bool toogle)
        {
			_baseCampController.ToggleMouseToGridLogic(toogle);
		}

		public SectorView GetLastSectorViewFromInputPlane()
        {
			return _baseCampController.GetLastSectorViewFromInputPlane();
		}

		public void CheckBaseCamp()
        {
			RefreshInventory();
		}

		public bool IsValidBaseCamp()
        {
			return _baseCampController.IsValidLayout(_baseCampController.View.Model);
		}

        #region Abstract Methods

        /// <inheritdoc />
        protected override void InitializeMenu()
        {

        }

        /// <inheritdoc />
        protected override void CleanMenu()
        {

        }

        /// <inheritdoc />
        protected override void ShowMenu()
        {

        }

        /// <inheritdoc />
        protected override void HideMenu()
        {

        }

		#endregion

		#region Analytics

		private void SendEnterEditModeAnalytic()
		{
			Dictionary<string, string> withCheckValues = new Dictionary<string, string>();
			List<string> flowTypesEvent = new List<string>();
			flowTypesEvent.Add("EditMode");
			var designEvent = new DesignEvent("EDIT_MODE_ENTER", withCheckValues, flowTypesEvent);
			_analytics.SendEvent(designEvent);
		}
		
		/// <summary>
		/// Sent in the event of saving changes in edit mode if the save could be done
		/// </summary>
		private void SendSaveChangesInEditModeAnalytic()
		{
			Dictionary<string, string> withCheckValues = new Dictionary<string, string>();
			List<string> flowTypesEvent = new List<string>();
			flowTypesEvent.Add("EditMode");
			var designEvent = new DesignEvent("EDIT_MODE_SAVE", withCheckValues, flowTypesEvent);
			_analytics.SendEvent(designEvent);
		}
		
		/// <summary>
		/// Sent in the event of canceling changes in edit mode
		/// </summary>
		private void SendCancelChangesinEditModeAnalytic()
		{
			Dictionary<string, string> withCheckValues = new Dictionary<string, string>();
			List<string> flowTypesEvent = new List<string>();
			flowTypesEvent.Add("EditMode");
			var designEvent = new DesignEvent("EDIT_MODE_CANCEL", withCheckValues, flowTypesEvent);
			_analytics.SendEvent(designEvent);
		}
		
		/// <summary>
		/// Sent in the event of save changes, but couldn't save because have a error
		/// </summary>
		/// <param name="error"></param>
		private void SendSaveChangesWithErrorInEditModeAnalytic(string error)
		{
			Dictionary<string, string> withCheckValues = new Dictionary<string, string>();
			List<string> flowTypesEvent = new List<string>();
			// Only the error event carries a value, under the key "error".
			withCheckValues.Add("error", error);
			flowTypesEvent.Add("EditMode");
			var designEvent = new DesignEvent("EDIT_MODE_SAVE_ERROR", withCheckValues, flowTypesEvent);
			_analytics.SendEvent(designEvent);
		}
		#endregion
	}

}
