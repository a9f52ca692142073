using System.Collections;
using UnityEngine;

namespace Zaltanix.Zombies.Utils
{
    /// <summary>
    /// A coroutine pool that allows to launch coroutines between systems, without having to do GameManager.Instance.StartCoroutine() for instance
    /// </summary>
    public class CoroutinesPool : MonoBehaviour
    {
        private static CoroutinesPool _instance;

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static CoroutinesPool Instance
        {
            get
            {
                // Creates a host object on first use. Unity's == also treats a destroyed instance
                // as null, so a new host is made after destruction.
                if (_instance == null)
                {
                    var go = new GameObject("CoroutinesPool");
                    _instance = go.AddComponent<CoroutinesPool>();
                }

                return _instance;
            }
            private set { _instance = value; }
        }

        private void Awake()
        {
            // A pool placed in the scene replaces the current instance when it wakes. The previous
            // one is not destroyed.
            Instance = this;
        }

        /// <summary>
        /// Launch the specified coroutine.
        /// </summary>
        /// <param name="coroutine">Coroutine.</param>
        public void Launch(IEnumerator coroutine)
        {
            // Coroutines run on this component, so they stop when its GameObject is deactivated or
            // destroyed.
            StartCoroutine(coroutine);
        }

		/// <summary>
		/// Launches a coroutine and stops it when it's done
		/// </summary>
		/// <returns>The routine.</returns>
		/// <param name="coroutine">Coroutine.</param>
        private IEnumerator LaunchRoutine(IEnumerator coroutine)
        {
            yield return coroutine;
            Stop(coroutine);
        }

        /// <summary>
        /// Stop the specified coroutine.
        /// </summary>
        /// <param name="coroutine">Coroutine.</param>
        private void Stop(IEnumerator coroutine)
        {
            StopCoroutine(coroutine);
        }
    }
}
