/*
 * Shows and looks up character views held in pools keyed by character type. It passes faction
 * checks to the factions system, and level and experience subscriptions to the character itself. A
 * lookup picks the pool from the character type when the type is known. When only an instance id
 * is known, it scans every pool.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using System;
using System.Linq;
using UnityEngine;
namespace Zaltanix.Zombies.Controllers.Characters
{
    public class CharactersController : PooledByTypeController
    {
        [Zenject.Inject]
        private FactionsSystem _factionsSystem;
        [Zenject.Inject]
        protected PathfinderController PathfinderController;

        /// <summary>
        /// Tuning values set in the inspector. None of them is read in this class.
        /// </summary>
        public bool isPlunderDisabled;
        [Tooltip("To avoid attacking from inaccessible Z axis points, like middle stairs points.")]
        public float ZAxisLimit = -1.4f;
        public float RoomDetectionLapse = 0.125f;
        public float PlunderDetectionLapse = 3.0f;
        public float PlunderDuration = 3.0f;
        public float PatrolOffsetNearDoors = 0.5f;

        /// <summary>
        /// Frees every view in every pool.
        /// </summary>
        public void FreeAllViews()
        {
            for (int i = 0; i < Pools.Length; ++i)
            {
                Pools[i].Pool.FreeAll();
            }
        }

        /// <summary>
        /// Picks the pool by the character's type, then returns the view whose model has the same
        /// Id. It returns null when no pool handles that type or no view matches.
        /// </summary>
        public CharacterView FindView(Character character)
        {
            var pool = FindPool(character.Type);
            if (pool != null)
            {
                return pool.Find<Character, CharacterView>(
                    (Character other) => other.Id == character.Id
                );
            }

            return null;
        }

        /// <summary>
        /// Returns the first view in that type's pool whose character has this type, which means
        /// any shown character of that type.
        /// </summary>
        public CharacterView FindView(string type)
        {
            var pool = FindPool(type);
            if (pool != null)
            {
                return pool.Find<Character, CharacterView>(
                    (Character character) => character.Type == type
                );
            }

            return null;
        }

        /// <summary>
        /// Searches the pools in order and returns the first view whose model Id matches. This is
        /// the lookup to use when the type is not known.
        /// </summary>
        public CharacterView FindViewByInstance(string id)
        {
            foreach (var poolData in Pools)
            {
                var character = poolData.Pool.Find<Character, CharacterView>(
                    (i) => (i.Id == id)
                );

                if (character != null)
                {
                    return character as CharacterView;
                }
            }

            return null;
        }

        /// <summary>
        /// Shows the character through the pool for its type and then reparents the view. If no
        /// view of the expected kind comes back, it logs an error and returns null.
        /// </summary>
        public CharacterView Show(Character character, Transform parent)
        {
            var view = Show(character.Type, character) as CharacterView;
            if (view == null)
            {
                Debug.LogError("Failed to find a suitable view for character " + character.Template.id + " of type " + character.Type);
                return null;
            }

            view.GameObject.transform.SetParent(parent);

            return view;
        }

        #region Factions
        /// <summary>
        /// Each faction question is answered by the factions system.
        /// </summary>
        public bool IsFriend(Character model, IFactionRelated other)
        {
            return _factionsSystem.IsFriend(model, other);
        }

        public bool IsNeutral(Character model, IFactionRelated other)
        {
            return _factionsSystem.IsNeutral(model, other);
        }

        public bool IsEnemy(Character model, IFactionRelated other)
        {
            return _factionsSystem.IsEnemy(model, other);
        }
        #endregion

        /// <summary>
        /// Disposing the returned handle ends the subscription. UnSubscribeLocal and
        /// UnSubscribeLocalAll also go through the character.
        /// </summary>
        public IDisposable SubscribeLevel(Character character, Action<int> lambda)
        {
            return character.SubscribeLevel(lambda);
        }

        public IDisposable SubscribeExperience(Character character, Action<int> lambda)
        {
            return character.SubscribeExperience(lambda);
        }

        public void UnSubscribeLocal(Character character, IDisposable subscription)
        {
            character.UnSubscribeLocal(subscription);
        }

        public void UnSubscribeLocalAll(Character character)
        {
            character.UnSubscribeLocalAll();
        }
    }
}
