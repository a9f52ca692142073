/*
 * Binds the Inspector-assigned battle controller and entity info controller, a container-built
 * BattleGoalController, and the deploy-area object pool.
 */
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Installers;
using UnityEngine;
using Zenject;

public class DIBattleControllersInstaller : MonoInstaller
{
    #region Inspector

    public BattleController battleController;
    
    [Header("Pools")]
    public ObjectPool deployAreasPool;
    public BattleEntityInfoController BattleEntityInfoController;

    #endregion

    public override void InstallBindings()
    {

        Container.Bind<BattleController>().FromInstance(battleController);
        Container.Bind<BattleEntityInfoController>().FromInstance(BattleEntityInfoController);
        Container.Bind<BattleGoalController>().AsSingle();
        // The pool is bound under an id, so consumers must inject ObjectPool with
        // "deployAreasPool" to receive it.
        Container.Bind<ObjectPool>().WithId("deployAreasPool").FromInstance(deployAreasPool);
    }
}
