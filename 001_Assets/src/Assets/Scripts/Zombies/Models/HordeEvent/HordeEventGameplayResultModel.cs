/*
 * Records the outcome of one horde event level: the event, the level, the score, a victory flag
 * that can be flipped after construction, and the characters killed, which are enumerated in the
 * order they were first registered.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Characters;

namespace Zaltanix.Zombies.Model.HordeEvent
{
	public class HordeEventGameplayResultModel : IEnumerable<Character>
	{
		public HordeEventModel Event { get; private set; }
		public HordeEventLevelModel Level { get; private set; }
		public bool IsVictory { get; private set; }
		public int Score { get; private set; }

		private readonly List<Character> _killedCharacters;

		public HordeEventGameplayResultModel(HordeEventModel hordeEvent, HordeEventLevelModel eventLevel, int score, bool isVictory)
		{
			Event = hordeEvent;
			Level = eventLevel;
			IsVictory = isVictory;
			Score = score;
			_killedCharacters = new List<Character>();
		}

		public void RegisterKill(Character character)
		{
			// A character already in the list is skipped, so repeated kills register once; the
			// check is a linear scan.
			if (!_killedCharacters.Contains(character))
			{
				_killedCharacters.Add(character);
			}
		}

		public void RegisterVictory()
		{
			IsVictory = true;
		}

		public void RegisterFailure()
		{
			IsVictory = false;
		}

		public IEnumerator<Character> GetEnumerator()
		{
			return _killedCharacters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
