/*
 * Skill step that asks the injected SquadController to place the caster's view at a grid cell. It
 * finishes one frame after that call returns.
 */
using System.Collections;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class MoveAction : SkillAction
    {
        /// <summary>
        /// Injected by Zenject; MoveTo in the sequence injects the action so this field and
        /// charactersController are set before Perform.
        /// </summary>
        [Inject] private SquadController _squadController;
        
        private int _xCoord;
        private int _yCoord;

        public MoveAction(Character source, SkillActionsSequence sequence, int gridCoordX, int gridCoordY) : base(source, sequence)
        {
            _xCoord = gridCoordX;
            _yCoord = gridCoordY;
        }

        protected override IEnumerator PerformRoutine()
        {
            var charView = charactersController.FindView(Source);
            _squadController.MoveCharacterToPositionInGrid(charView, _xCoord, _yCoord, true);
            
            yield return null;
        }
    }
}
