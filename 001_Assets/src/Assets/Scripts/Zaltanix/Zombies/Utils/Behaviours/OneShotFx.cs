/*
 * Pooled particle effect that returns itself to its PoolByType owner when finished. Initialize
 * stores the owner and finds the first ParticleSystem on this object or its children. Play starts
 * that system along with its children. Update calls Stop on the first frame the system is no
 * longer playing, which clears its particles and frees the object back to the pool.
 */
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class OneShotFx : MonoBehaviour
    {
        public PoolByType Owner { get; set; }
        public bool IsPlaying { get; protected set; }

        protected ParticleSystem _particleSystem;
        
        public void Initialize(PoolByType owner)
        {
            Owner = owner;
            IsPlaying = false;
            _particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
        }

        public virtual void Play()
        {
            IsPlaying = true;
            _particleSystem.Play(true);
        }

        public void Stop()
        {
            IsPlaying = false;
            _particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            
            if (!Owner.Free(gameObject))
                Debug.LogError("Failed to free one shot " + name);
        }
        
        protected virtual void Update()
        {
            // Nothing is checked until Play sets IsPlaying, and Stop clears it so the object is
            // freed only once per play.
            if (!IsPlaying)
                return;

            if (!_particleSystem.isPlaying)
                Stop();
        }
    }
}
