/*
 * Decides whether the battle's goals are met, using the Battle model resolved from the container
 * in Initialize, which must run before any check. Primary goals depend on the game mode. In PVE
 * every real warehouse must be plundered, and in PVP the opponent leader must be dead. The
 * secondary goal is the plunder check alone, so in PVE the primary and secondary goals are the
 * same test.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.Combat;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Battle
{
    public class BattleGoalController
    {
        [Inject]
        private BaseCampController _baseCampController;
        [Inject]
        private DiContainer _zenject;

        private Model.Combat.Battle _battle;

        public void Initialize()
        {
            _battle = _zenject.Resolve<Model.Combat.Battle>();
        }

        public bool ArePrimaryGoalsCompleted()
        {
            switch(_battle.gameMode)
            {
                case Model.Combat.Battle.GAME_MODE.PVE:
                    return ArePVEGoalsCompleted();
                case Model.Combat.Battle.GAME_MODE.PVP:
                    return ArePVPGoalsComplete();
                default:
                    // Any other mode logs a failed assertion and counts as not completed.
                    Debug.Assert(false, "AreGoalsCompleted isn't defined for the game mode " + _battle.gameMode);
                    return false;
            }
        }

        public bool AreSecondaryGoalsCompleted()
        {
            return AreWarehousesPlundered();
        }

        public bool AreAllGoalsCompleted()
        {
            return ArePrimaryGoalsCompleted() && AreSecondaryGoalsCompleted();
        }

        /// <summary>
        /// Returns the victory conditions of a PVE battle
        /// </summary>
        /// <returns></returns>
        private bool ArePVEGoalsCompleted()
        {
            return AreWarehousesPlundered();
        }

        /// <summary>
        /// Returns whether all warehouses have been plundered.
        /// </summary>
        /// <returns></returns>
        private bool AreWarehousesPlundered()
        {
            // An empty warehouse list gives 0 == 0, so a base with no real warehouses counts as
            // fully plundered.
            var numOfPlunderedWarehouses = 0;
            for (int i = 0; i < _battle.warehouses.Count; i++)
            {
                var warehouse = _battle.warehouses[i];
                if (warehouse.hasBeenPlundered)
                {
                    numOfPlunderedWarehouses++;
                }
            }
            return numOfPlunderedWarehouses == _battle.warehouses.Count;
        }

        /// <summary>
        /// Determines, if conditions for victory in PVP battle.
        /// </summary>
        /// <returns></returns>
        private bool ArePVPGoalsComplete()
        {
            // A missing leader counts as a win, so a PVP battle without a leader is decided at the
            // first goal check.
            if (_battle.opponentLeader == null)
            {
                Debug.LogWarning("Giving a victory due missing opponentLeader in base!");
                return true;
            }

            return _battle.opponentLeader.IsDead;
        }


    }
}
