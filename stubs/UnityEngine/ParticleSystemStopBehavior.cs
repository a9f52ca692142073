// Stand-in for Unity's ParticleSystemStopBehavior and the two-argument ParticleSystem.Stop (part of the Unity engine, not available outside it).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear
    }

    public static class ParticleSystemStopExtensions
    {
        public static void Stop(this ParticleSystem particleSystem, bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            particleSystem.Stop(withChildren);
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                particleSystem.Clear(withChildren);
            }
        }
    }
}
