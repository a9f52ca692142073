/*
 * Data warehouse for Character models. During reference resolution it links each character to the
 * character its template names as evolution target, looked up by ID in this same warehouse.
 */
using System;
using zaltanix.core.model.character;
using UnityEngine;

namespace zaltanix.corebase
{
    public class CharacterWarehouse : DataWarehouse<Character>
    {

        protected override bool ResolveReferences(Character model)
        {

            var result = true;

            // EvolutionTarget
            var evolutionTargetID = model.Template.evolution_target;

            // A null or empty target ID skips linking and counts as success.
            if (!String.IsNullOrEmpty(evolutionTargetID))
            {

                // Finding the targetted character with ID.
                var evolutionTarget = Find(model.Template.evolution_target);

                // If can't find it. Unsuccessful results.
                if (evolutionTarget == null)
                {
                    result = false;
                }

                // The lookup result is assigned even when it is null, so EvolutionTarget can be
                // null while the method returns false.
                model.EvolutionTarget = evolutionTarget;
            }

            return result;

        }

    }

}
