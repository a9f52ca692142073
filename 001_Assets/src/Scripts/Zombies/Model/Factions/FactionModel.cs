/*
 * Holds a faction's display and membership data: colour, shield and insignia indices, name, member
 * counts, nationality and trophies; colour starts grey, and the rest start at their defaults.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Factions
{
	public class FactionModel : IModel
	{
		public Color color = Color.grey;
		public int shieldBaseIndex = default;
		public int insigniaIndex = default;
		public string name = default;
		public int members = default;
		public int maxMembers = default;
		public string nationality = default;
		public int trophies = default;
		public string Id { get; set; }
	}
}
