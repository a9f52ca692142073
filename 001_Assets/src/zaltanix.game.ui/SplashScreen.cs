using TMPro;
using UnityEngine;

namespace zaltanix.game.ui
{
    public class SplashScreen : MonoBehaviour
    {
        public TextMeshProUGUI downloadingText;

        public bool IsUnlocked { get; private set; }

        public void Unlock(string info)
        {
            IsUnlocked = true;
            downloadingText.text = info;
        }

        public void ShowError(string error)
        {
            IsUnlocked = false;
            downloadingText.text = error;
        }
    }
}
