/*
 * Plays a named one-shot effect at this object's position plus an offset each time the object is
 * clicked.
 */
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours.Rooms
{
    public class FxOnClick : MonoBehaviour, IClickable
    {
        [Inject] private OneShotFXSystem _oneShowFxSystem;
        
        [Header("Parameters")]
        public string fxName;
        public Vector3 positionOffset;

        public void OnClick()
        {
            _oneShowFxSystem.Play(fxName, transform.position + positionOffset);
        }  
    }
}
