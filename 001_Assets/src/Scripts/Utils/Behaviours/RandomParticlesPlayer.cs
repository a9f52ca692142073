/*
 * Serializable helper that plays one of several named one-shot effects at a pivot's position
 * through OneShotFXSystem. Names are drawn from a deck. Without _allowRepeat, each name is used
 * once before the deck refills. With it, the deck refills before every draw, so each pick is
 * uniformly random over all names.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    [System.Serializable]
    public class RandomParticlesPlayer : IInitializable
    {
        #region FIELDS

        [SerializeField] private Transform _pivot;
        
        [SerializeField] private bool _allowRepeat;
        [SerializeField] private string[] _particles;
        [Inject] private OneShotFXSystem _fxSystem;
        
        #endregion

        #region PRIVATE FIELDS
        
        private List<string> _particlesDeck;

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Must run before Play, because Play uses the deck list created here.
        /// </summary>
        public void Initialize()
        {
            _particlesDeck = new List<string>(_particles.Length);
        }
        
        public void Play()
        {
            // An empty name array leaves nothing to draw, so Play returns without playing
            // anything.
            if (_particles.Length < 1)
            {
                return;
            }
            
            if (_particlesDeck.Count < 1 || _allowRepeat)
            {
                Shuffle();
            }
            
            var index = Random.Range(0, _particlesDeck.Count);
            var effectToPlay = _particlesDeck[index];
            _particlesDeck.RemoveAt(index);
            
            _fxSystem.Play(effectToPlay, _pivot.position);
        }
        
        #endregion
        
        #region PRIVATE METHODS

        private void Shuffle()
        {
            _particlesDeck.Clear();
            _particlesDeck.AddRange(_particles);
        }
        
        #endregion
    }
}
