/*
 * Runs an augmented-reality preview of the character chosen in the squad menu. On show it turns on
 * the placement hints, stores and frees the current base camp view, locks base camp navigation and
 * stops the main camera rendering. On hide it reverses those steps, disposes the AR studio
 * controller and, once the squad menu is obtained, unloads the ArStudio scene and reopens that
 * menu on the same character. While no character view exists, Update probes the AR manager every
 * frame: the screen centre drives a valid or searching hint, and a first touch on a placeable spot
 * spawns the character through the AR studio controller. Menu set-up builds a fresh level-zero
 * copy of the selected character and reports an analytics event.
 */
using zaltanix.ar;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.AR;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.States.MainScene;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Characters;
using System.Collections.Generic;
using UnityEngine;
using zaltanix.ui;
using zaltanix.corebase;
using UnityEngine.SceneManagement;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class CharacterAugmentedRealityMenu : Menu
    {
        #region Inspector

        [SerializeField]
        private ARManager _arManager;
        [SerializeField]
        private GameObject _infoContainer;
        [SerializeField]
        private GameObject _searchingAreaInfoContainer;
        [SerializeField]
        private GameObject _validAreaGizmo;

        #endregion

        #region Injections

        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject] private MenuProvider _menuProvider;
        [Inject] private ARStudioController _arStudioController;
        [Inject] private DiContainer _diContainer;
        [Inject(Id = "player")] private Faction _playerFaction;
        [Inject(Id = "mainCamera")] private CameraBoxedZoom _mainCamera;
        [Inject] private ZenjectSceneLoader _sceneLoader;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private StatesController _statesController;

        #endregion

        /// <summary>
        /// Built in InitializeMenu from the squad menu's selected template rather than taken from
        /// an owned character, so its level and inventories start fresh.
        /// </summary>
        private Character _character;
        private CharacterStaticModel _characterStaticModel;
        /// <summary>
        /// Set once the character is placed; while it is non-null Update skips all probing, so the
        /// character is placed at most once until CleanMenu clears it.
        /// </summary>
        private CharacterView _characterView;
        /// <summary>
        /// Holds the base camp model captured by HideBaseCamp so that ShowBaseCamp can put the same
        /// camp back on view.
        /// </summary>
        private BaseCamp _baseCamp;
        private bool _hasValidArea;

        protected override void ShowMenu()
        {
            // All three hint objects start active; the first Update frame then narrows them to
            // either the valid-area gizmo or the searching info.
            _infoContainer.SetActive(true);
            _validAreaGizmo.SetActive(true);
            _searchingAreaInfoContainer.SetActive(true);
            HideBaseCamp();
            DisableBasecampNavigation();
            TurnOffGameplayCameras();
        }

        public override void OnCloseButtonClick()
        {
            Hide(false);
            uo.TransitionTo(UIController.EState.Management);
        }

        protected override void HideMenu()
        {
            ShowBaseCamp();
            EnableBasecampNavigation();
            TurnOnGameplayCameras();
            // The controller is disposed before the squad menu callback unloads the ArStudio
            // scene.
            _arStudioController.Dispose();
            _menuProvider.GetMenu<SquadMenu>("UI_SquadMenu",
                menu => {
                    // Unloading happens inside the callback, so the AR scene stays loaded until
                    // the squad menu is ready to show the character details again.
                    SceneManager.UnloadSceneAsync("ArStudio");
                    menu.Show(false);
                    menu.ShowCharacterDetails(_character, _character.Template as CharacterStaticModel);
                });
        }

        protected override void InitializeMenu()
        {
            SquadMenu squadMenu = _menuProvider.GetMenuNow<SquadMenu>("UI_SquadMenu");
            // The template id is read from the squad menu's current selection, so this menu
            // previews whichever character that menu has selected.
            _characterStaticModel = _gameStaticModel.GetCharacter(squadMenu.SelectedCharacterTemplateId) as CharacterStaticModel;
            var characterDynamicModel = new CharacterDynamicModel()
            {
                level = 0,
            };
            // Level 0 and an empty inventory dictionary give a plain preview copy that is not tied
            // to any character the player owns.
            _character = new Character(_characterStaticModel, characterDynamicModel, _gameStaticModel.GetLeveling(), new Dictionary<string, Inventory>());
            _character.Faction = _playerFaction;
            SendARMenuShown(_character);
        }

        protected override void CleanMenu()
        {
            _baseCamp = null;
            _characterView = null;
        }

        private void TurnOffGameplayCameras()
        {
            _mainCamera.DisableRendering();
        }

        private void TurnOnGameplayCameras()
        {
            _mainCamera.EnableRendering();
        }

        private void EnableBasecampNavigation()
        {
            // Returns quietly when there is no states controller or the current state is not a
            // ManagementState, since only that state is asked to lock or unlock navigation.
            if (_statesController == null)
            {
                return;
            }
            if (!(_statesController.CurrentState is ManagementState state))
            {
                return;
            }
            state.UnlockNavigation();
        }

        private void DisableBasecampNavigation()
        {
            if (_statesController == null)
            {
                return;
            }
            if (!(_statesController.CurrentState is ManagementState state))
            {
                return;
            }
            state.LockNavigation();
        }

        private void ShowBaseCamp()
        {
            _baseCampController.Show(_baseCamp);
        }

        private void HideBaseCamp()
        {
            // The model is read first, before the doors are cleaned and the view is freed, and
            // kept for ShowBaseCamp.
            _baseCamp = _baseCampController.View.Model;

            // Remove the doors
            _baseCampController.BaseDoorsSystem.CleanDoors(_baseCamp);

            // Remove from view
            _baseCampController.FreeView();
        }

        private void ShowValidArea(Vector3 position, Quaternion rotation)
        {
            // Moves the gizmo onto the pose returned by the AR manager and hides the searching
            // hint.
            _validAreaGizmo.SetActive(true);
            _searchingAreaInfoContainer.SetActive(false);
            _validAreaGizmo.transform.position = position;
            _validAreaGizmo.transform.rotation = rotation;
        }

        private void ShowInvalidArea()
        {
            _validAreaGizmo.SetActive(false);
            _searchingAreaInfoContainer.SetActive(true);
        }

        private void HideArea()
        {
            _validAreaGizmo.SetActive(false);
            // Called once the character is placed, so no placement hint stays on screen.
            _searchingAreaInfoContainer.SetActive(false);
            _infoContainer.SetActive(false);
        }

        private void Start()
        {
            Initialize();
            Show(false);
        }

        private void Update()
        {
            if (_characterView != null)
            {
                return;
            }

            bool isTouchingScreen = false;

            isTouchingScreen = Input.touchCount > 0;

            if(isTouchingScreen)
            {
                // Assume that the first touch is the one with the success.
                Touch touch = Input.GetTouch(0);
                // A null result means the touched point cannot take the character; the menu then
                // keeps waiting for another touch on later frames.
                var transform = _arManager.CanPlaceAt(touch.position);

                _hasValidArea = transform != null;

                if (!_hasValidArea)
                {
                    return;
                }

                // Placing the character sets _characterView, which stops all further probing in
                // Update.
                _characterView = _arStudioController.ShowCharacter(_character, transform.position, transform.rotation);

                HideArea();
            }
            else
            {
                // Without a touch the screen centre is probed; for example a 1080 by 1920 screen
                // gives the point (540, 960), and the gizmo shows whether that spot is placeable.
                Vector2 position = new Vector2(Screen.width / 2f, Screen.height / 2f);
                var transform = _arManager.CanPlaceAt(position);

                _hasValidArea = transform != null;

                if (_hasValidArea)
                {
                    ShowValidArea(transform.position, transform.rotation);
                }
                else
                {
                    ShowInvalidArea();
                }
            }
        }

        private void SendARMenuShown(Character character)
        {
            var parameters = new Dictionary<string, string>();
            // The event category is the template id, sent with no parameters and the tags AR and
            // Character.
            var category = character.Template.id;
            var tags = new[] { "AR", "Character" };
            var designEvent = new DesignEvent(category, parameters, tags);

            _analyticsProvider.SendEvent(designEvent);
        }
    }
}
