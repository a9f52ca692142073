/*
 * Extends the framework combat log entry with zombies data: AssociateWith keeps a typed view of
 * the dynamic data, and the attacking characters and their levels are read from that view.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.CombatLog.Model;

namespace Zaltanix.Zombies.Model.CombatLog
{
	public class CombatLogEntry : Frameworks.CombatLog.Model.CombatLogEntry
	{
		public CombatLogEntryDynamicModel CustomData { get; private set; }

		public IEnumerable<string> CharactersId => CustomData.attackingCharacters.Keys;

		public override void AssociateWith(Frameworks.CombatLog.Model.CombatLogEntryDynamicModel data)
		{
			base.AssociateWith(data);
			CustomData = data as CombatLogEntryDynamicModel;
			// A null result means the factory supplied the framework type; after that,
			// CharactersId and GetCharacterLevel would throw on the null CustomData.
			if (CustomData == null)
			{
				UnityEngine.Debug.LogError(
					"Failed to convert from Core combat log entry to zombies combat log entry. Check you are injecting the new type in the factory.");
			}
		}


		public int GetCharacterLevel(string characterId)
		{
			if (!CustomData.attackingCharacters.TryGetValue(characterId, out var level))
			{
				UnityEngine.Debug.LogWarning($"No character with id {characterId} was part of the attack {Id}");
				// -1 marks a character that was not part of this attack.
				return -1;
			}

			return level;
		}
	}
}
