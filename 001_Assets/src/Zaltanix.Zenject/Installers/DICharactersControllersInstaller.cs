/*
 * Registers six Inspector-assigned scene controllers with the container: characters, character
 * widgets, squads, skills, weapons and zombie models. Each is bound under its own type and every
 * interface it implements, so consumers may inject either the class or an interface. Each binding
 * points at one existing instance, so every injection of a given controller yields that same
 * object even though no scope is set.
 */
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Squads;
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Installers
{
    public class DICharactersControllersInstaller : MonoInstaller
    {
        #region Inspector

        [SerializeField]
        private CharactersController _characterController = null;

        [SerializeField]
        private CharacterWidgetViewController _characterWidgetViewController = null;

        [SerializeField]
        private SquadController _squadController = null;

        [SerializeField]
        private SkillController _skillController = null;

        [SerializeField]
        private WeaponController _weaponController = null;

        [SerializeField]
        private ZombieModelsController _zombieModelsController = null;
        #endregion

        public override void InstallBindings()
        {
            // These are declarations only. Nothing is resolved until injection, so the order of
            // these lines does not affect which instance consumers get.
            Container.BindAllInterfacesAndSelf<WeaponController>().To<WeaponController>().FromInstance(_weaponController);
            Container.BindAllInterfacesAndSelf<CharactersController>().To<CharactersController>().FromInstance(_characterController);
            Container.BindAllInterfacesAndSelf<CharacterWidgetViewController>().To<CharacterWidgetViewController>().FromInstance(_characterWidgetViewController);
            Container.BindAllInterfacesAndSelf<SquadController>().To<SquadController>().FromInstance(_squadController);
            Container.BindAllInterfacesAndSelf<SkillController>().To<SkillController>().FromInstance(_skillController);
            Container.BindAllInterfacesAndSelf<ZombieModelsController>().To<ZombieModelsController>().FromInstance(_zombieModelsController);
        }
    }
}
