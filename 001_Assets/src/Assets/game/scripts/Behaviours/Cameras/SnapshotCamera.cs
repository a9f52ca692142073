/*
 * Renders this object's camera into a downsampled, screen-sized render texture only when asked.
 * Awake sizes the texture and leaves the camera disabled, TakeSnapshot enables it and restarts a
 * timer, and Update disables it again once the timer reaches exposureTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.Core.Utils
{
    [RequireComponent(typeof(Camera))]
    public class SnapshotCamera : MonoBehaviour
    {
        [Range(1f, 5f)] public int resolutionDownsampling;
        public float exposureTime;
        public RenderTexture targetTexture;
        
        private Camera _camera;
        private float _elapsedTime;
        private bool _isOpen;
        private bool _isInitialized;

        public void TakeSnapshot()
        {
            _camera.enabled = true;
            _elapsedTime = 0;
            _isOpen = true;
        }
        
        void Awake()
        {
            // A second Awake call returns here, so the texture is not resized twice.
            if (_isInitialized)
            {
                return;
            }
            
            // For example, a 1920x1080 screen with a downsampling of 2 gives a 960x540 texture.
            targetTexture.width = Mathf.RoundToInt((float)Screen.width / resolutionDownsampling);
            targetTexture.height = Mathf.RoundToInt((float)Screen.height / resolutionDownsampling);
            _camera = GetComponent<Camera>();
            _camera.enabled = false;
            _camera.targetTexture = targetTexture;
            _isInitialized = true;
        }
        
        void Update()
        {
            if (!_isOpen)
            {
                return;
            }
            
            // The time is checked before it is added to, so with an exposureTime of 0 the camera
            // is disabled again on the first Update after TakeSnapshot.
            if (_elapsedTime >= exposureTime)
            {
                _camera.enabled = false;
                _isOpen = false;
                return;
            }
            _elapsedTime += Time.deltaTime;
        }
    }
}
