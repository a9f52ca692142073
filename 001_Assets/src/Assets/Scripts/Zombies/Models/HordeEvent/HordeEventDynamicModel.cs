/*
 * Holds horde event progress data: id, score, current level and the items last consumed.
 */
namespace Zaltanix.Zombies.Model.HordeEvent
{
	public class HordeEventDynamicModel
	{
		public string id;
		public int score;
		public int currentLevel;
		public string[] lastConsumedItems;
	}
}
