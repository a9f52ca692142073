/*
 * Pooled particle effect that runs for a set time and then frees its GameObject back to an
 * ObjectPool. Play resets the timer and chooses the run time, and Update advances the timer each
 * frame and calls Stop when it runs out. Disabling the object while it is playing also calls Stop,
 * so it is still freed. The pool field must be assigned before Stop runs.
 */
using System;
using UnityEngine;

using Zaltanix.Core.Game.Utils.Pools;

namespace Zaltanix.Zombies.Utils.Behaviours.Particles
{
    public class OneShotParticle : MonoBehaviour
    {
        public ParticleSystem particles;
        public float duration;

        [HideInInspector] public ObjectPool pool;

        protected bool isPlaying;
        protected float timeElapsed;
        protected float realDuration;
        
        public virtual void Play()
        {
            timeElapsed = 0;
            isPlaying = true;

            // A duration near zero means the particle system's own main duration is used: 0 with a
            // 2-second system gives 2 seconds, while 1.5 overrides it.
            if (Math.Abs(duration) < 0.001f)
                realDuration = particles.main.duration;
            else
                realDuration = duration;

            particles.Play(true);
        }

        private void OnDisable()
        {
            // Only a playing effect is stopped, so disabling an idle one does not free it again.
            if (isPlaying)
                Stop();
        }

        private void Stop()
        {
            isPlaying = false;
            particles.Stop(true);

            pool.Free(gameObject);
        }

        protected virtual void Update()
        {
            if (!isPlaying)
                return;

            // Time is added after this check, so the stop happens on the first frame on which
            // elapsed time has reached realDuration.
            if (timeElapsed >= realDuration)
            {
                Stop();
                return;
            }

            timeElapsed += Time.deltaTime;
        }
    }
}
