/*
 * Exposes the RVO component's underlying Simulator under the id RVO_Simulator; it is fetched once
 * at install time, so every injection receives that same object.
 */
using Pathfinding.RVO;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIPathfindingInstaller : MonoInstaller
    {
        public RVOSimulator simulator;
        
        public override void InstallBindings() {
            base.InstallBindings();
            Container.Bind<Simulator>().WithId("RVO_Simulator").FromInstance(simulator.GetSimulator());
        }
    }
}
