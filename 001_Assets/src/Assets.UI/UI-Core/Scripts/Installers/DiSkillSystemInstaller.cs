/*
 * Binds the skill system under its interfaces and own type; with no scope given, Zenject builds a
 * new instance per resolution.
 */
using Zaltanix.Zombies.Systems;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
	public class DiSkillSystemInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.BindAllInterfacesAndSelf<SkillSystem>().To<SkillSystem>();
		}
	}
}
