// Stand-in for Prime31's Etcetera Android plugin (a Unity asset with a native Android part, not available here): its alerts are the native dialog stand-in's.
using System;
using NativeDialogs;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void showAlert(string title, string message, string positiveButton)
        {
            NativeDialog.Show(title, message, positiveButton, EtceteraAndroidManager.RaiseAlertButtonClicked);
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;

        internal static void RaiseAlertButtonClicked(string button)
        {
            alertButtonClickedEvent?.Invoke(button);
        }
    }
}
