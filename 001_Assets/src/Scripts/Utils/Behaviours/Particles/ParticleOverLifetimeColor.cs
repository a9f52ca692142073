/*
 * Recolours a particle system's colour-over-lifetime gradient while keeping its key timings and
 * alpha. Initialize finds the ParticleSystem on the same GameObject and records its start colour
 * as both InitialColor and CurrentColor. Paint does nothing until Initialize has found that
 * system.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours.Particles
{
    public class ParticleOverLifetimeColor : MonoBehaviour, IColorable, IInitializable, Zenject.IInitializable
    {
        private ParticleSystem _particleSystem;
        private ParticleSystem.MainModule _particleSettings;
        
        public Color InitialColor { get; private set; }
        public Color CurrentColor { get; private set; }

        /// <summary>
        /// Builds a new gradient with as many colour keys as the current one, each at the same time
        /// but all set to the given colour, so the result is one flat colour. Alpha keys are copied
        /// unchanged, so any fade-in or fade-out is kept.
        /// </summary>
        public void Paint(Color color)
        {
            if (!IsInitialized) return;

            var gradientColor = new Gradient();
            var colorKeys = new GradientColorKey[_particleSystem.colorOverLifetime.color.gradient.colorKeys.Length];
            var alphaKeys = new GradientAlphaKey[_particleSystem.colorOverLifetime.color.gradient.alphaKeys.Length];
            for (int i = 0; i < _particleSystem.colorOverLifetime.color.gradient.colorKeys.Length; i++)
            {
                colorKeys[i] = new GradientColorKey(color, _particleSystem.colorOverLifetime.color.gradient.colorKeys[i].time);
            }
            for (int i = 0; i < _particleSystem.colorOverLifetime.color.gradient.alphaKeys.Length; i++)
            {
                alphaKeys[i] = new GradientAlphaKey( _particleSystem.colorOverLifetime.color.gradient.alphaKeys[i].alpha, _particleSystem.colorOverLifetime.color.gradient.alphaKeys[i].time);
            }
            gradientColor.SetKeys(colorKeys, alphaKeys);
            // Particle system modules are structs that forward to the system, so the module is
            // copied to a local and the new gradient is assigned through that copy.
            var colorOverLifetime = _particleSystem.colorOverLifetime;
            colorOverLifetime.color = gradientColor;
        }
        
        #region INITIALIZABLE
        
        public bool IsInitialized { get; private set; }
        
        public void Initialize()
        {
            if (IsInitialized) return;

            _particleSystem = GetComponent<ParticleSystem>();

            if (_particleSystem == null)
            {
                return;
            }

            _particleSettings = _particleSystem.main;
            InitialColor = _particleSettings.startColor.color;
            CurrentColor = InitialColor;

            IsInitialized = true;
        }
        
        #endregion
    }
}
