/*
 * Represents one instance of damage with an id, a single-target or area kind, and an integer
 * amount; the constructor fixes kind and amount, while Id stays writable.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.Storage;

namespace Zaltanix.Zombies.Model.Combat
{
	public class Damage : IModel
	{
		public enum EType
		{
			SingleTarget = 0,
			Area
		}
		
		public enum EAttackType
		{
			NONE,
			RANGED,
			MELEE,
			TRAP
		}

		public Damage(string id, EType type, int amount)
		{
			Id = id;
			Type = type;
			Amount = amount;
		}

		public string Id { get; set; }

		public EType Type { get; private set; }

		public int Amount { get; private set; }
	}
}
