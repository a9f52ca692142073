/*
 * Counts how many of the local player's characters can currently level up, as one ICounter that
 * NotificationCounterWidget finds on its own GameObject and adds to the others. Character ids
 * listed in the player's model but missing from the character warehouse are skipped before the
 * level-up check runs.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Systems;
using zaltanix.core.model.character;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.UI.Widgets.Notifications
{
    public class CharactersToUpgradeCounter : MonoBehaviour, ICounter
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<Character> _charactersWarehouse;
        [Inject] private CharacterSystem _characterSystem;


        public int CalculateCount()
        {
            var count = 0;
            foreach (var characterId in _gameDynamicModel.Characters)
            {
                var character = _charactersWarehouse.Find(characterId);
                
                if(character is null) continue;
                if(!_characterSystem.CanLevelUp(characterId)) continue;
                
                count++;
            }

            return count;
        }
        
    }
}
