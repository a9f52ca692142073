// Stand-in for the device's native alert dialog (there is no mobile OS here): logs the alert; nothing here presses its button.
using System;

namespace NativeDialogs
{
    public static class NativeDialog
    {
        public static void Show(string title, string message, string button, Action<string> onButton)
        {
            UnityEngine.Debug.Log("[Native alert] " + title + ": " + message + " [" + button + "]");
        }
    }
}
