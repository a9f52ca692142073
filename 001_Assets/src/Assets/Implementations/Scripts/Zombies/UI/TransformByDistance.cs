/*
 * Scales and fades a UI element as it moves away from where it stood when Enable was called. Once
 * it is farther than threshold, the element is hidden and finalObject is shown in its place.
 * Disable restores scale, alpha, finalObject and anchored position.
 */
using UnityEngine;
using DoozyUI;

namespace Zaltanix.Zombies.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TransformByDistance : MonoBehaviour
    {

        public float threshold;
        public AnimationCurve byDistanceCurve;
        public Vector3 finalScale;
        public float finalAlpha;
        public GameObject finalObject;

        private Vector3 _originPosition;
        private bool _isEnabled = false;
        private float _distance;
        private float _alpha;
        private Vector3 _scale;

        private CanvasGroup _canvasGroup;

        private bool _isTransformed;


        /// <summary>
        /// Must run before Disable or Update does any work, since it records the start point and
        /// fetches the CanvasGroup.
        /// </summary>
        public void Enable()
        {
            _isEnabled = true;
            _originPosition = transform.position;
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Disable()
        {
            _isEnabled = false;
            transform.localScale = Vector3.one;
            _canvasGroup.alpha = 1;
            finalObject.SetActive(false);
            _isTransformed = false;
            ResetPosition();
        }

        public void ResetPosition()
        {
            (transform as RectTransform).anchoredPosition = Vector2.zero;
        }

        private void Update()
        {
            if (!_isEnabled)
                return;

            if(!_isTransformed)
            {
                _distance = Vector3.Distance(transform.position, _originPosition);
                // Fraction of the way to threshold, which Lerp clamps to 0..1. Example: threshold
                // 100 and distance 50 give 0.5, so scale sits halfway from one to finalScale and
                // alpha halfway from 1 to finalAlpha.
                _alpha = _distance / threshold;
                _scale = Vector3.Lerp(Vector3.one, finalScale, _alpha);

                _canvasGroup.alpha = Mathf.Lerp(1, finalAlpha, _alpha);
                transform.localScale = _scale;
            }

            // _distance stops being refreshed after the switch, so this stays true and finalObject
            // follows the element every frame until Disable.
            if (_distance > threshold)
            {
                _canvasGroup.alpha = 0;
                finalObject.SetActive(true);
                finalObject.transform.position = transform.position;
                _isTransformed = true;
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;

            Vector3 sphereOrigin;
            if (Application.isPlaying)
            {
                sphereOrigin = _originPosition;
            }
            else
            {
                sphereOrigin = transform.position;
            }

            Gizmos.DrawWireSphere(sphereOrigin, threshold);
        }
    }
}
