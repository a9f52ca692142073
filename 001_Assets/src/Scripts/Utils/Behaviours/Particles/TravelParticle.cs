/*
 * One-shot effect that moves from originPoint to targetPoint with a DOTween move over duration
 * seconds. It keeps playing for stopDelay more seconds, and then Update calls Stop.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours.Particles
{
    public class TravelParticle : OneShotFx
    {
        [HideInInspector] public Vector3 originPoint;
        [HideInInspector] public Vector3 targetPoint;

        public float duration;
        public float stopDelay;

        private float _timeElapsed;
        private float _realDuration;

        public override void Play()
        {
            base.Play();
            
            transform.position = originPoint;
            transform.DOMove(targetPoint, duration);
            
            IsPlaying = true;

            _timeElapsed = 0.0f;
            // For example, duration 1.5 and stopDelay 0.5 give 2 seconds of play, so the particles
            // keep running for 0.5 s after the move ends.
            _realDuration = duration + stopDelay;

            _particleSystem.Play();
        }

        protected override void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            if (_timeElapsed >= _realDuration)
            {
                Stop();
                return;
            }

            _timeElapsed += Time.deltaTime;
        }
    }
}
