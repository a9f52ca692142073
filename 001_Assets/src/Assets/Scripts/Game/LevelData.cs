/*
 * Plain model holding a text value and a settable string identifier.
 */
using Zaltanix.Frameworks.MVC;

namespace zaltanix.game
{
	public class LevelData : IModel
	{
		public string text;

		public string Id { get; set; }
	}
}
