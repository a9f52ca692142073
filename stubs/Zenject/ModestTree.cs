// Stand-in for Zenject's ModestTree utilities (Zenject is a Unity asset not available here).
namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition, string message)
        {
            if (!condition)
            {
                throw new Zenject.ZenjectException(message);
            }
        }
    }
}
