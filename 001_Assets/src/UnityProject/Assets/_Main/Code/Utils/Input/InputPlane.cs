/*
 * Turns mouse and touch input into a cursor point on a horizontal-extent plane and into short and
 * long click events. Each frame, Update raycasts the mouse's screen position onto a Plane through
 * transform.position with normal transform.up. It then steps a small state machine: DoClick, then
 * DoClickHold on each held frame, then ReleaseClick, then ClearClick. A long click is published
 * while the button is still held once the hold time reaches _longClickDuration. A short click is
 * published on release when the hold time is under both thresholds. Both events go through the
 * injected message bus and carry this plane and MousePosition.
 */
using HedgehogTeam.EasyTouch;
using Zaltanix.Zombies;
using Zaltanix.Zombies.UI;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Utils.Input;
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Input
{
    public class InputPlane : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private UnityEngine.Camera _camera;
        [Header("Parameters")]
        [SerializeField] private float _width;
        [SerializeField] private float _height;
        [SerializeField] private float _longClickDuration;

        [Inject] private IMessageBus _messageBus;

        public Vector3 MousePosition { get; private set; }
        public Vector3 Right => _xAxis;
        public Vector3 Up => _yAxis;
        public Vector3 Forward => _zAxis;
        public float Width => _width;
        public float Height => _height;

        /// <summary>
        /// Seconds added by DoClickHold since the last DoClick, reset by DoClick and ClearClick,
        /// and compared by IsShortClick and IsLongClick.
        /// </summary>
        private float _clickDuration;
        private Plane _plane;
        private Vector3 _xAxis;
        private Vector3 _yAxis;
        private Vector3 _zAxis;
        /// <summary>
        /// World x and z extents centred on transform.position, set by CalculateLimits;
        /// IsMouseInside checks the cursor against them after turning it into the reference frame.
        /// </summary>
        private float _xMin;
        private float _xMax;
        private float _zMin;
        private float _zMax;
        private Vector3 _bottomRight;
        private Vector3 _topLeft;
        private Vector3 _topRight;
        private Vector3 _bottomLeft;

        [SerializeField] private float _shortClickThreshold = 0.2f;

        /// <summary>
        /// Clears the press so re-enabling does not resume a stale hold or release.
        /// </summary>
        public void OnDisable()
        {
            ClearClick();
        }

        public bool IsMouseInside
        {
            get
            {
                // Rotates the cursor so a tilted plane can be tested against the axis-aligned x
                // and z bounds.
                var forward = ConvertToPlaneReferencePoint(MousePosition);

                if (!IsInRange(forward.x, _xMin, _xMax))
                {
                    return false;
                }

                if (!IsInRange(forward.z, _zMin, _zMax))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Accepts the bounds in either order, e.g. IsInRange(2, 5, 0) and IsInRange(2, 0, 5) are
        /// both true; the ends count as inside.
        /// </summary>
        private bool IsInRange(float value, float a, float b)
        {
            return value >= a && value <= b || value <= a && value >= b;
        }

        /// <summary>
        /// Start calls this with the serialized size; calling it again resizes the plane and drops
        /// any click in progress.
        /// </summary>
        public void Initialize(float width, float height)
        {
            ClearClick();
            CalculateLimits(width, height);

            if (_camera == null)
            {
                // Falls back to the main camera when none is assigned in the inspector.
                _camera = UnityEngine.Camera.main;
            }
        }

        private void CalculateLimits(float width, float height)
        {
            _width = width;
            _height = height;

            _xAxis = transform.right;
            _yAxis = transform.up;
            _zAxis = transform.forward;

            // Example: with position x = 10 and width 4, _xMin = 8 and _xMax = 12; height does the
            // same along z.
            _xMin = transform.position.x - _width * 0.5f;
            _xMax = transform.position.x + _width * 0.5f;

            _zMin = transform.position.z - _height * 0.5f;
            _zMax = transform.position.z + _height * 0.5f;

            _topLeft = _xAxis * _xMin + _zAxis * _zMax;
            _topRight = _xAxis * _xMax + _zAxis * _zMax;
            _bottomRight = _xAxis * _xMax + _zAxis * _zMin;
            _bottomLeft = _xAxis * _xMin + _zAxis * _zMin;

            // Cursor raycasts hit this plane, which passes through the object's position with the
            // object's up as its normal.
            _plane = new Plane(_yAxis, transform.position);
        }

        public Vector2 ConvertToScreenPosition(Vector3 worldPosition)
        {
            return _camera.WorldToScreenPoint(worldPosition);
        }

        public Vector2 ConvertToScreenPosition(float x, float y, float z)
        {
            return _camera.WorldToScreenPoint(new Vector3(x, y, z));
        }

        public Vector3 ConvertToPlanePosition(float x, float y)
        {
            return ConvertToPlanePosition(new Vector2(x, y));
        }

        public Vector3 ConvertToPlanePosition(Vector2 screenPoint)
        {
            var ray = _camera.ScreenPointToRay(screenPoint);

            // Raycast fails when the ray is parallel to the plane or meets it behind the camera;
            // the method then returns Vector3.zero.
            if (_plane.Raycast(ray, out var enter))
            {
                return ray.GetPoint(enter);
            }

            return Vector3.zero;
        }

        private Vector3 ConvertToPlaneReferencePoint(Vector3 planePosition)
        {
            // The rotation takes the plane's Up onto world up and is passed with
            // transform.position as the pivot to ExtensionMethods.RotateAround.
            var rotation = Quaternion.FromToRotation(Up, Vector3.up);

            return ExtensionMethods.RotateAround(planePosition, transform.position, rotation);
        }

        private void CancelClick(Gesture gesture)
        {
            ClearClick();
        }

        void Start()
        {
            Initialize(_width, _height);
        }

        public void UpdateCursorPosition(Vector2 screenPosition)
        {
            MousePosition = screenPosition;
        }


        public bool IsClickedDown { get; set; }

        public bool IsClickHold { get; set; }

        public bool IsClickUp { get; set; }

        public void DoClick()
        {
            _clickDuration = 0f;
            IsClickedDown = true;
            IsClickHold = false;
            IsClickUp = false;
        }

        public void DoClickHold()
        {
            IsClickHold = true;
            IsClickedDown = false;
            IsClickUp = false;
            // Time.deltaTime is added only on hold frames, so the frame of DoClick contributes
            // nothing to the duration.
            _clickDuration += Time.deltaTime;
        }

        public void ReleaseClick()
        {
            IsClickedDown = false;
            IsClickHold = false;
            IsClickUp = true;
        }

        public void ClearClick()
        {
            _clickDuration = 0f;
            IsClickedDown = false;
            IsClickHold = false;
            IsClickUp = false;
        }

        public void DoShortClick()
        {
            if(_messageBus != null)
            {
                _messageBus.Notify<Events.ClickOnPlaneEvent>(new Events.ClickOnPlaneEvent(this, MousePosition));
            }
            
            ClearClick();
        }

        /// <summary>
        /// Example with _longClickDuration 1 and threshold 0.2: a 0.15 s hold is short, 1.2 s is
        /// long, and 0.5 s is neither, so its release publishes nothing.
        /// </summary>
        public bool IsShortClick => _clickDuration < _longClickDuration && _clickDuration < _shortClickThreshold;

        public bool IsLongClick => _clickDuration >= _longClickDuration;

        public void DoLongClick()
        {
            if (_messageBus != null)
            {
                _messageBus.Notify<Events.LongClickOnPlaneEvent>( new Events.LongClickOnPlaneEvent(this, MousePosition));
            }

            ClearClick();
        }

        /// <summary>
        /// The hit point is passed through UpdateCursorPosition before any input is read, so
        /// handlers notified this frame see the current cursor.
        /// </summary>
        void Update()
        {
            // Atualiza a posição do cursor sobre o plano.
            UpdateCursorPosition(ConvertToPlanePosition(UnityEngine.Input.mousePosition));

            bool touchOnGoing = false;

            // A press starts only from touch 0 in its Began phase; hold and release below read
            // mouse button 0.
            if (UnityEngine.Input.touchCount > 0)
            {
                touchOnGoing = UnityEngine.Input.GetTouch(0).phase == TouchPhase.Began;
            }

            // Detecta eventos de entrada.
            if (touchOnGoing)
            {
                // Returning here also skips the interaction checks, so a press that starts over UI
                // never begins a click.
                var isPointerOverUiObject = UIController.IsPointerOverUiObject();

                if (isPointerOverUiObject)
                {
                    return;
                }

                DoClick();
            }
            else if (UnityEngine.Input.GetMouseButton(0) && (IsClickedDown || IsClickHold))
            {
                // Hold and release continue only a press already started by DoClick, so mouse
                // activity without that start is ignored.
                DoClickHold();
            }
            else if (UnityEngine.Input.GetMouseButtonUp(0) && (IsClickedDown || IsClickHold))
            {
                ReleaseClick();
            }
            else if (IsClickUp)
            {
                // IsClickUp lasts one frame; a release not consumed as a short click is cleared on
                // the next frame.
                ClearClick();
            }

            // Detecta eventos de interação.
            if (IsClickHold)
            {
                // DoLongClick clears the state, and while the button stays down neither the hold
                // nor the release branch runs again, so a long click fires once per press.
                if (IsLongClick)
                {
                    DoLongClick();
                }
            }
            else if (IsClickUp)
            {
                // Checked in the same frame as ReleaseClick, using the duration reached on the
                // last hold frame.
                if (IsShortClick)
                {
                    DoShortClick();
                }
            }
        }

        #region Editor

        void OnDrawGizmosSelected()
        {
            // Desenha a posição do mouse.
            if (IsMouseInside)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(MousePosition, 0.2f);
            }
            else
            {
                Gizmos.color = Color.red;
            }

            // Recomputes limits from the serialized size on every draw, so while the object is
            // selected this overwrites the values set by Initialize.
            CalculateLimits(_width, _height);

            Gizmos.DrawLine(_topLeft, _topRight);
            Gizmos.DrawLine(_topRight, _bottomRight);
            Gizmos.DrawLine(_bottomRight, _bottomLeft);
            Gizmos.DrawLine(_bottomLeft, _topLeft);

            // Desenha os vértices do plano.
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(_topLeft, 0.5f);
            Gizmos.DrawSphere(_topRight, 0.5f);
            Gizmos.DrawSphere(_bottomLeft, 0.5f);
            Gizmos.DrawSphere(_bottomRight, 0.5f);

            // Desenha os eixos de referência do plano.
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, transform.position + _xAxis);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, transform.position + _yAxis);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, transform.position + _zAxis);
        }
        
        #endregion
    }
}
