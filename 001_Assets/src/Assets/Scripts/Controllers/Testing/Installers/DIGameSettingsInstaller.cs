/*
 * Makes the ZombiesGameSettings asset assigned in the Inspector injectable by type, so every
 * consumer in this container gets that one settings object.
 */
using Zaltanix.Zombies.Settings;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIGameSettingsInstaller : MonoInstaller
    {
        public ZombiesGameSettings gameSettings;

        public override void InstallBindings() {
            Container.Bind<ZombiesGameSettings>().FromInstance(gameSettings);
        }
    }
}
