// Stand-in for Unity's immediate-mode GUI (the Unity engine is not available outside Unity): draws nothing, text fields keep their text and buttons are never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }

        public static string TextField(Rect position, string text)
        {
            return text;
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
