/*
 * Shows a pooled effect from the room_selector_fx pool while the pointer hovers over this object,
 * and moves it with the object every frame. The start guard keeps at most one instance. Ending the
 * hover returns it to the pool.
 */
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours.Rooms
{
    public class FxOnHover : MonoBehaviour, IHoverable
    {
        [Inject(Id = "room_selector_fx")] private PoolByType _selectionPool;
        
        [Header("Parameters")]
        public string fxName;
        public Vector3 positionOffset;

        private GameObject _fx;

        public void OnHoverStart()
        {
            if (_fx != null)
                return;
            
            _fx = _selectionPool.Provide(fxName);
        }

        public void OnHoverEnds()
        {
            if (_fx == null)
                return;
            
            _selectionPool.Free(_fx);
            _fx = null;
        }

        private void Update()
        {
            if (_fx == null)
                return;

            _fx.transform.position = transform.position + positionOffset;
        }  
    }
}
