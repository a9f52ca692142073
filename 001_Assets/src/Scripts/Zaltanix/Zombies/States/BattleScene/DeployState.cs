/*
 * Runs the deploy phase before a battle. On entry it takes two markers from a pool and places them
 * one sector beyond the leftmost and rightmost available ground-level sectors. It then pans the
 * camera between the two markers, shows the gameplay menu, hides room production visuals and shows
 * health bars. A plane click horizontally near either marker plays an effect and runs a tween
 * sequence: it zooms in, spawns the squad's characters on that side, restores the camera and puts
 * the base camp view into battle mode. _isDeploying blocks further clicks once a deploy starts,
 * and OnExit returns both markers to the pool.
 */
using Zaltanix.Av.Controllers.FxObject;
using Zaltanix.Core.Game.UI.Base;
using Zaltanix.Zombies.Controllers.Preparation;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Managers;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours.States;
using Zaltanix.Zombies.Views.Squads;
using Zenject;

namespace Zaltanix.Zombies.States.BattleScene
{
    using UnityEngine;
    using Controllers.BaseCamps;
    using Controllers.Characters;
    using Controllers.Rooms;
    using Core.Game.Base.Warehouses;
    using Core.Game.UI.Menu;
    using Core.Game.Utils.Pools;
    using DG.Tweening;
    using Frameworks.MVC;
    using Model.BaseCamps;
    using Model.Characters;
    using Model.Combat;
    using Model.Rooms;
    using Model.Squads;
    using Rooms;
    using Squads;
    using Utils.Input;
    using Utils.Input.Events;
    using Views.BaseCamps;
    using Views.Characters;
    using Views.DataBinders;
    using Views.Rooms;

    public class DeployState : State
    {
        
        [Inject] private zaltanix.ui.MenuProvider _menuProvider;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private CharactersController _charactersController;
        [Inject] private IWarehouse<Squad> _squadWarehouse;
        
        [Inject(Id = "deployAreasPool")]
        private ObjectPool _deployAreasPool;

        [Inject(Id = "mainCamera")] private CameraBoxedZoom _camera;
        
        [Inject(Id = "player")] private Faction _playerFaction;

        [Inject] private Core.Game.Audio.AudioSystem _audioSystem;
        [Inject] private Systems.OneShotFXSystem _fxSystem;

        private GameObject _leftDeployArea;
        private GameObject _rightDeployArea;

        private Vector3 _leftDeployCameraPosition;
        private Vector3 _rightDeployCameraPosition;

        private bool _isDeploying;
        private bool _focusedLeft;
        
        private GameplayMenu _gameplayMenu;
        
        [Inject] private RoomController _roomsController;

        protected override void OnEnter()
        {
            // Cleared on every entry so a click can start a deploy again. Within this class it is
            // set to true only in OnClickOnPlane.
            _isDeploying = false;
            
            MouseToGrid mouseToGrid = _baseCampController.View.mouseToGrid;
            BaseCamp baseCamp = _baseCampController.View.Model;

            // Markers go one sector outside the outermost available ground-level sectors. For
            // example, a leftmost sector of (3, 0) puts the left marker at cell (2, 0), using the
            // cell's bottom-middle pivot.
            Vector2 firstSectorWithRoom = _baseCampController.LeftmostAvailableSector(baseCamp, baseCamp.GroundLevel);
            Vector2 lastSectorWithRoom = _baseCampController.RightmostAvailableSector(baseCamp, baseCamp.GroundLevel);

            Vector3 leftDeployMarkerPosition = mouseToGrid.ConvertToWorldPosition(firstSectorWithRoom + Vector2.left, MouseToGrid.EPivotType.BottomMiddle);
            Vector3 rightDeployMarkerPosition = mouseToGrid.ConvertToWorldPosition(lastSectorWithRoom + Vector2.right, MouseToGrid.EPivotType.BottomMiddle);
            leftDeployMarkerPosition.z += 2.0f;
            rightDeployMarkerPosition.z += 2.0f;

            _leftDeployArea = _deployAreasPool.Provide();
            // The view's own leftDeployArea transform is moved too, because OnClickOnPlane
            // measures click distance against it rather than against the pooled object.
            _baseCampController.View.leftDeployArea.position = leftDeployMarkerPosition;
            _leftDeployArea.transform.position = leftDeployMarkerPosition;
            // The camera target sits 4 units above the marker. The deploy sequence later zooms to
            // this target minus one unit of height.
            _leftDeployCameraPosition = leftDeployMarkerPosition + Vector3.up * 4.0f;

            _rightDeployArea = _deployAreasPool.Provide();
            _baseCampController.View.rightDeployArea.position = rightDeployMarkerPosition;
            _rightDeployArea.transform.position = rightDeployMarkerPosition;
            _rightDeployCameraPosition = rightDeployMarkerPosition + Vector3.up * 4.0f;

            float cameraZoomAmount = _baseCampController.CalculateDefaultCameraZoom(_baseCampController.View.Model);
            // The pan direction alternates between entries, since _focusedLeft is never reset in
            // OnExit. On the first entry (false) the camera snaps to the right marker, pans left
            // over 3 seconds and the flag becomes true. The next entry does the reverse.
            if (_focusedLeft)
            {
                _focusedLeft = false;
                _camera.FocusOnPoint(_leftDeployCameraPosition, cameraZoomAmount, 0.0f);
                _camera.FocusOnPoint(_rightDeployCameraPosition, cameraZoomAmount, 3.0f).SetEase(Ease.InOutCubic);
            }
            else
            {
                _focusedLeft = true;
                _camera.FocusOnPoint(_rightDeployCameraPosition, cameraZoomAmount, 0.0f);
                _camera.FocusOnPoint(_leftDeployCameraPosition, cameraZoomAmount, 3.0f).SetEase(Ease.InOutCubic);
            }

            // The menu arrives through a callback, so _gameplayMenu is set only once the callback
            // runs.
            _menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", menu =>
            {
                _gameplayMenu = menu;
                _gameplayMenu.Initialize();
                _gameplayMenu.Show();
            });
            
            DisableResourcesProductionVisuals();

            _audioSystem.Play("zombies_jingle_splash", Core.Game.Audio.AudioSystem.ECategory.Official);

            // Health bars are shown for every base camp character that has a view. Null entries
            // and characters without a view are skipped.
            for (int i = 0; i < _baseCampController.View.Model.Characters.Count; i++)
            {
                Character character = _baseCampController.View.Model.Characters[i];
                if (character == null) continue;   
                
                CharacterView characterView = _charactersController.FindView(character);
                if (characterView == null) continue;
                
                characterView.ShowHealth();
            }

            // The squad looked up by id "1" gets the same treatment. Its Characters array may hold
            // null slots, which are skipped.
            Squad scubaDiverSquad = _squadWarehouse.Find("1");
            for (int i = 0; i < scubaDiverSquad.Characters.Length; i++)
            {
                Character character = scubaDiverSquad.Characters[i];
                if (character == null) continue;   
                
                CharacterView characterView = _charactersController.FindView(character);
                if (characterView == null) continue;
                
                characterView.ShowHealth();
            }

            _baseCampController.View.SelectWarehouses();
        }

        protected override void OnExit()
        {
            // Frees the two markers provided in OnEnter. It also stops the Official audio
            // category, which the entry jingle was played in.
            _deployAreasPool.Free(_leftDeployArea);
            _deployAreasPool.Free(_rightDeployArea);
            
            _audioSystem.Stop(Core.Game.Audio.AudioSystem.ECategory.Official);
        }

        protected override void OnClickOnPlane(ClickOnPlaneEvent e)
        {
            // A click is ignored while a deploy sequence is already under way.
            if (_isDeploying) return;

            // Only horizontal distance counts, and y is ignored. With a marker at x = 10, a click
            // at x = 13.5 gives 3.5, which is under 5, so the left deploy starts.
            float distance = Mathf.Abs(e.Position.x - _baseCampController.View.leftDeployArea.position.x);
            // Both branches append to this one sequence, so any steps they add run in the order
            // appended. If neither branch matches, the sequence stays empty.
            var seq = DOTween.Sequence();
            if (distance < 5.0f)
            {
                _isDeploying = true;

                _fxSystem.Play("FX_TouchDeploySquad", _baseCampController.View.leftDeployArea.position);
                _audioSystem.Play("deploy_characters", Core.Game.Audio.AudioSystem.ECategory.SfxGrabW, 1.0f, Core.Game.Audio.AudioSystem.EPlayMode.Spatial, Core.Game.Audio.AudioSystem.EPriority.ForceNormal);

                // The steps run in this order: lock the camera, zoom for 0.5 s, spawn the
                // characters, wait 1 s, tween back to the previous camera position, then unlock
                // the camera and enter battle mode. Camera input stays disabled for the whole run.
                seq.AppendCallback(() => _camera.DisableMovement());
                seq.Append(_camera.FocusOnPoint(_leftDeployCameraPosition - Vector3.up, 4.0f, 0.5f));
                seq.AppendCallback(SpawnCharactersOnLeftArea);
                seq.AppendInterval(1.0f);
                seq.Append(_camera.RevertToPreviousPosition());
                seq.AppendCallback(() =>
                {
                    _camera.EnableMovement();
                    GoToBattle();
                });
            }

            distance = Mathf.Abs(e.Position.x - _baseCampController.View.rightDeployArea.position.x);
            if (distance < 5.0f)
            {
                _isDeploying = true;

                _fxSystem.Play("FX_TouchDeploySquad", _baseCampController.View.rightDeployArea.position);

                // This branch mirrors the left one, using the right marker, the right camera
                // target and the right spawn point.
                seq.AppendCallback(() => _camera.DisableMovement());
                seq.Append(_camera.FocusOnPoint(_rightDeployCameraPosition - Vector3.up, 4.0f, 0.5f));
                seq.AppendCallback(SpawnCharactersOnRightArea);
                seq.AppendInterval(1.0f);
                seq.Append(_camera.RevertToPreviousPosition());
                seq.AppendCallback(() =>
                {
                    _camera.EnableMovement();
                    GoToBattle();
                });
            }
        }

        /// <summary>
        /// Called only from the last step of a deploy sequence, after the camera has been unlocked.
        /// </summary>
        protected void GoToBattle()
        {
            _baseCampController.View.EnterBattleMode();
        }

        /// <summary>
        /// Looks up squad "1" again. For each non-null character it shows a view built from the
        /// character's TemplateId, gives the character the player faction and moves the view to the
        /// left spawn point. The `as` cast yields null if Show returns something other than a
        /// CharacterView.
        /// </summary>
        protected void SpawnCharactersOnLeftArea()
        {
            Squad scubaDiverSquad = _squadWarehouse.Find("1");
            for (int i = 0; i < scubaDiverSquad.Characters.Length; i++)
            {
                if (scubaDiverSquad.Characters[i] is null) continue;
                CharacterView characterView = _charactersController.Show(scubaDiverSquad.Characters[i].TemplateId, scubaDiverSquad.Characters[i]) as CharacterView;
                scubaDiverSquad.Characters[i].Faction = _playerFaction;
                _baseCampController.View.MoveToLeftSpawnPoint(characterView);
            }
        }

        /// <summary>
        /// Identical to SpawnCharactersOnLeftArea, except that views are moved to the right spawn
        /// point.
        /// </summary>
        protected void SpawnCharactersOnRightArea()
        {
            Squad scubaDiverSquad = _squadWarehouse.Find("1");
            for (int i = 0; i < scubaDiverSquad.Characters.Length; i++)
            {
                if (scubaDiverSquad.Characters[i] is null) continue;
                CharacterView characterView = _charactersController.Show(scubaDiverSquad.Characters[i].TemplateId, scubaDiverSquad.Characters[i]) as CharacterView;
                scubaDiverSquad.Characters[i].Faction = _playerFaction;
                _baseCampController.View.MoveToRightSpawnPoint(characterView);
            }
        }

        /// <summary>
        /// Walks the rooms that the base camp model enumerates and hides the visuals of those whose
        /// view has a ResourcesProduction component. Rooms without that component are left
        /// unchanged.
        /// </summary>
        protected void DisableResourcesProductionVisuals()
        {
            foreach (RoomModel roomModel in _baseCampController.View.Model)
            {
                RoomView roomView = _roomsController.FindView(roomModel);
                Utils.Behaviours.Rooms.ResourcesProduction resourcesProduction = roomView.GetComponent<Utils.Behaviours.Rooms.ResourcesProduction>();
                if (resourcesProduction != null)
                {
                    resourcesProduction.HideVisuals();
                }
            }
        }
    }
}
