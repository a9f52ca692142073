// Stand-in for Unity's StaticBatchingUtility (part of the Unity engine; batching only speeds up drawing, which the stand-in does not do).
namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
