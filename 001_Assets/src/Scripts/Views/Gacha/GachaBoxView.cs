/*
 * Controls how a gacha box looks and sounds. Drop, Open and Shake fire triggers on the box's
 * Animator, and separate methods show or hide a particle system and play a sound for each phase.
 * Zenject calls Initialize, which caches the Animator and hides all particles; the trigger methods
 * depend on that cached Animator. Each particle and sound method does nothing when its particle
 * system or sound id is missing, so a prefab can leave any of them out.
 */
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Gacha
{
    public class GachaBoxView : MonoBehaviour, IInitializable
    {
        [Header("Particles")]
        [SerializeField]
        private ParticleSystem _dropParticles;
        [SerializeField]
        private ParticleSystem _openParticles;
        [SerializeField]
        private ParticleSystem _shakeParticles;

        [Header("Sounds")]
        [SerializeField]
        private string _dropSound;
        [SerializeField]
        private string _openSound;
        [SerializeField]
        private string _shakeSound;

        [Inject]
        private AudioSystem _audioSystem;
        /// <summary>
        /// Set in Initialize. Drop, Open and Shake use it, so they must not run before Initialize.
        /// </summary>
        private Animator _animator;

        public void Drop()
        {
            // The trigger names must match parameters defined on the Animator controller.
            _animator.SetTrigger("Drop");
        }
        public void Open()
        {
            _animator.SetTrigger("Open");
        }
        public void Shake()
        {
            _animator.SetTrigger("Shake");
        }

        public void Initialize()
        {
            _animator = GetComponent<Animator>();

            // The box starts with all three particle systems stopped and inactive.
            HideDropParticles();
            HideOpenParticles();
            HideShakeParticles();
        }

        //Particles
        public void ShowDropParticles()
        {
            // An unassigned particle system turns this call into a no-op.
            if (_dropParticles == null)
            {
                return;
            }
            // The object is activated before Play because a particle system on an inactive
            // GameObject does not play.
            _dropParticles.gameObject.SetActive(true);
            _dropParticles.Play();
        }

        public void HideDropParticles()
        {
            if (_dropParticles == null)
            {
                return;
            }
            // The system is stopped first and then its object is deactivated, as in every Hide
            // method.
            _dropParticles.Stop();

            _dropParticles.gameObject.SetActive(false);
        }

        public void ShowOpenParticles()
        {
            if (_openParticles == null)
            {
                return;
            }

            _openParticles.gameObject.SetActive(true);
            _openParticles.Play();
        }

        public void HideOpenParticles()
        {
            if (_openParticles == null)
            {
                return;
            }

            _openParticles.Stop();
            _openParticles.gameObject.SetActive(false);
        }

        public void ShowShakeParticles()
        {
            if (_shakeParticles == null)
            {
                return;
            }

            _shakeParticles.gameObject.SetActive(true);
            _shakeParticles.Play();
        }

        public void HideShakeParticles()
        {
            if (_shakeParticles == null)
            {
                return;
            }

            _shakeParticles.Stop();
            _shakeParticles.gameObject.SetActive(false);
        }

        //Sounds
        public void PlayDropSound()
        {
            // An empty or null sound id skips playback.
            if (string.IsNullOrEmpty(_dropSound))
            {
                return;
            }

            _audioSystem.Play(_dropSound);
        }

        public void PlayOpenSound()
        {
            if (string.IsNullOrEmpty(_openSound))
            {
                return;
            }

            _audioSystem.Play(_openSound);
        }

        public void PlayShakeSound()
        {
            if (string.IsNullOrEmpty(_shakeSound))
            {
                return;
            }

            _audioSystem.Play(_shakeSound);
        }
    }
}
