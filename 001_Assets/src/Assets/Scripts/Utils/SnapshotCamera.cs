/*
 * Renders its camera into targetTexture for a limited time and then turns the camera off again.
 * Awake sizes the texture from the screen, and TakeSnapshot starts the exposure.
 */
using Zaltanix.Zombies.Utils.Behaviours;
using UnityEngine;

namespace Zaltanix.Zombies.Utils
{
    [RequireComponent(typeof(Camera))]
    public class SnapshotCamera : MonoBehaviour
    {
        /// <summary>
        /// Screen size is divided by this, so on a 1920x1080 screen a value of 2 gives a 960x540
        /// texture.
        /// </summary>
        [Range(1, 5)] public int resolutionDownsampling;
        public float exposureTime;
        public RenderTexture targetTexture;
        
        private Camera _camera;
        
        private float _elapsedTime;
        private bool _isOpen;
        private bool _isInitialized;
        
        /// <summary>
        /// Calling this again during an exposure starts the timer over.
        /// </summary>
        public void TakeSnapshot()
        {
            _camera.enabled = true;
            _elapsedTime = 0;
            _isOpen = true;
        }

        private void Awake()
        {
            // Guards against running setup more than once.
            if (_isInitialized)
            {
                return;
            }
            targetTexture.width = Mathf.RoundToInt(Screen.width / (float)resolutionDownsampling);
            targetTexture.height = Mathf.RoundToInt(Screen.height / (float) resolutionDownsampling);
            _camera = GetComponent<Camera>();
            _camera.enabled = false;
            _camera.targetTexture = targetTexture;
            _isInitialized = true;
        }

        private void Update()
        {
            if (!_isOpen)
            {
                return;
            }
            // Time is checked before it is added, so the camera stays on until the frame after
            // exposureTime is passed, and with exposureTime 0 it renders for one frame.
            if (_elapsedTime >= exposureTime)
            {
                _camera.enabled = false;
                _isOpen = false;
            }
            else
            {
                _elapsedTime += Time.deltaTime;
            }
        }
    }
}
