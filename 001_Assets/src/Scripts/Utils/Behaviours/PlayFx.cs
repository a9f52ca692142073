/*
 * Exposes Play and Stop for a serialized ParticleSystem as parameterless public methods, a form
 * that UnityEvents set up in the Inspector can call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class PlayFx : MonoBehaviour
    {
        #region FIELDS
        
        [SerializeField] private ParticleSystem _fx;
        
        #endregion
        
        #region PUBLIC METHODS

        public void PlayParticles()
        {
            _fx.Play();
        }

        public void StopParticles()
        {
            _fx.Stop();
        }
        
        #endregion
    }
}
