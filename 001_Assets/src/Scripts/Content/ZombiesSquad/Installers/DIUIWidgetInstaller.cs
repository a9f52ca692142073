/*
 * Registers the Inspector-assigned PoolByType under the id ui_widgets, so only injections asking
 * for that id receive it.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Core.Game.Utils.Pools;

namespace Zaltanix.Zombies.Installers
{
    public class DIUIWidgetInstaller : MonoInstaller
    {
        public PoolByType widgetsPool;

        public override void InstallBindings()
        {
            Container.Bind<PoolByType>().WithId("ui_widgets").FromInstance(widgetsPool);
        }
    }
}
