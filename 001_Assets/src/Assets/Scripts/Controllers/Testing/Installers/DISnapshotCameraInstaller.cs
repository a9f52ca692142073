/*
 * Binds the Inspector-assigned SnapshotCamera by type so it can be injected wherever a
 * SnapshotCamera is requested.
 */
using Zaltanix.Zombies.Utils;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DISnapshotCameraInstaller : MonoInstaller
    {
        public SnapshotCamera camera;

        public override void InstallBindings() {
            Container.Bind<SnapshotCamera>().FromInstance(camera);
        }
    }
}
