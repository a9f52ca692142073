using System;
using NativeDialogs;

namespace Zaltanix.Core.Game.Utils
{
    public static class NativeAlert
    {
        private static Action<string> _onAlertClick;

        public static void ShowAlert(string title, string message, string button, Action<string> onClick)
        {
            _onAlertClick += onClick;
            NativeDialog.Show(title, message, button, OnAlertClick);
        }

        public static void ClearAlertCallback(Action<string> onClick)
        {
            _onAlertClick -= onClick;
        }

        private static void OnAlertClick(string button)
        {
            _onAlertClick?.Invoke(button);
        }
    }
}
