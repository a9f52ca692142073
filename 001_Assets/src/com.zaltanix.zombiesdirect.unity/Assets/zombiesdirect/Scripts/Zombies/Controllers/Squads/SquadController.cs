/*
 * Moves a squad's characters through a pool of A* Pathfinding Seeker components attached to this
 * GameObject. A move request takes a seeker that reports IsDone and records in
 * _seekerForIndividualMap which CharacterView it serves. It then marks the character as waiting
 * and starts a path whose callback finds the seeker again by path id. The callback passes the
 * waypoints to the character's MovementController, snapping the last point to a node pivot from
 * PathfinderController and releasing the pivot the character held before. Initialize must run
 * before any move.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Interfaces;
using Zaltanix.Zombies.Model.Enums;
using Zaltanix.Zombies.Model.Pathfinder;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Skills;
using Zaltanix.Zombies.Utils.Characters;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Squads;
using Newtonsoft.Json;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Path = Pathfinding.Path;
using Random = UnityEngine.Random;

namespace Zaltanix.Zombies.Controllers.Squads {

    /// <summary>
    /// Controls a squad of characters
    /// </summary>
    public class SquadController : MonoController<Squad, SquadView> {

        #region --> External Dependency Injections <---
        [Inject]
        private PathfinderController _pathfinderController;

        [Inject]
        private BaseCampController _baseCampController;
        
        [Inject]
        private MovementSystem _movementSystem;
        #endregion

        #region EDITOR SERIALIZED FIELDS

        /// <summary>
        /// Starting size of the pool; move requests add another seeker when none is free, but
        /// CalculatePath does not.
        /// </summary>
        [Header("Amount of cached seekers")]
        public int amountOfSeekers = 10;

        public CanvasScaler canvasScaler;

        #endregion


        public List<Seeker> SeekerList { get; private set; }
        
        /// <summary>
        /// Maps each seeker to the character it is pathing for; a null value marks a free seeker.
        /// </summary>
        private Dictionary<Seeker, CharacterView> _seekerForIndividualMap;
        /// <summary>
        /// Node and pivot each character last took, kept so the pivot can be released on the next
        /// move; a nodeIndex of -1 means none.
        /// </summary>
        private Dictionary<CharacterView, NodePivotDescriptor> _characterCurrentNodePivot;

        private Vector2 _screenScaleFactor;

        public override void Initialize() {

            SeekerList = new List<Seeker>();
            _characterCurrentNodePivot = new Dictionary<CharacterView, NodePivotDescriptor>();
            _seekerForIndividualMap = new Dictionary<Seeker, CharacterView>();

            // Reference resolution divided by screen size, computed once here. For example, a
            // 1920x1080 reference on a 960x540 screen gives (2, 2).
            _screenScaleFactor = new Vector2(canvasScaler.referenceResolution.x/Screen.width,
                canvasScaler.referenceResolution.y/Screen.height);
            
            for (int i = 0; i < amountOfSeekers; i++) {
                SeekerList.Add(this.gameObject.AddComponent<Seeker>());
                _seekerForIndividualMap.Add(SeekerList[i], null);
            }
        }

        public void InitializeCharactersPathfinding() {
            // Clears both maps, then adds one pivot record per character and maps the first N
            // seekers to null, growing the pool when there are more characters than seekers.
            // Seekers past N leave the map until a move assigns them again.
            FreeCharactersSeekerObjects();
            for (int i = 0; i < View.Characters.Count; i++) {
                _characterCurrentNodePivot.Add(View.Characters[i], new NodePivotDescriptor());
                if (SeekerList.Count == i) {
                    SeekerList.Add(this.gameObject.AddComponent<Seeker>());
                }
                _seekerForIndividualMap.Add(SeekerList[i], null);
            }
        }

        public void FreeCharactersSeekerObjects() {
            _characterCurrentNodePivot.Clear();
            _seekerForIndividualMap.Clear();
        }

        private Seeker AddSeeker() {
            Seeker seeker = this.gameObject.AddComponent<Seeker>();
            SeekerList.Add(seeker);
            _seekerForIndividualMap.Add(seeker, null);
            return seeker;
        }

        public void MoveAllSquadToPositionInGrid(Vector2 coordsInGrid) {
            MoveAllSquadToPositionInGrid((int)coordsInGrid.x, (int)coordsInGrid.y);
        }

        public void MoveAllSquadToPositionInGrid(int coordsInGridX, int coordsInGridY) {
            foreach (CharacterView charView in View.Characters) {
                // Characters busy with a skill keep their current movement.
                if (charView.IsSkillOnProgress) {
                    continue;
                }
                _movementSystem.MoveTo(charView, coordsInGridX, coordsInGridY);
            }
        }

        public void MoveCharacterToPositionInGrid(CharacterView charView, int coordsInGridX, int coordsInGridY, bool roomTargeting = false, bool forceMovement = false) {
            if (!charView.Health.IsAlive) {
                return;
            }
            Vector2 coords =  new Vector2(coordsInGridX, coordsInGridY);
            // offset8Towards is nonzero only when roomTargeting is true. That branch uses the
            // coordinate alone, so the direction-based lookup always gets an offset of 0.
            float offset8Towards = roomTargeting ? (_pathfinderController.SectorDimensions.x * .5f) : 0f;
            
            Vector3 targetPosition;
            if (roomTargeting) {
                targetPosition = _pathfinderController.GetNodePositionByCoord(coords);
            } else {
                targetPosition = _pathfinderController.GetNodePositionByCoordAndDirection(coords, offset8Towards);
            }
            
            // forceMovement is forwarded as the isForSkill argument.
            MoveCharacterToPosition(charView, targetPosition, forceMovement);
        }

        public void MoveCharacterToRoomPosition(CharacterView charView, Vector3 position) {
            Seeker seeker = SeekerList.Find((x) => x.IsDone());
            if (seeker == null) {
                Debug.LogWarning("No seeker available!! Check the maximum amount of components set in Initialize method! Adding extra one");
                AddSeeker();
                // AddSeeker appends, so the new seeker is the last item.
                seeker = SeekerList[SeekerList.Count - 1];
            }

            charView.MovementController.SetAsWaitingForPath();
            _seekerForIndividualMap[seeker] = charView;
            // Completion goes to OnPathCompleteForRoomPosition, which keeps the path's own end
            // point instead of snapping it to a pivot.
            seeker.StartPath(charView.transform.position, position, OnPathCompleteForRoomPosition);
        }

        public void CalculatePath(Vector3 from, Vector3 to, Action<List<Vector3>> onPathCalculated) {
            // When every seeker is busy, the callback gets null at once. This path is not recorded
            // in _seekerForIndividualMap and its raw vectorPath is passed through.
            Seeker seeker = SeekerList.Find((s) => s.IsDone());
            if (seeker == null) {
                onPathCalculated(null);
                return;
            }

            seeker.StartPath(from, to, (Path x) => onPathCalculated(x.vectorPath));
        }

        public void OnPathCompleteForRoomPosition(Path path) {
            // The finished path is matched to its seeker by comparing path ids with each seeker's
            // current path.
            Seeker resultSeeker = SeekerList.Find((x)=>x.GetCurrentPath().pathID == path.pathID);
            if (resultSeeker == null) {
                Debug.LogError("No seeker related to pathId " + path.pathID);
                return;
            }

            if (!path.error) {

                //A seeker can be done with pathfinding but not be in the map dictionary anymore
            	//because the units was reseted to the original point position
            	if (!_seekerForIndividualMap.ContainsKey(resultSeeker)) {
            		return;
            	}
            	CharacterView charView = _seekerForIndividualMap[resultSeeker];
            	if (charView == null) {
            		Debug.LogError("Invalid character for seeker! Path id: " + path.pathID);
            		return;
            	}
                
                // The character may have been redirected or stopped since the request; only a
                // character still waiting gets the path.
                if (charView.MovementController.WaitingForSeeker) {
                    charView.MovementController.Move(path.vectorPath, false);
                }
            }
            // The seeker slot is freed even when the path failed.
            _seekerForIndividualMap[resultSeeker] = null;
        }

        public void MoveCharacterToPosition(CharacterView charView, Vector3 targetPosition, bool isForSkill=false) {         
            Seeker seeker = SeekerList.Find((x) => x.IsDone());
            if (seeker == null) {
                Debug.LogWarning("No seeker available!! Check the maximum amount of components set in Initialize method! Adding extra one");
                seeker = AddSeeker();
            }

            charView.MovementController.SetAsWaitingForPath();
            _seekerForIndividualMap[seeker] = charView;
            if (isForSkill) {
                seeker.StartPath(charView.transform.position, targetPosition, (path) => OnPathCompleteForIndividual(path, true));
            } else {
                seeker.StartPath(charView.transform.position, targetPosition, (path) => OnPathCompleteForIndividual(path));
            }
        }

        public void OnPathCompleteForIndividual(Path path, bool isForSkill=false) {
            Seeker resultSeeker = SeekerList.Find((x)=>x.GetCurrentPath().pathID == path.pathID);
            if (resultSeeker == null) {
                Debug.LogError("No seeker related to pathId " + path.pathID);
                return;
            }

            if (!_seekerForIndividualMap.ContainsKey(resultSeeker)) {
                Debug.LogError("No seeker " + resultSeeker.name + " in dictionary");
                return;
            }

            CharacterView charView = _seekerForIndividualMap[resultSeeker];
            if (charView == null) {
                Debug.LogError("Invalid character for seeker! Path id: " + path.pathID);
                return;
            }
            if (!path.error && charView.MovementController.WaitingForSeeker) {
                // The direction is measured to the path end before that point is replaced below,
                // and only its x value is used for pivot selection.
                Vector3 direction = path.vectorPath[path.path.Count - 1] - charView.transform.position;
                // The end node's NodeIndex minus one is the index used for pivot lookup, release
                // and the stored record.
                int nodeIndex = path.path[path.path.Count - 1].NodeIndex - 1;

                MovementGridPivot selectedPivot = _pathfinderController.GetAvailablePivot(nodeIndex, direction.x);

                // The previously held pivot is released before the new one is recorded, so each
                // character holds at most one.
                if (_characterCurrentNodePivot.ContainsKey(charView) && _characterCurrentNodePivot[charView].nodeIndex != -1) {
                    _pathfinderController.ReleaseTargetPivotInNode(_characterCurrentNodePivot[charView].nodeIndex, _characterCurrentNodePivot[charView].pivotIndex);
                }

                // With lastPivotRandomOffset 0.5, a value in [-0.5, 0.5] is added to both x and z
                // of the final point; the default of 0 leaves it unchanged.
                float randomOffset = Random.Range( -1f * lastPivotRandomOffset, lastPivotRandomOffset);

                // Falls back to the end node's own position when no pivot is available.
                path.vectorPath[path.vectorPath.Count - 1] = selectedPivot != null ? selectedPivot.Position :  (Vector3) path.path[path.path.Count - 1].position;
                path.vectorPath[path.vectorPath.Count - 1] += (Vector3.right + Vector3.forward) * randomOffset;

                charView.MovementController.Move(path.vectorPath, isForSkill);

                if (_characterCurrentNodePivot.ContainsKey(charView)) {
                    // Only characters registered by InitializeCharactersPathfinding get their
                    // pivot recorded; pivotIndex -1 records that no pivot was taken.
                    _characterCurrentNodePivot[charView].pivotIndex = selectedPivot != null ? selectedPivot.IndexInNode : -1;
                    _characterCurrentNodePivot[charView].nodeIndex = nodeIndex;
                }
            } else {
                // A failed path, or a character no longer waiting, is stopped.
                charView.MovementController.Stop(true);
            }

            _seekerForIndividualMap[resultSeeker] = null;
        }

        public Vector2 GetScreenScale() {
            return _screenScaleFactor;
        }

        /// <summary>
        /// Largest random shift, applied to x and z, of each final waypoint in
        /// OnPathCompleteForIndividual.
        /// </summary>
        [HeaderAttribute("Random offset for final pivot positions")]
        public float lastPivotRandomOffset = 0f;
        void OnDrawGizmosSelected() {
            // The map stays null until Initialize runs; only seekers currently in the map draw
            // gizmos.
            if (_seekerForIndividualMap == null) {
                return;
            }
            foreach (var seeker in _seekerForIndividualMap.Keys) {
                seeker.OnDrawGizmos();
            }
        }
    }
}
