/*
 * Shows a pooled selection effect from the room_selector_fx pool while this object is selected and
 * moves it with the object every frame. It tints the effect to show a valid, invalid or neutral
 * state. Select and Deselect check whether an effect is held, so repeated calls do nothing.
 */
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours.Rooms
{
    public class FxOnSelect : MonoBehaviour, ISelectable, IStateValidable
    {
        [Inject(Id = "room_selector_fx")] private PoolByType _selectionPool;
        
        public string fxName;
        public Vector3 positionOffset;

        private GameObject _fx;

        public Color validColor = Color.green;
        public Color invalidColor = Color.red;
        public Color neutralColor = Color.white;
        
        #region ISelectable

        public bool IsSelected { get; private set; }

        public void Select()
        {
            if (_fx != null)
                return;
            
            _fx = _selectionPool.Provide(fxName);
            IsSelected = true;
        }

        /// <summary>
        /// Deselecting leaves IsValid unchanged.
        /// </summary>
        public void Deselect()
        {
            if (_fx == null)
                return;
            
            _selectionPool.Free(_fx);
            _fx = null;
            IsSelected = false;
        }

        #endregion

        #region IStateValidable

        public bool IsValid { get; private set; }
        
        /// <summary>
        /// Paints every IColorable under the effect. IsValid changes only while an effect is held,
        /// so validity set before Select is ignored.
        /// </summary>
        public void AsValid()
        {
            if (_fx == null)
                return;
            
            var colorables = _fx.GetComponentsInChildren<IColorable>();

            if (colorables == null)
                return;

            for (var i = 0; i < colorables.Length; i++)
            {
                colorables[i].Paint(validColor);
            }

            IsValid = true;
        }

        public void AsInvalid()
        {
            if (_fx == null)
                return;
            
            var colorables = _fx.GetComponentsInChildren<IColorable>();

            if (colorables == null)
                return;
            
            for (var i = 0; i < colorables.Length; i++)
            {
                colorables[i].Paint(invalidColor);
            }

            IsValid = false;
        }

        /// <summary>
        /// Paints the effect neutral and counts the object as not valid.
        /// </summary>
        public void ResetState()
        {
            if (_fx == null)
                return;
            
            var colorables = _fx.GetComponentsInChildren<IColorable>();
            
            for (var i = 0; i < colorables.Length; i++)
            {
                colorables[i].Paint(neutralColor);
            }

            IsValid = false;
        }

        #endregion

        private void Update()
        {
            if (_fx == null)
                return;

            _fx.transform.position = transform.position + positionOffset;
        }  
    }
}
