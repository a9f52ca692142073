/*
 * Runs the screen for placing and editing improvements inside one room. A caller sets the target
 * room, and optionally instant building, before showing the menu. Showing passes these to the
 * build controller, which returns the room's view, and room clicks go to that controller with the
 * improvement chosen last. Selecting an improvement in the scene shows a rotate button that
 * follows it on screen every frame. Save and cancel each pass the room view to the controller and
 * then return the base camp to management mode; closing the menu takes the cancel path.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	using Zaltanix.Zombies.Controllers.BaseCamps;
	using Zaltanix.Zombies.Controllers.Rooms.Improvements;
	using Zaltanix.Zombies.Model.Rooms;
	using Zaltanix.Zombies.Views.Rooms;
	using Zaltanix.Zombies.Views.Rooms.Improvements;
  using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	public class BuildImprovementsMenu : Menu
	{
		[SerializeField]
		private Button _rotateButton;
		[SerializeField]
		private Button _saveButton;
		[SerializeField]
		private Button _cancelButton;

		[Inject]
		private BaseCampController _baseCampController;
		[Inject]
		private RoomImprovementsController _roomImprovementsController;
		[Inject]
		private RoomImprovementsBuildController _roomImprovementsBuildController;

		private RoomView _roomTargetView;
		private Transform _objectInGameSceneToFollow;

		private RoomImprovementView _improvementSelected;
		private RoomImprovementView _improvementToBuild;
		private GameObject _rotateButtonObject;

		private RectTransform _rectTransform;
		private Camera _camera;

		public RoomModel RoomToShow { get; private set; }
		public string TargetGadget { get; private set; }
		public bool ShouldBuildInstantly { get; private set; }
		public RoomImprovementView ObjectInSceneToFollow
		{
			// Assigning null clears the selection and the follow target but leaves
			// _improvementToBuild at the last non-null value, which ClickOnRoom keeps using.
			set
			{
				_improvementSelected = value;
				if (_improvementSelected == null)
				{
					_objectInGameSceneToFollow = null;
				}
				else
				{
					_objectInGameSceneToFollow = _improvementSelected.transform;
					_improvementToBuild = value;
				}
				// The button object is fetched here as well as in InitializeMenu, so the setter
				// works even when it runs before initialization.
				if (_rotateButtonObject == null)
				{
					_rotateButtonObject = _rotateButton.gameObject;
				}
				_rotateButtonObject.SetActive(_objectInGameSceneToFollow != null);
				UpdateRotateButtonPosition();
			}
		}

		protected override void InitializeMenu()
		{
			_rotateButtonObject = _rotateButton.gameObject;
			_rectTransform = GetComponent<RectTransform>();
			_camera = Camera.main;
		}

		public void SetTarget(RoomModel roomToShow, string targetGadget)
		{
			RoomToShow = roomToShow;
			TargetGadget = targetGadget;
		}

		public void SetBuildInstantly(bool shouldBuildInstantly)
		{
			ShouldBuildInstantly = shouldBuildInstantly;
		}

		protected override void CleanMenu()
		{
			
		}

		protected override void ShowMenu()
		{
			// SetTarget must be called first; without a room this logs an error and leaves
			// _roomTargetView unchanged.
			if (RoomToShow == null)
			{
				Debug.LogError("Trying to show room improvements menu without a target room!");
				return;
			}
			_roomTargetView = _roomImprovementsBuildController.Initialize(RoomToShow, TargetGadget, ShouldBuildInstantly);
		}

		protected override void HideMenu()
		{
			_roomTargetView.DisableImprovementsGrid();
			_roomImprovementsBuildController.OnHideMenu(_roomTargetView);
			Clean();
		}

		public void ClickOnRoom(Vector2 position)
		{
			if (_roomTargetView == null)
			{
				Debug.Log("RoomView for target room doesn't exist!!");
				return;
			}
			_roomImprovementsBuildController.EditImprovementOnClick(RoomToShow, position, _improvementToBuild);
		}

		/// <summary>
		/// Runs every frame so the rotate button keeps tracking the improvement as the camera or
		/// the object moves.
		/// </summary>
		public void Update()
		{
			// update rotation button position
			UpdateRotateButtonPosition();
		}

		private void UpdateRotateButtonPosition()
		{
			if (_objectInGameSceneToFollow != null
				&& _rotateButtonObject != null && _rotateButtonObject.activeInHierarchy)
			{
				_rotateButton.transform.localPosition = WorldToUIPoint(_objectInGameSceneToFollow.position);
			}
		}

		private Vector2 WorldToUIPoint(Vector3 position)
		{
			Vector2 ViewportPosition = _camera.WorldToViewportPoint(position);
			// Maps viewport coordinates (0..1) into this menu's rect with the origin at its
			// centre, then raises the result by 250 units. Example: with a 1000x800 rect, viewport
			// (0.5, 0.5) gives (0, 250) and viewport (1, 0) gives (500, -150).
			Vector2 tempWorldObjectScreenPosition = new Vector2(ViewportPosition.x * _rectTransform.rect.size.x - _rectTransform.rect.size.x * 0.5f,
				ViewportPosition.y * _rectTransform.rect.size.y - _rectTransform.rect.size.y * 0.5f + 250);
			return tempWorldObjectScreenPosition;
		}

		private void OnRotateButtonClick()
		{
			if (_improvementSelected != null)
			{
				_improvementSelected.Rotate();
			}
			else
			{
				Debug.Log("Rotate button Clicked without an improvement selected");
			}
		}

		private void OnSaveChangesButtonClicked()
		{
			_roomImprovementsBuildController.SaveChanges(_roomTargetView);
			_baseCampController.View.EnterManagementMode();
		}

		/// <summary>
		/// Closing runs the same handler as the cancel button, so the controller's CancelChanges
		/// and the return to management mode both run.
		/// </summary>
		public override void OnCloseButtonClick()
		{
			OnCancelChangesButtonClicked();
		}

		private void OnCancelChangesButtonClicked()
		{
			_roomImprovementsBuildController.CancelChanges(_roomTargetView);
			_baseCampController.View.EnterManagementMode();
		}

		protected override void SubscribeInternal()
		{
			_rotateButton.onClick.AddListener(OnRotateButtonClick);
			_saveButton.onClick.AddListener(OnSaveChangesButtonClicked);
			_cancelButton.onClick.AddListener(OnCancelChangesButtonClicked);
		}

		/// <summary>
		/// Removes the same method groups that SubscribeInternal added; delegates to the same
		/// method and instance compare equal, so each listener is matched and removed.
		/// </summary>
		protected override void UnsubscribeInternal()
		{
			_rotateButton.onClick.RemoveListener(OnRotateButtonClick);
			_saveButton.onClick.RemoveListener(OnSaveChangesButtonClicked);
			_cancelButton.onClick.RemoveListener(OnCancelChangesButtonClicked);
		}
	}
}
