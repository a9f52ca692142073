/*
 * Plays one of three sound names set in the inspector through the AudioSystem injected by Zenject,
 * with one public method per sound so the fall, open and card-appear sounds can each be triggered
 * on their own.
 */
using Zaltanix.Core.Game.Audio;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Behaviours.Entities.Gachas
{
    public class GachaBoxSounds : MonoBehaviour
    {
        [SerializeField] private string _fallSoundName;
        [SerializeField] private string _openSoundName;
        [SerializeField] private string _cardAppearSoundName;

        [Inject] private AudioSystem _audioSystem;

        public void PlayFallSound()
        {
            _audioSystem.Play(_fallSoundName);
        }
        public void PlayOpenSound()
        {
            _audioSystem.Play(_openSoundName);
        }
        public void PlayCardAppearSound()
        {
            _audioSystem.Play(_cardAppearSoundName);
        }
    }
}
