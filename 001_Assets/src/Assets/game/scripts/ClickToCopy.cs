/*
 * Copies a label's text to the system clipboard when Copy is called. The legacy Text label wins
 * when both are set, and with neither the clipboard receives an empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Zaltanix.Game.Utils
{
    public class CopyToClipboard : MonoBehaviour
    {
        [SerializeField] private Text _textLabel;
        [SerializeField] private TextMeshProUGUI _textMeshProLabel;

        public void Copy()
        {
            var text = string.Empty;

            if (_textLabel != null)
            {
                text = _textLabel.text;
            }
            else if (_textMeshProLabel != null)
            {
                text = _textMeshProLabel.text;
            }

            GUIUtility.systemCopyBuffer = text;
        }
    }
}
