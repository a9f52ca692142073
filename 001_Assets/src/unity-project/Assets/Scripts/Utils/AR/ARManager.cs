/*
 * Wraps an IAREngine in a MonoBehaviour. The engine is injected or replaced by SetEngine,
 * StartEngine hands it this object's transform and the AR camera, and Update forwards camera
 * updates only between StartEngine and StopEngine.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.ar
{
    public class ARManager : MonoBehaviour
    {
        public Camera ARCamera;

        [Inject]
        private IAREngine engine;

        private bool started = false;

        public void SetEngine(IAREngine engine)
        {
            this.engine = engine;
        }

        public void StartEngine()
        {
            // The hit transform is set before Start, and started is set last, so Update never
            // drives an engine before it has its camera.
            engine.SetHitTransform(transform);
            engine.Start();
            engine.SetCamera(ARCamera);
            started = true;
        }

        public void StopEngine()
        {
            engine.Stop();
            started = false;
        }

        public Transform CanPlaceAt(Vector2 screenPoint)
        {
            // Returns whatever transform the engine reports for this screen point and camera.
            return engine.GetPointFromScreen(screenPoint, ARCamera);
        }

        void Update()
        {
            if(started)
            {
                engine.UpdateCamera(ARCamera);
            }
        }
    }
}
