/*
 * Plays a named sound through the injected AudioSystem in random play mode. It plays when Play is
 * called directly or, if the same GameObject has a Button, on every click of that button.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class PlaySound : MonoBehaviour
    {
        #region FIELDS

        public string soundName;
        [Inject] private Zaltanix.Core.Game.Audio.AudioSystem _audioSystem;
        #endregion
        
        #region PRIVATE METHODS

        private void Start()
        {
            var button = GetComponent<Button>();
            if (button == null)
            {
                return;
            }
            
            button.onClick.AddListener(() => Play());
        }
        
        #endregion
        
        #region PUBLIC METHODS

        
        public void Play()
        {
            // If no audio system was injected, for example because the object was not created
            // through Zenject, Play silently does nothing.
            if (_audioSystem == null)
            {
                return;
            }
            
            _audioSystem.Play(soundName, Zaltanix.Core.Game.Audio.AudioSystem.EPlayMode.Random);
        }
        
        #endregion
    }
}
