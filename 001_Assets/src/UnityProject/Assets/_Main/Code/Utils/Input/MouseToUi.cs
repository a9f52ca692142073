/*
 * Converts between screen, InputPlane and main canvas positions. Initialize, which Zenject calls
 * through IInitializable, fetches the sibling InputPlane; until then every conversion returns
 * zero.
 */
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Input
{
    [RequireComponent(typeof(InputPlane))]
    public class MouseToUi : MonoBehaviour, IInitializable
    {
        [SerializeField] private UnityEngine.Camera _uiCamera;
        [SerializeField] private UnityEngine.Camera _worldCamera;
        [SerializeField] private UnityEngine.Canvas _mainCanvas;

        private InputPlane _plane;

        public void Initialize()
        {
            _plane = GetComponent<InputPlane>();
        }

        public Vector3 ConvertToPlanePosition(int x, int y)
        {
            return ConvertToPlanePosition(new Vector2(x, y));
        }

        public Vector3 ConvertToPlanePosition(Vector2 position)
        {
            // Before Initialize has run, this returns Vector3.zero.
            if (_plane == null)
            {
                return Vector3.zero;
            }

            return _plane.ConvertToPlanePosition(position);
        }

        public Vector2 ConvertFromWorldToUI(Vector3 worldPosition)
        {
            if (_plane == null || _worldCamera == null || _mainCanvas == null)
            {
                return Vector2.zero;
            }

            // Scales the viewport point by the canvas size and moves the origin to its centre.
            // Example: viewport (0.75, 0.5) on a 1920 by 1080 canvas gives 1440 - 960 = 480 and
            // 540 - 540 = 0.
            var viewPort = _worldCamera.WorldToViewportPoint(worldPosition);

            var rectTransform = _mainCanvas.rectTransform();

            var x = viewPort.x * rectTransform.sizeDelta.x - rectTransform.sizeDelta.x * 0.5f;
            var y = viewPort.y * rectTransform.sizeDelta.y - rectTransform.sizeDelta.y * 0.5f;

            return new Vector2(x, y);
        }
    }
}
