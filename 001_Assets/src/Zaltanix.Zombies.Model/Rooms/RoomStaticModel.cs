/*
 * Holds the fixed, serializable template for a room type: ids, a type string, improvement lists
 * and per-level arrays for worker slots, fighter slots and door health. The copy constructor
 * copies array references, not contents, so a copy and its source share the same arrays.
 */
using Zaltanix.Zombies.Model.Animations;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Parameters.Custom;
using System;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Rooms
{
    [Serializable]
    public class RoomStaticModel
    {
        public string id;

        public string building_static_id;


        public string type;

        public string main_improvement;

        public string[] initial_improvements;
        public string[] improvements;
        public int[] improvements_level_requirement;
        
        /// <summary>
        /// Indexed by room level; readers clamp the level to the last entry, so with {1,2,3} level
        /// 5 gives 3 slots.
        /// </summary>
        public int[] worker_slots;
        public int[] fighter_slots;
        public int[] doors_health;

        public RoomStaticModel()
        {
        }

        public RoomStaticModel(RoomStaticModel rsm){
            id = rsm.id;
            building_static_id = rsm.building_static_id;
            type = rsm.type;
            main_improvement = rsm.main_improvement;
            improvements = rsm.improvements;
            improvements_level_requirement = rsm.improvements_level_requirement;
            worker_slots = rsm.worker_slots;
            fighter_slots = rsm.fighter_slots;
            initial_improvements = rsm.initial_improvements;
            doors_health = rsm.doors_health;
        }

     
    }
}
