/*
 * Shows one icon per warehouse in a battle: fully opaque when the warehouse has been plundered,
 * half transparent when it has not. It also records the plundered rooms. SetBattle must be called
 * before Enable, because Enable paints straight from the Battle's warehouse list. Disable
 * deactivates the object and, through FreeResources, drops the battle and clears the recorded
 * list.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.UI.Widgets.App.Arena;
using UnityEngine;
using UnityEngine.UI;
using Warehouse = Zaltanix.Zombies.Model.Rooms.Warehouse;

namespace Zaltanix.Zombies.UI.Widgets
{
    public class PlunderedWarehouseIconsWidget : MonoBehaviour
    {

        public Image[] warehouseIcons;

        public Battle Battle { get; private set; }
        
        public List<RoomModel> plunderedWarehouses { get; private set; }
        
        
        
        public void SetBattle(Battle battle)
        {
            Battle = battle;
        }
        
        public void Enable()
        {
            gameObject.SetActive(true);

            if (plunderedWarehouses == null)
            {
                plunderedWarehouses = new List<RoomModel>();
            }
                
            ApplyPlunderedWarehouses();
        }
        
        public void Disable()
        {
            gameObject.SetActive(false);

            FreeResources();
        }

        public void FreeResources()
        {
            Battle = null;

            if (plunderedWarehouses != null)
            {
                plunderedWarehouses.Clear();
            }
        }
        
        private void ApplyPlunderedWarehouses()
        {
            // warehouseIcons needs at least as many entries as the battle has warehouses; icon i
            // mirrors warehouse i.
            for (int i = 0; i < Battle.warehouses.Count; i++)
            {
                RoomModel room = Battle.warehouses[i];
                Image warehouseResourceIcon = warehouseIcons[i];
                Color resourceIconColor = warehouseResourceIcon.color;
                
                if (room.hasBeenPlundered)
                {
                    plunderedWarehouses.Add(room);
                    
                    resourceIconColor.a = 1.0f;
                }
                else
                {
                    resourceIconColor.a = 0.5f;
                }
                
                warehouseResourceIcon.color = resourceIconColor;
                warehouseResourceIcon.gameObject.SetActive(true);
            }

            // Leftover icons are hidden. With 2 warehouses and 4 icons, icons 0 and 1 are painted
            // and shown, and icons 2 and 3 are turned off.
            for (int i = Battle.warehouses.Count; i < warehouseIcons.Length; i++)
            {
                Image warehouseResourceIcon = warehouseIcons[i];
                warehouseResourceIcon.gameObject.SetActive(false);
            }
        }
    }
}
