/*
 * Registers the two number display pools from the Inspector under separate ids.
 */
using Zaltanix.Core.Game.Utils.Pools;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiNumberDisplayerInstaller : MonoInstaller
    {
        [SerializeField]
        private ObjectPool _damagePool;
        [SerializeField]
        private ObjectPool _scorePool;
        
        public override void InstallBindings()
        {
            // Damage numbers use the id number_displayer and scores use score_displayer; a
            // consumer must inject with the matching id to get the right pool.
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("number_displayer").To<ObjectPool>().FromInstance(_damagePool);
            Container.BindAllInterfacesAndSelf<ObjectPool>().WithId("score_displayer").To<ObjectPool>().FromInstance(_scorePool);
        }
    }
}
