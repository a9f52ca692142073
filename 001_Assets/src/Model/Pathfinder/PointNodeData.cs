/*
 * Pairs a pathfinding point node with its node type, world position and a list of movement grid
 * indexes. The full constructor starts that list empty.
 */
using System.Collections.Generic;
using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Pathfinder
{
	public class PointNodeData
	{
		public Pathfinding.PointNode PointNode;
		public INodeType NodeType;
		public Vector3 PointPosition;
		public List<int> MovementGridIndexes;

		public PointNodeData()
		{
		}

		public PointNodeData(Pathfinding.PointNode pointNode, INodeType nodeType, Vector3 pointPosition)
		{
			PointNode = pointNode;
			NodeType = nodeType;
			PointPosition = pointPosition;
			MovementGridIndexes = new List<int>();
		}

		/// <summary>
		/// Returns whether the node was `Locked` before the call. With `onlyForBlocked` set, a node
		/// that isn't locked keeps its type and the call returns false. For example, moving a
		/// locked node to another type returns true.
		/// </summary>
		public bool UpdateNodeState(INodeType nodeType, bool onlyForBlocked = false)
		{
			bool wasBlocked = NodeType == INodeType.Locked;

			if (onlyForBlocked && wasBlocked == false)
				return false;

			NodeType = nodeType;
			return wasBlocked;
		}
	}
}
