/*
 * A thin wrapper that shows or hides a DoozyUI element and writes a countdown, given in whole
 * seconds, to a label.
 */
using zaltanix.core.extensions;
using zaltanix.corebase.user;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Budget;
using Zaltanix.Zombies.Utils.Localization;
using zaltanix.ui;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
    public class UnderAttackMenu : MonoBehaviour
    {
        #region vars

        public DoozyUI.UIElement uiElement;

        [SerializeField]
        private TextMeshProUGUI _timeLeftLabel;

        [Inject(Id = "localplayer")]
        private UserModel _user;

        #endregion vars

        public void Show(bool instant = false)
        {
            uiElement.Show(instant);
        }

        public void Hide(bool instant = false)
        {
            uiElement.Hide(instant);
        }

        public void SetTimeLeft(int time)
        {
            // Example: 125 gives 2 minutes and 5 seconds, shown as 2:05. Minutes are not padded,
            // so 600 shows as 10:00.
            int minutes = time / 60;
            int seconds = time % 60;
            string labelText = $"{minutes}:{seconds:D2}";
            _timeLeftLabel.text = labelText;
        }

    }
}
