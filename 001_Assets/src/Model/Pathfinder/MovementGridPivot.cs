/*
 * One movement position inside a node, with its index there and a flag that starts false in the
 * full constructor.
 */
using UnityEngine;

namespace Zaltanix.Zombies.Model.Pathfinder
{
	public class MovementGridPivot
	{
		public Vector3 Position;
		public bool IsUsed;
		public int IndexInNode;

		public MovementGridPivot()
		{
		}

		public MovementGridPivot(Vector3 position, int indexInNode)
		{
			Position = position;
			IndexInNode = indexInNode;
			IsUsed = false;
		}
	}
}
