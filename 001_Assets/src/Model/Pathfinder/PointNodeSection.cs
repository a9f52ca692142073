/*
 * One grid cell's point nodes and movement pivots. The constructor keeps the passed lists
 * themselves, not copies.
 */
using System.Collections.Generic;

namespace Zaltanix.Zombies.Model.Pathfinder
{
	public class PointNodeSection
	{
		public List<PointNodeData> PointNodes;
		public List<MovementGridPivot> MovementGridPivots;

		public PointNodeSection()
		{
		}

		public PointNodeSection(List<PointNodeData> pointNodes, List<MovementGridPivot> movementPivots)
		{
			PointNodes = pointNodes;
			MovementGridPivots = movementPivots;
		}
	}
}
