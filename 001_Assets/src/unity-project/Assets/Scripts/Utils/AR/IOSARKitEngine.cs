/*
 * IAREngine implementation whose lifecycle and camera methods do nothing. IsSupported reports
 * false, and hit queries return either Vector3.zero or the transform passed to SetHitTransform.
 */
using UnityEngine;
using zaltanix.ar;
using UnityEngine.XR.iOS;

namespace zaltanix.ar
{
    public class IOSARKitEngine : IAREngine
    {
        private Transform hitTransform;
        public bool IsSupported()
        {
            return false;
        }

        public void Start()
        {

        }

        public void Stop()
        {

        }

        public Vector3 GetPointFromScreen(Vector2 screenPoint)
        {
            return Vector3.zero;
        }

        public Transform GetPointFromScreen(Vector2 screenPoint, Camera camera)
        {
            // The screen point and camera are ignored. Under ARManager, the transform returned is
            // the manager's own.
            return hitTransform;
        }

        public void UpdateCamera(Camera camera)
        {

        }

        public void SetCamera(Camera camera)
        {

        }
        public void SetHitTransform(Transform reference)
        {
            this.hitTransform = reference;
        }
    }
}
