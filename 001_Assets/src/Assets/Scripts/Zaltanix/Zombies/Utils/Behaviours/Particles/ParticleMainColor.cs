/*
 * Recolors a ParticleSystem by replacing its main module's start color with a single constant
 * color. Initialize caches the main module and records the start color's constant color as
 * InitialColor. Without a ParticleSystem on the object it stays uninitialized, so Paint does
 * nothing and a later Initialize call tries again.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours.Particles
{
    public class ParticleMainColor : MonoBehaviour, IColorable, IInitializable
    {
        private ParticleSystem _particleSystem;
        /// <summary>
        /// MainModule is a struct that forwards to its particle system, so setting startColor
        /// through this cached copy still changes the system.
        /// </summary>
        private ParticleSystem.MainModule _particleSettings;

        public bool IsInitialized { get; private set; }
        public Color InitialColor { get; private set; }
        public Color CurrentColor { get; private set; }

        public void Paint(Color color)
        {
            if (!IsInitialized)
                return;
            
            // Any gradient or random-between-colors start setting is replaced by this one constant
            // color.
            _particleSettings.startColor = new ParticleSystem.MinMaxGradient(color);
            CurrentColor = color;
        }

        public void Initialize()
        {
            if (IsInitialized)
                return;
            
            _particleSystem = GetComponent<ParticleSystem>();
            
            if (_particleSystem == null)
                return;

            _particleSettings = _particleSystem.main;
            InitialColor = _particleSettings.startColor.color;
            CurrentColor = InitialColor;
            IsInitialized = true;
        }
    }
}
