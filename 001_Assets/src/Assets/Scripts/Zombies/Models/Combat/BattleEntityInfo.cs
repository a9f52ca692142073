/*
 * Carries a battle entity's id, level, maximum health and the Transform it is targeting.
 */
using Zaltanix.Frameworks.MVC;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Combat
{
	public class BattleEntityInfo : IModel
	{
		public string Id { get; set; }
		public int Level { get; set; }

		public float MaximumHealth { get; set; }

		public Transform Target { get; set; }
	}
}
