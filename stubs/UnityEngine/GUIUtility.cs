// Stand-in for UnityEngine.GUIUtility (the Unity engine is not available outside Unity): the clipboard is kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
