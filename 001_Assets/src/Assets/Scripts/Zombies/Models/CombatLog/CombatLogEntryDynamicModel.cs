/*
 * Adds a map from each attacking character's id to that character's level; the constructor creates
 * it empty.
 */
using System.Collections.Generic;

namespace Zaltanix.Zombies.Model.CombatLog
{
	public class CombatLogEntryDynamicModel : Frameworks.CombatLog.Model.CombatLogEntryDynamicModel
	{
		
		public IDictionary<string, int> attackingCharacters;

		public CombatLogEntryDynamicModel()
		{
			attackingCharacters = new Dictionary<string, int>();
		}
	}
}
