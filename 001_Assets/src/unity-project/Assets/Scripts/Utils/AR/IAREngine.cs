using UnityEngine;

namespace zaltanix.ar
{
    public interface IAREngine
    {
        bool IsSupported();

        void Start();

        void Stop();

        Vector3 GetPointFromScreen(Vector2 screenPoint);

        Transform GetPointFromScreen(Vector2 screenPoint, Camera camera);

        void UpdateCamera(Camera camera);

        void SetCamera(Camera camera);

        void SetHitTransform(Transform reference);
    }
}
