/*
 * Registers a vertical polygon obstacle with the RVO local-avoidance simulator. The polygon's
 * vertices are the world positions of this object's children in hierarchy order, and height is its
 * extrusion. The simulator comes from injection or, when none was injected, from the RVOSimulator
 * found in the scene. OnDrawGizmos draws the same closed prism in the editor.
 */
using System;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Utils.Behaviours
{
    public class PathfindingPolygonObstacle : MonoBehaviour {
        
        #region FIELDS

		/// <summary>
		/// Vertex winding: BlockExit reverses the child order before registration, which flips the
		/// orientation of the polygon handed to the simulator.
		/// </summary>
		public enum EMode
		{
			BlockEnter,
			BlockExit
		};

		public float height;
		public EMode verticesSorting;
		
		[Inject(Id = "RVO_Simulator")]
		private Simulator _pathfinding;

		#endregion
		
		#region PRIVATE METHODS

		private void Start() {

			if (_pathfinding == null)
			{
				_pathfinding = FindObjectOfType<RVOSimulator>().GetSimulator();
			}

			var vertices = new Vector3[transform.childCount];

			for (var i = 0; i < transform.childCount; i++) {
				vertices[i] = transform.GetChild(i).position;
			}

			if (verticesSorting == EMode.BlockExit) {
				Array.Reverse(vertices);
			}

			_pathfinding.AddObstacle(vertices, this.height);
		}
		
		private void OnDrawGizmos() {

			if (transform.childCount < 1) {
				return;
			}
			
			for (var i = 0; i < transform.childCount; i++) {
				
				var from = transform.GetChild(i).position;
				var from2 = transform.GetChild(i).position + Vector3.up*height;
				
				Vector3 to;
				Vector3 to2;

				// The last child wraps back to the first so the drawn outline is closed.
				if (i == transform.childCount-1)
				{
					to = transform.GetChild(0).position;
					to2 = transform.GetChild(0).position + Vector3.up*height;
				}
				else
				{
					to = transform.GetChild(i+1).position;
					to2 = transform.GetChild(i+1).position + Vector3.up*height;
				}
				
				Gizmos.color = Color.yellow;
				Gizmos.DrawCube(@from, Vector3.one*0.1f);
				
				Gizmos.color = Color.yellow;
				Gizmos.DrawCube(@from2, Vector3.one*0.1f);

				Gizmos.color = Color.red;
				Gizmos.DrawLine(@from, @to);
				
				Gizmos.color = Color.red;
				Gizmos.DrawLine(@from2, @to2);

				Gizmos.color = Color.red;
				Gizmos.DrawLine(@from, @from2);
			}
		}

		#endregion
	}
}
