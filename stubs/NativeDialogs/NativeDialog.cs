// Stand-in for the device's native alert dialog (there is no mobile OS here): logs the alert and lets the host or a test press its button.
using System;

namespace NativeDialogs
{
    public static class NativeDialog
    {
        private static Action<string> _onButton;

        public static string OpenButton { get; private set; }

        public static void Show(string title, string message, string button, Action<string> onButton)
        {
            OpenButton = button;
            _onButton = onButton;
            UnityEngine.Debug.Log("[Native alert] " + title + ": " + message + " [" + button + "]");
        }

        public static void Press()
        {
            if (OpenButton == null) return;

            string button = OpenButton;
            Action<string> onButton = _onButton;
            OpenButton = null;
            _onButton = null;
            onButton?.Invoke(button);
        }
    }
}
