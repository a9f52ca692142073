/*
 * Minimal model that gives a faction only an id, to satisfy IModel.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;

namespace Zaltanix.Zombies.Model.Combat
{
	public class Faction : IModel
	{
		public string Id { get; set; }
	}
}
