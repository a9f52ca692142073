/*
 * Swaps two weapon views between an equipped pivot and an inventory pivot. It reparents each one
 * and zeroes its local position and rotation. Swap fills any unset weapon reference from the
 * children of the matching pivot, and does nothing if either reference is still missing.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class WeaponSwapper : MonoBehaviour {
        [SerializeField]
        private Transform _equippedPivot;
        
        [SerializeField]
        private Transform _inventoryPivot;
        
        [SerializeField]
        private WeaponView _equippedWeapon;
        
        [SerializeField]
        private WeaponView _sheathedWeapon;

        public void Swap()
        {
            if(_equippedWeapon == null)
            {
                _equippedWeapon = _equippedPivot.GetComponentInChildren<WeaponView>();
            }
            
            if(_sheathedWeapon == null)
            {
                _sheathedWeapon = _inventoryPivot.GetComponentInChildren<WeaponView>();
            }
            
            
            
            if (_equippedWeapon == null || _sheathedWeapon == null)
                return;
            
            // Both references are copied first, because SheatheWeapon overwrites _sheathedWeapon
            // before DrawWeapon needs the old value.
            WeaponView temp = _sheathedWeapon;
            WeaponView current = _equippedWeapon;
            
            SheatheWeapon(current);
            DrawWeapon(temp);
        }

        /// <summary>
        /// A weapon that is already equipped is ignored. The previous equipped reference is
        /// replaced, not moved.
        /// </summary>
        public void DrawWeapon(WeaponView weapon)
        {
            if (_equippedWeapon == weapon)
                return;
            
            _equippedWeapon = weapon;
            _equippedWeapon.transform.SetParent(_equippedPivot);
            _equippedWeapon.transform.localPosition = Vector3.zero;
            _equippedWeapon.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Same as DrawWeapon but for the inventory pivot. The previous sheathed reference is
        /// replaced without being moved.
        /// </summary>
        public void SheatheWeapon(WeaponView weapon)
        {
            if (_sheathedWeapon == weapon)
                return;
            
            _sheathedWeapon = weapon;
            _sheathedWeapon.transform.SetParent(_inventoryPivot);
            _sheathedWeapon.transform.localPosition = Vector3.zero; 
            _sheathedWeapon.transform.localRotation = Quaternion.identity;
        }
    }
}
