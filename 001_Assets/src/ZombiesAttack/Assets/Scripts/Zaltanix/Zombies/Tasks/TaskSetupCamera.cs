/*
 * Configures the injected main camera from inspector values, but only after the guided tutorial is
 * finished. Before that the camera is left untouched and the task still completes.
 */
using zaltanix.taskmanager;
using Zaltanix.Zombies.Systems.Tutorial;
using Zaltanix.Zombies.Utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskSetupCamera : Task {
        #region Inspector Variables

        [SerializeField]
        private Vector3 _initialPosition;
        
        [SerializeField]
        private Transform _topLeftMovementPivot;
        
        [SerializeField]
        private Transform _bottomRightMovementPivot;
        
        [SerializeField]
        private float _minZoom;
        
        [SerializeField]
        private float _maxZoom;

        #endregion

        #region Fields
        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _camera;
        
        [Inject]
        private TutorialSystem _tutorialSystem;

        #endregion

        #region Task

        protected override void DoStart() {
            if (_tutorialSystem.IsTutorialGuidedFinished) {
                // The zoom range and movement limits are assigned before the move and zoom calls
                // that follow. ApplyNewZoomAmount is given the same _initialPosition together with
                // _minZoom.
                _camera._maxZoom = _maxZoom;
                _camera._minZoom = _minZoom;
                _camera.SetMovementLimits(_topLeftMovementPivot.gameObject, _bottomRightMovementPivot.gameObject);
                _camera.MoveTo(_initialPosition, 0f, false);
                _camera.ApplyNewZoomAmount(_initialPosition, _minZoom);
            }

            Complete();
        }

        #endregion
    }
}
