/*
 * Holds a pathfinding grid of `PointNodeSection` cells indexed [x, y], with x below `Width` and y
 * below `Height`. Every cell is null until assigned.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Model.Pathfinder
{
	public class PathfinderData : IModel
	{
		public string Id { get; set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public PointNodeSection[,] PointNodeGrid;

		public PathfinderData(string id, int width, int height)
		{
			Id = id;
			Width = width;
			Height = height;
			PointNodeGrid = new PointNodeSection[width, height];
		}
	}
}
