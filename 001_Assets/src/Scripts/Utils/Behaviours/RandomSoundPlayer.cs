/*
 * Uses the same deck scheme as the particle player, but passes sound names to the injected
 * AudioSystem. With three names and _allowRepeat off, three calls play each name once in random
 * order, and the fourth call refills the deck.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    [Serializable]
    public class RandomSoundPlayer : IInitializable
    {
        #region FIELDS

        [SerializeField] private bool _allowRepeat;
        [SerializeField] private string[] _sounds;
        [Inject] private AudioSystem _audioSystem;
        #endregion
        
        #region PRIVATE FIELDS
        
        private List<string> _soundsDeck;

        #endregion
        
        #region PUBLIC METHODS
        
        /// <summary>
        /// Creates the deck, so it has to be called before Play.
        /// </summary>
        public void Initialize()
        {
            _soundsDeck = new List<string>(_sounds.Length);
        }
        
        public void Play()
        {
            if (_sounds.Length < 1)
            {
                return;
            }
            
            // With _allowRepeat on, the deck refills on every call, so the same name can come up
            // twice in a row.
            if (_soundsDeck.Count < 1 || _allowRepeat)
            {
                Shuffle();
            }
            
            var index = UnityEngine.Random.Range(0, _soundsDeck.Count);
            var effectToPlay = _soundsDeck[index];
            _soundsDeck.RemoveAt(index);
            
            _audioSystem.Play(effectToPlay);
        }
        
        #endregion
        
        #region PRIVATE METHODS

        private void Shuffle()
        {
            _soundsDeck.Clear();
            _soundsDeck.AddRange(_sounds);
        }
        
        #endregion
    }
}
