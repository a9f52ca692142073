/*
 * Shows the application version in the TextMeshProUGUI on the same GameObject, set once on Awake.
 */
namespace Zaltanix.Zombies.Utils.Behaviours
{
    using TMPro;
    using UnityEngine;

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class VersionLabel : MonoBehaviour
    {
        private TextMeshProUGUI _label;

        private void Awake()
        {
            _label = GetComponent<TextMeshProUGUI>();
            _label.text = Application.version;
        }
    }
}
