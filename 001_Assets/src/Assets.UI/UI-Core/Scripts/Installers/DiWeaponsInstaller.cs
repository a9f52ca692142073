/*
 * Hands two inspector-assigned pools to Zenject as PoolByType instances, told apart only by the
 * ids "weapons" and "bullets", which consumers must request.
 */
using Zaltanix.Zombies.Utils.Data;
using Zenject;
using UnityEngine;

namespace Zaltanix.Zombies.Installers
{
	public class DiWeaponsInstaller : MonoInstaller
	{
		[SerializeField] private PoolByType _weaponsPool;
		[SerializeField] private PoolByType _bulletsPool;

		public override void InstallBindings()
		{
			Container.Bind<PoolByType>().WithId("weapons").FromInstance(_weaponsPool);
			Container.Bind<PoolByType>().WithId("bullets").FromInstance(_bulletsPool);
		}
	}
}
