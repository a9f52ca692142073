/*
 * Data warehouse for Player models. It resolves each player's stored owned-character IDs into
 * Character objects from the injected character warehouse.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.core.model.character;
using UnityEngine;
using Zenject;

namespace zaltanix.corebase
{
    public class PlayerWarehouse : DataWarehouse<Player>
    {

        [Inject] public IWarehouse<Character> CharactersWarehouse;

        protected override bool ResolveReferences(Player model)
        {
            var result = true;

            // Iterating owned characters find persisted ids.
            for (var i = 0; i < model.Data.ownedCharactersId.Length; i++)
            {

                var character = CharactersWarehouse.Find(model.Data.ownedCharactersId[i]);

                // A missing ID makes the result false, but the loop continues, so every found
                // character is still added.
                if (character == null)
                {
                    result = false;
                }
                else
                {
                    // The list is appended to without being cleared, and duplicate IDs add the
                    // same character twice.
                    model.OwnedCharacters.Add(character);
                }
            }

            return result;
        }

    }

}
