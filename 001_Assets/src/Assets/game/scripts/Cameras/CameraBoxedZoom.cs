/*
 * Moves a camera inside a rectangle set by two corner objects and along Z for zoom. The input
 * comes from EasyTouch pinch and swipe events and, optionally, from a mouse near the screen edge.
 * Swipe handlers record the world-space XY offset from the touch start to the current touch, and
 * Update moves the camera by it each frame. Pinches shift Z. Every move goes through MoveTo, which
 * clamps the target with CalculateValidPosition and starts a DOTween tween kept in _lastTween.
 * IsTweening blocks input while such a tween runs. Events are subscribed on enable and
 * unsubscribed on disable, and the limits are recomputed on subscribe, on Start and in
 * SetMovementLimits.
 */
using System;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Utils.Behaviours;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils
{
    public class CameraBoxedZoom : MonoBehaviour, IEventSubscriber
    {
        
        /// <summary>
        /// Camera whose transform every move and zoom tweens; several entry points return early
        /// when it is null.
        /// </summary>
        [SerializeField] Camera _targetCamera;
        
        /// <summary>
        /// Z limits used by CalculateValidPosition and IsValidPosition; the camera's Z is what
        /// pinching changes.
        /// </summary>
        [Header("Z axis zoom limits")]
        [SerializeField]
        public float _maxZoom = 2f;
        [SerializeField]
        public float _minZoom = -2f;
        
        [Header("Gizmos for camera movement constrains")]
        [SerializeField] GameObject _upperLeftCornerCameraLimit;
        [SerializeField] GameObject _bottomRightCornerCameraLimit;
        
        /// <summary>
        /// Pinch deltas are divided by this before _zoomFactor is applied. For example, a
        /// deltaPinch of 50 with a resistance of 100 and _zoomFactor 2 moves Z by 0.5 * 2 = 1.
        /// </summary>
        [Range(0f, 1000f)] public float zoomResistance;
        
        /// <summary>
        /// Default duration used by the MoveTo overload without a duration, which covers snapped
        /// border scrolling and RevertToPreviousPosition.
        /// </summary>
        [Header("Movement")]
        [Range(0f, 5f)] public float movementDuration;

        /// <summary>
        /// Ease applied to every tween started by MoveTo.
        /// </summary>
        public AnimationCurve movementSpeedCurve;

        [Header("Zoom factor")]
        [SerializeField] float _zoomFactor = 2f;

        /// <summary>
        /// At swipe end the camera tweens to its position plus offset * (1 - factor). With an
        /// offset of (2,0,0) and a factor of 0.5, that adds (1,0,0).
        /// </summary>
        [Range(0f, 10f)] public float movementSmoothingFactor;

        /// <summary>
        /// Duration of the swipe-end smoothing tween.
        /// </summary>
        [Range(0f, 1f)] public float movementSmoothingDuration;

        /// <summary>
        /// When borderScroll is true, Update scrolls the camera while the mouse is inside a band
        /// along a screen edge.
        /// </summary>
        [Header("Border Scroll")]
        public bool borderScroll = false;
        
        /// <summary>
        /// Snapped mode moves in tweened steps of the scroll step; otherwise the camera translates
        /// continuously at scroll step units per second.
        /// </summary>
        public bool snappedBorderScroll = false;

        /// <summary>
        /// Width of each side band as a fraction of the screen. For example, 0.1 on a 1920-pixel
        /// screen scrolls left below x 192 and right above x 1728.
        /// </summary>
        [Range(0f, 1f)]
        public float horizontalScrollAreaFactor;
        
        /// <summary>
        /// In snapped mode this is the distance per MoveTo; in continuous mode it is multiplied by
        /// Time.deltaTime.
        /// </summary>
        public float horizontalScrollStep;

        [Range(0f, 1f)]
        public float verticalScrollAreaFactor;
        
        public float verticalScrollStep;
        
        [Inject] IAssertionSystem _assertion;
        
        /// <summary>
        /// True while a MoveTo tween is alive; it is cleared by the tween's OnComplete or by
        /// StopTween and holds border scrolling back until then.
        /// </summary>
        bool _isMoving = false;
        bool _isScrolling = false;
        /// <summary>
        /// Set by pinch handlers and reset at the top of every Update, so swipes are ignored only
        /// between a pinch and this component's next Update.
        /// </summary>
        bool _isZooming = false;
        /// <summary>
        /// True from an accepted SwipeStart until SwipeEnd, and gates the other swipe handlers.
        /// </summary>
        bool _isSwiping = false;

        /// <summary>
        /// Taken straight from the corner objects in RecalculateLimits and used for clamping; they
        /// match the sorted limits only when the upper-left corner really has the smaller X and
        /// larger Y.
        /// </summary>
        float _minVerticalPosition = 0.0f;
        float _maxVerticalPosition = 0.0f;
        
        float _minHorizontalPosition = 0.0f;
        float _maxHorizontalPosition = 0.0f;

        /// <summary>
        /// Position saved by MoveTo when savePosition is true and restored by
        /// RevertToPreviousPosition.
        /// </summary>
        Vector3 _lastPosition = Vector3.zero;

        /// <summary>
        /// Per-axis larger and smaller corner coordinates, sorted regardless of which corner is
        /// which; only continuous border scrolling reads them.
        /// </summary>
        private Vector3 _upperLimits = Vector3.zero;
        
        private Vector3 _lowerLimits = Vector3.zero;

        /// <summary>
        /// True while a MoveTo tween is still running and it is not the swipe-end smoothing tween,
        /// so smoothing never blocks new input but any other move does.
        /// </summary>
        public bool IsTweening
        {
            get
            {
                return _lastTween != null && _movementSmoothingTween != _lastTween;
            }
        }

        private Vector3 _swipeStartPoint = Vector3.zero;

        private Vector3 _swipeCurrentPoint = Vector3.zero;

        /// <summary>
        /// World-space XY offset of the current swipe from its start point. Update applies it and
        /// it is zeroed by DisableMovement, by SwipeEnd and after a pinch.
        /// </summary>
        private Vector3 _lastOffset = Vector3.zero;

        public Camera Camera => _targetCamera;

        public bool CanMove { get; private set; }

        /// <summary>
        /// Set by a pinch; the next Update drops the pending swipe offset and rebases the swipe
        /// start so the drag does not jump after zooming.
        /// </summary>
        private bool _isSwipeDisabled = false;

        /// <summary>
        /// Stores the smoothing tween so IsTweening can tell it apart from _lastTween. It is
        /// completed when a new swipe starts.
        /// </summary>
        private Tween _movementSmoothingTween = null;

        private Tween _lastTween = null;

        public bool CanZoom { get; set; }

        public bool IsSubscribed { get; private set; }
        
        /// <summary>
        /// IsSubscribed keeps the handlers from being added twice. The limits are recalculated
        /// first, so both corner objects must be assigned before the component is enabled.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribed)
            {
                return;
            }
            
            RecalculateLimits();            
            EasyTouch.On_PinchIn += HandleOn_PinchIn;
            EasyTouch.On_PinchOut += HandleOn_PinchOut;
            EasyTouch.On_Swipe += HandleOn_Swipe;
            EasyTouch.On_SwipeStart += HandleOn_SwipeStart;
            EasyTouch.On_SwipeEnd += HandleOn_SwipeEnd;
            IsSubscribed = true;
        }
        
        public void UnSubscribeToEvents()
        {
            if (!IsSubscribed)
            {
                return;
            }
            
            EasyTouch.On_PinchIn -= HandleOn_PinchIn;
            EasyTouch.On_PinchOut -= HandleOn_PinchOut;
            EasyTouch.On_Swipe -= HandleOn_Swipe;
            EasyTouch.On_SwipeStart -= HandleOn_SwipeStart;
            EasyTouch.On_SwipeEnd -= HandleOn_SwipeEnd;
            IsSubscribed = false;
        }

        public void Start()
        {
            CanMove = true;
            CanZoom = true;
            this.RecalculateLimits();
        }

        public void EnableRendering()
        {
            if (_targetCamera == null)
            {
                return;
            }

            _targetCamera.enabled = true;
        }
        
        public void DisableRendering()
        {
            if (_targetCamera == null)
            {
                return;
            }

            _targetCamera.enabled = false;
        }
        
        public void EnableMovement()
        {
            CanMove = true;
        }
        
        /// <summary>
        /// Clearing the offset keeps a swipe recorded before the disable from being applied once
        /// movement is enabled again.
        /// </summary>
        public void DisableMovement()
        {
            CanMove = false;
            _lastOffset = Vector3.zero;
        }

        public void EnableBorderScroll()
        {
            borderScroll = true;
            snappedBorderScroll = false;
        }

        public void DisableBorderScroll()
        {
            borderScroll = false;
            snappedBorderScroll = false;
        }

        public void EnableSnappedBorderScroll()
        {
            borderScroll = true;
            snappedBorderScroll = true;
        }
        
        public void DisableSnappedBorderScroll()
        {
            borderScroll = false;
            snappedBorderScroll = false;
        }

        /// <summary>
        /// Replaces the two corner objects and recomputes every limit from them at once.
        /// </summary>
        public void SetMovementLimits(GameObject upperLeftPivot, GameObject bottomRightPivot)
        {
            _upperLeftCornerCameraLimit = upperLeftPivot;
            _bottomRightCornerCameraLimit = bottomRightPivot;
            RecalculateLimits();
        }
        
        /// <summary>
        /// For example, an upper-left corner at (-10, 5) and a bottom-right corner at (10, -5) give
        /// a horizontal range of -10..10 and a vertical range of -5..5 in both the min/max fields
        /// and the sorted limits.
        /// </summary>
        void RecalculateLimits()
        {
            _minVerticalPosition = _bottomRightCornerCameraLimit.transform.position.y;
            _maxVerticalPosition = _upperLeftCornerCameraLimit.transform.position.y;
            _minHorizontalPosition = _upperLeftCornerCameraLimit.transform.position.x;
            _maxHorizontalPosition = _bottomRightCornerCameraLimit.transform.position.x;
            
            if (_upperLeftCornerCameraLimit.transform.position.x < _bottomRightCornerCameraLimit.transform.position.x) {
                _lowerLimits.x = _upperLeftCornerCameraLimit.transform.position.x;
                _upperLimits.x = _bottomRightCornerCameraLimit.transform.position.x;
            } else {
                _lowerLimits.x = _bottomRightCornerCameraLimit.transform.position.x;
                _upperLimits.x = _upperLeftCornerCameraLimit.transform.position.x;
            }

            if (_upperLeftCornerCameraLimit.transform.position.y < _bottomRightCornerCameraLimit.transform.position.y) {
                _lowerLimits.y = _upperLeftCornerCameraLimit.transform.position.y;
                _upperLimits.y = _bottomRightCornerCameraLimit.transform.position.y;
            } else {
                _lowerLimits.y = _bottomRightCornerCameraLimit.transform.position.y;
                _upperLimits.y = _upperLeftCornerCameraLimit.transform.position.y;
            }
        }

        public void OnEnable()
        {
            SubscribeToEvents();
        }

        public void OnDisable()
        {
            UnSubscribeToEvents();
        }

        #region Input
        /// <summary>
        /// Acts only on a swipe this component accepted. The smoothing tween starts only if
        /// movement is allowed and nothing blocks it, but the swipe state is cleared in every case.
        /// </summary>
        void HandleOn_SwipeEnd(Gesture gesture)
        {
            if (!_isSwiping)
            {
                return;
            }

            if (CanMove && !IsTweening && !_isZooming)
            {
                // Returns when the injected assertion system's IsEqual check reports the target
                // camera as null.
                if (_assertion.IsEqual(null, _targetCamera, "Missing _targetCamera"))
                {
                    return;
                }
                
                Vector3 normalization = _lastOffset.normalized;
                Vector3 currentPosition = _targetCamera.transform.position;
                currentPosition += _lastOffset;
                currentPosition += normalization * -1 * movementSmoothingFactor * _lastOffset.magnitude;
                // MoveTo also assigns this tween to _lastTween, which is why IsTweening stays
                // false while it runs.
                _movementSmoothingTween = MoveTo(currentPosition, movementSmoothingDuration, false);
            }
            _lastOffset = Vector3.zero;
            _swipeStartPoint = _swipeCurrentPoint;
            _isSwiping = false;
        }
        
        /// <summary>
        /// Rejected while zooming or during a blocking tween, so a drag begun mid-tween is ignored
        /// until the next SwipeStart.
        /// </summary>
        void HandleOn_SwipeStart(Gesture gesture)
        {
            if (_isZooming || IsTweening)
            {
                return;
            }
            
            if (_assertion.IsEqual(null, Camera.main, "Missing camera at Camera.main"))
            {
                return;
            }
            
            // The touch is projected with minus Camera.main's Z as depth; this uses Camera.main,
            // not _targetCamera.
            _swipeStartPoint = gesture.GetTouchToWorldPoint(-Camera.main.transform.position.z);
            if (_movementSmoothingTween != null)
            {
                // Finishing the smoothing tween puts the camera at its end position before the new
                // drag starts measuring.
                _movementSmoothingTween.Complete();
            }
            _isZooming = false;
            _isSwiping = true;
        }

        void HandleOn_Swipe(Gesture gesture)
        {
            if (_isZooming || IsTweening || !_isSwiping)
            {
                return;
            }
            
            if (_assertion.IsEqual(null, Camera.main, "Missing camera at Camera.main"))
            {
                return;
            }
            
            _swipeCurrentPoint = gesture.GetTouchToWorldPoint(-Camera.main.transform.position.z);
            // Building a Vector2 leaves the offset's Z at 0, so dragging never changes zoom.
            _lastOffset = new Vector2(_swipeCurrentPoint.x - _swipeStartPoint.x, _swipeCurrentPoint.y - _swipeStartPoint.y);
        }

        void HandleOn_PinchOut(Gesture gesture)
        {
            if (_targetCamera == null)
            {
                return;
            }
            
            if (IsTweening)
            {
                return;
            }

            var deltaPinch = 0.0f;
            // A null gesture counts as a zero pinch, which still runs ApplyNewZoomAmount and marks
            // zooming.
            if (gesture != null)
            {
                deltaPinch = gesture.deltaPinch;
            }
            
            // Pinching out adds a positive amount to Z; PinchIn passes the negated delta.
            this.ApplyNewZoomAmount(_targetCamera.transform.position, deltaPinch / zoomResistance);

            _isSwipeDisabled = true;
            _isZooming = true;
        }

        void HandleOn_PinchIn(Gesture gesture)
        {
            if (IsTweening)
            {
                return;
            }

            this.ApplyNewZoomAmount(_targetCamera.transform.position, -gesture.deltaPinch / zoomResistance);

            _isSwipeDisabled = true;
            _isZooming = true;
        }
        #endregion

        /// <summary>
        /// The order matters: clear the zoom flag, stop if a blocking tween runs, border-scroll,
        /// discard swipe input after a pinch, then apply the swipe offset.
        /// </summary>
        void Update()
        {
            _isZooming = false;
            if (IsTweening)
            {
                return;
            }

            // Border scrolling waits for any MoveTo tween to end, so snapped steps never overlap.
            if (borderScroll && !_isMoving)
            {
                Vector3 position = UnityEngine.Input.mousePosition;

                if (position.x < horizontalScrollAreaFactor * Screen.width)
                {
                    _isScrolling = true;

                    if (snappedBorderScroll) {
                        // Snapped steps go through MoveTo with movementDuration and savePosition
                        // true, so they are clamped and they update _lastPosition.
                        MoveTo(_targetCamera.transform.position - Vector3.right * horizontalScrollStep, true);
                    } else
                    {
                        // The limit is checked before translating, so the camera can pass the
                        // limit by one frame's step. Translate moves along the camera's local
                        // axes.
                        if (_targetCamera.transform.position.x > _lowerLimits.x)
                        {
                            _targetCamera.transform.Translate(-Vector3.right * horizontalScrollStep * Time.deltaTime);
                        }
                    }
                } else if (position.x > Screen.width * (1.0f - horizontalScrollAreaFactor)) {
                    _isScrolling = true;

                    if (snappedBorderScroll) {
                        MoveTo(_targetCamera.transform.position + Vector3.right * horizontalScrollStep, true);
                    } else {
                        if (_targetCamera.transform.position.x < _upperLimits.x)
                        {
                            _targetCamera.transform.Translate(Vector3.right * horizontalScrollStep * Time.deltaTime);
                        }
                    }
                }

                if (position.y < verticalScrollAreaFactor * Screen.height)
                {
                    _isScrolling = true;
                    
                    if (snappedBorderScroll) {
                        MoveTo(_targetCamera.transform.position - Vector3.up * verticalScrollStep, true);
                    } else
                    {
                        if (_targetCamera.transform.position.y > _lowerLimits.y)
                        {
                            _targetCamera.transform.Translate(-Vector3.up * verticalScrollStep * Time.deltaTime);
                        }
                    }
                } else if (position.y > Screen.height * (1.0f - verticalScrollAreaFactor)) {
                    _isScrolling = true;
                    
                    if (snappedBorderScroll) {
                        MoveTo(_targetCamera.transform.position + Vector3.up * verticalScrollStep, true);
                    } else {
                        if (_targetCamera.transform.position.y < _upperLimits.y)
                        {
                            _targetCamera.transform.Translate(Vector3.up * verticalScrollStep * Time.deltaTime);
                        }
                    }
                }
            }
            
            // After a pinch, the swipe offset for this frame is thrown away rather than applied.
            if (_isSwipeDisabled)
            {
                _isSwipeDisabled = false;
                _lastOffset = Vector3.zero;
                _swipeStartPoint = _swipeCurrentPoint;
                return;
            }

            // The camera moves opposite to the finger's offset, clamped, through an instant tween
            // of duration 0.
            if (_lastOffset != Vector3.zero && CanMove)
            {
                Vector3 newValidPosition = CalculateValidPosition(_targetCamera.transform.position - _lastOffset);
                this.MoveTo(newValidPosition, 0f, false);
            }
        }

        /// <summary>
        /// Zooms relative to the given position rather than the camera's, and applies instantly.
        /// </summary>
        public void ApplyNewZoomAmount(Vector3 position, float amount)
        {
            Vector3 newValidPosition = CalculateZoomedPosition(position, amount);
            this.MoveTo(newValidPosition, 0.0f, false);
        }
    
        /// <summary>
        /// Bounds are inclusive: a position exactly on a limit counts as valid.
        /// </summary>
        bool IsValidPosition(Vector3 position)
        {
            if (position.x < _minHorizontalPosition)
            {
                return false;
            }
            
            if (position.x > (_maxHorizontalPosition))
            {
                return false;
            }
            
            if (position.y < _minVerticalPosition)
            {
                return false;
            }
            
            if (position.y > _maxVerticalPosition)
            {
                return false;
            }
            
            if (position.z < _minZoom)
            {
                return false;
            }
            
            if (position.z > _maxZoom)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Starts from a zero vector and passes each axis through the Clamp extension with that
        /// axis's limits.
        /// </summary>
        Vector3 CalculateValidPosition(Vector3 targetPosition)
        {
            Vector3 validPosition = Vector3.zero;

            validPosition.x = targetPosition.x.Clamp(_minHorizontalPosition, _maxHorizontalPosition);
            validPosition.y = targetPosition.y.Clamp(_minVerticalPosition, _maxVerticalPosition);
            validPosition.z = targetPosition.z.Clamp(_maxZoom, _minZoom);

            return validPosition;
        }

        Vector3 CalculateZoomedPosition(Vector3 position, float zoomAmount)
        {
            Vector3 currentPosition = position;
            // With _zoomFactor 2, an amount of -0.5 lowers Z by 1 before clamping.
            currentPosition.z += zoomAmount * _zoomFactor;
            return CalculateValidPosition(currentPosition);
        }

        public Tween MoveTo(Vector3 position, bool savePosition = true)
        {
            return MoveTo(position, movementDuration, savePosition);
        }

        /// <summary>
        /// With no camera it returns the previous tween unchanged. Otherwise the running tween is
        /// stopped first, so only one tween drives the camera at a time. SetUpdate(true) makes the
        /// tween ignore Time.timeScale.
        /// </summary>
        public Tween MoveTo(Vector3 position, float duration, bool savePosition = true)
        {
            if (_targetCamera == null)
            {
                return _lastTween;
            }
            StopTween();
            _isMoving = true;
            if (savePosition)
            {
                _lastPosition = _targetCamera.transform.position;
            }

            // The target is clamped here too, so callers may pass any position.
            Vector3 newPosition = CalculateValidPosition(position);

            _lastTween = _targetCamera.transform.DOMove(newPosition, duration)
                .SetEase(movementSpeedCurve)
                .OnComplete(() => {
                    _isMoving = false;
                    _lastTween = null;
                })
                .SetUpdate(true);

            return _lastTween;
        }

        /// <summary>
        /// Z becomes minus the width, so a width of 10 targets Z -10 before clamping. _lastPosition
        /// first takes this object's position, and MoveTo overwrites it with the camera's when
        /// savePosition is true.
        /// </summary>
        public Tween FocusOnPoint(Vector3 position, float width, float duration, bool savePosition = true)
        {
            _lastPosition = transform.position;
            position.z = width * -1;
            return MoveTo(position, duration, savePosition);
        }

        /// <summary>
        /// savePosition defaults to true, so the current position becomes the new saved one;
        /// calling this twice returns to where the first call started.
        /// </summary>
        public Tween RevertToPreviousPosition()
        {
            return MoveTo(_lastPosition);
        }

        /// <summary>
        /// Kills the last tween keeping the camera on the current position.
        /// </summary>
        public void StopTween()
        {
            // Kill(false) leaves the camera where it is and does not fire OnComplete, so the flags
            // that callback would clear are cleared here.
            if (_lastTween != null)
            {
                _lastTween.Kill(false);
                _isMoving = false;
                _lastTween = null;
            }
        }
    }
}
