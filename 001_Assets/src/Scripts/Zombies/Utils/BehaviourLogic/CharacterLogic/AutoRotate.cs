/*
 * Spins the rigidbody by _speed degrees per second about each axis; with (0,90,0) and a 0.02 s
 * frame each step turns 1.8 degrees.
 */
using UnityEngine;

namespace Zaltanix
{
    [RequireComponent(typeof(Rigidbody))]
    public class AutoRotate : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _speed;

        private Rigidbody _body;

        private void Awake()
        {
            _body = GetComponent<Rigidbody>();
        }

        private void Update()
        {
            _body.MoveRotation(transform.rotation * Quaternion.Euler(_speed * Time.deltaTime));
        }
    }
}
