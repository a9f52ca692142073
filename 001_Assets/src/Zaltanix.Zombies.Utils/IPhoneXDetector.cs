/*
 * IsIPhoneX returns false in every case, and the component deactivates its own GameObject as soon
 * as Awake runs.
 */
namespace Zaltanix.Zombies.Utils
{
    using UnityEngine;

    public class IPhoneXDetector : MonoBehaviour
    {
        public static bool IsIPhoneX
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Automatically disables the gameObject.
        /// </summary>
        private void Awake()
        {
            gameObject.SetActive(false);
        }
    }
}
