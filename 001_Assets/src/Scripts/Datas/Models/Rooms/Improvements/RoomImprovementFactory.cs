/*
 * Creates RoomImprovement objects from a template and saved state, picking the subclass by
 * template id, and takes part in Zenject validation through IValidatable. The injected container
 * is used only by Validate; Create builds its objects directly with new.
 */
using Zaltanix.Core.Game.FileSystem;
using Utils.Datas;
using Zenject;

namespace Zaltanix.Zombies.Model.Rooms.Improvements
{
  public class RoomImprovementFactory : IFactory<RoomImprovementStaticModel, RoomImprovementDynamicModel, RoomImprovement>, IValidatable
  {
    private readonly DiContainer _container;

    public RoomImprovementFactory(DiContainer container)
    {
      _container = container;
    }

    public RoomImprovement Create(RoomImprovementStaticModel template, RoomImprovementDynamicModel data)
    {
			// The id match is exact and case-sensitive. Unlisted ids produce a base
			// RoomImprovement, so an id with no case here still yields a working improvement.
			switch (template.id) {
        case "cannon":
					return new CannonImprovement(template, data);
        case "machinegun":
					return new MachinegunImprovement(template, data);
        case "grenade_launcher":
					return new GrenadeLauncherImprovement(template, data);
        case "trap":
					return new TrapImprovement(template, data);
        case "flame_thrower":
					return new FlameThrowerImprovement(template, data);
        case "materialCrate":
					return new MaterialCrateImprovement(template, data);
        case "fakeCrate":
					return new FakeCrateImprovement(template, data);
        case "barbedwire":
					return new BarbedWireImprovement(template, data);
				default:
					return new RoomImprovement(template, data);
			}
    }

    /// <summary>
    /// Runs during Zenject validation. Each Instantiate asks the container to build that subclass,
    /// which resolves its constructor arguments and reports a missing binding for them.
    /// </summary>
    public void Validate()
    {
      _container.Instantiate<CannonImprovement>();
      _container.Instantiate<MachinegunImprovement>();
      _container.Instantiate<GrenadeLauncherImprovement>();
      _container.Instantiate<TrapImprovement>();
			_container.Instantiate<FlameThrowerImprovement>();
      _container.Instantiate<BarbedWireImprovement>();
    }
  }
}
