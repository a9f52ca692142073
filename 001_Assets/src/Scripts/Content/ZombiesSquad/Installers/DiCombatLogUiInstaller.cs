/*
 * Exposes two combat log UI controllers set in the Inspector as single shared instances, so
 * dependants receive these scene objects rather than new ones.
 */
using Zaltanix.Zombies.Controllers.CombatLog;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiCombatLogUiInstaller : MonoInstaller
    {
        [SerializeField]
        private CombatLogEntryController _combatLogEntryController;
        [SerializeField]
        private CombatLogEntryCharacterController _combatLogEntryCharacterController;
        
        public override void InstallBindings()
        {
            // Bound only under their concrete types, not their interfaces.
            Container.Bind<CombatLogEntryController>().FromInstance(_combatLogEntryController).AsSingle();     
            Container.Bind<CombatLogEntryCharacterController>().FromInstance(_combatLogEntryCharacterController).AsSingle();     
        }
    }
}
