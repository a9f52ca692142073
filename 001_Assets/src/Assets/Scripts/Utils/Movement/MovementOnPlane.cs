/*
 * Turns a left click into a point on a plane and sends that point to each listed
 * AdvancedLocomotion. Update records the click and FixedUpdate delivers it, so the MoveTo calls
 * happen in the physics step.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Movement
{
    public class MovementOnPlane : MonoBehaviour
    {
        [HeaderAttribute("Parameters")]
        public Vector3 planeUp;
        
        public Vector3 ClickedPosition { get; private set; }

        [HeaderAttribute("References")]
        public Camera sourceCamera;
        public AdvancedLocomotion[] locomotion;
        
        private Plane _plane;
        private bool _isMovementRequested;

        // Use this for initialization
        void Start()
        {
            // The plane goes through the object's position at Start, so moving the object later
            // does not move the plane.
            _plane = new Plane(
                    planeUp,
                    transform.position);
        }

        // Update is called once per frame
        void Update()
        {
            // Check for left mouse button click
            if (UnityEngine.Input.GetButtonDown("Fire1"))
            {
                var ray = sourceCamera.ScreenPointToRay (UnityEngine.Input.mousePosition);
                // A ray that misses the plane, for example one parallel to it, makes no request.
                if(_plane.Raycast(ray, out var distance)) {
                    ClickedPosition = ray.GetPoint (distance);
                    _isMovementRequested = true;
                }
            }
        }

        private void FixedUpdate()
        {
            // Many clicks between two physics steps collapse into one request aimed at the last
            // clicked point.
            if (_isMovementRequested)
            {
                foreach (var l in locomotion)
                {
                    l.MoveTo(ClickedPosition);   
                }
                _isMovementRequested = false;
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            // Always draws a 20 by 20 square in the XZ plane, whatever planeUp is.
            var v1 = transform.position + Vector3.forward * 10 - Vector3.right * 10;
            var v2 = transform.position + Vector3.forward * 10 + Vector3.right * 10;
            var v3 = transform.position - Vector3.forward * 10 + Vector3.right * 10;
            var v4 = transform.position - Vector3.forward * 10 - Vector3.right * 10;
            
            Gizmos.DrawLine(v1, v2);
            Gizmos.DrawLine(v2, v3);
            Gizmos.DrawLine(v3, v4);
            Gizmos.DrawLine(v4, v1);
        }
    }
}
