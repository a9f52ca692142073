/*
 * Tracks the weapons under one holder and which one is equipped. Initialize collects child Weapon
 * components into `_weapons`, so it must run before Equip. Equip first hands the currently
 * equipped weapon back to the injected "weapons" pool. It then activates the new weapon and snaps
 * it onto the container with zero local position and rotation.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class WeaponInventory : MonoBehaviour, IInitializable
    {
        public Weapon EquippedWeapon { get; private set; }

        [SerializeField] private Transform _equippedWeaponContainer;
        
        [Inject(Id = "weapons")] private PoolByType _weaponsPool;

        private List<Weapon> _weapons;

        public void Initialize()
        {
            var weaponList = GetComponentsInChildren<Weapon>();
            _weapons = new List<Weapon>(weaponList);
        }

        public bool Equip(Weapon weapon)
        {
            if (weapon == null)
                return false;

            // The previous weapon is replaced even if the pool refuses to free it, because
            // EquippedWeapon is overwritten below.
            if(EquippedWeapon != null)
                UnEquip(EquippedWeapon);

            weapon.gameObject.SetActive(true);
            weapon.transform.SetParent(_equippedWeaponContainer);
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localEulerAngles = Vector3.zero;

            EquippedWeapon = weapon;

            // The Contains check keeps a weapon from being listed twice when it is equipped again.
            if (!_weapons.Contains(weapon))
                _weapons.Add(weapon);
            
            return true;
        }
        
        public bool UnEquip(Weapon weapon)
        {
            if (weapon == null)
                return false;

            // EquippedWeapon is cleared only when the pool's Free reports success; otherwise it is
            // left unchanged and false is returned.
            if (_weaponsPool.Free(weapon.gameObject))
            {
                if (EquippedWeapon == weapon)
                    EquippedWeapon = null;
                return true;
            }

            return false;
        }
    }
}
