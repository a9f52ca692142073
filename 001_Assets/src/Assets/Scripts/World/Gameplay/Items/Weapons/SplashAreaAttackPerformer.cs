/*
 * Runs a timed area-damage attack with matching particles and sounds. Initialize finds a
 * DamageAreaOfEffect among the children, copies the inspector tuning onto it and caches a child
 * ParticleSystem. Initialize must run before Attack, because `_areaOfEffect` is only assigned
 * there. Attack starts the area and the particles, and a DOTween sequence stops both once the
 * active window of `duration - cooldown` has passed. The sounds run on a separate sequence whose
 * timing is laid out in PlaySounds.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Gameplay.AreaOfEffect;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class SplashAreaAttackPerformer : MonoBehaviour, IAttackPerformer, IInitializable
    {
        public AnimationCurve damageSpeed;

        [Header("Sound")]
        [SerializeField] private string _startSound;
        [SerializeField] private string _loopSound;
        [SerializeField] private string _finishSound;

        private DamageAreaOfEffect _areaOfEffect;

        private ParticleSystem _fx;
        [Inject] private AudioSystem _audioSystem;

        public int minDamage = 1;
        public int maxDamage = 10;
        public float duration = 4f;
        public float cooldown = 1f;
        public int damageIntervals = 10;
        public float range = 4f;

        public void Attack(ITargeteable source, ITargeteable target, int damage)
        {
            _areaOfEffect.Play();

            if (_fx != null)
                _fx.Play();

            var seq = DOTween.Sequence();
            // With the defaults, duration 4 and cooldown 1, the area and particles stop 3 seconds
            // after Attack.
            seq.AppendInterval(duration - cooldown);
            seq.AppendCallback(() =>
            {
                if (_fx != null)
                    _fx.Stop();

                _areaOfEffect.Stop();
            });
            seq.Play();

            PlaySounds();
        }

        public void Initialize()
        {
            _areaOfEffect = GetComponentInChildren<DamageAreaOfEffect>();
            _areaOfEffect.Initialize();
            _areaOfEffect.MinDamage = minDamage;
            _areaOfEffect.MaxDamage = maxDamage;
            // Uses the same `duration - cooldown` window as Attack's stop callback, so the area's
            // own duration matches when it is stopped.
            _areaOfEffect.Duration = duration - cooldown;
            _areaOfEffect.Cycles = damageIntervals;
            _areaOfEffect.DamageSpeed = damageSpeed;
            _areaOfEffect.Range = range;

            // GetComponentInChildren returns null when no child has a ParticleSystem, which is why
            // Attack checks `_fx` before using it.
            _fx = GetComponentInChildren<ParticleSystem>();
        }

        /// <summary>
        /// The start sound plays at once, the loop begins after `cooldown`, and after another
        /// `duration - cooldown` the loop stops and the finish sound plays. With the defaults, the
        /// loop runs from 1s to 4s, so the audio spans the full duration while the area stops at
        /// 3s.
        /// </summary>
        private void PlaySounds()
        {
            var seq = DOTween.Sequence();
            seq.AppendCallback(() => _audioSystem.Play(_startSound));
            seq.AppendInterval(cooldown);
            seq.AppendCallback(() => _audioSystem.Play(_loopSound, AudioSystem.EPlayMode.Loop));
            seq.AppendInterval(duration - cooldown);
            seq.AppendCallback(() =>
            {
                _audioSystem.Stop(_loopSound);
                _audioSystem.Play(_finishSound);
            });
            seq.Play();
        }
    }
}
