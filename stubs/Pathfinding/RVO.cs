// Stand-in for the A* Pathfinding Project's RVO local avoidance (the asset is not available outside Unity): the simulator keeps the obstacles it is given.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding.RVO
{
    public class ObstacleVertex
    {
        public Vector3[] vertices;
        public float height;
    }

    public class Simulator
    {
        public readonly List<ObstacleVertex> obstacles = new List<ObstacleVertex>();

        public ObstacleVertex AddObstacle(Vector3[] vertices, float height)
        {
            ObstacleVertex obstacle = new ObstacleVertex {vertices = vertices, height = height};
            obstacles.Add(obstacle);
            return obstacle;
        }
    }

    public class RVOSimulator : MonoBehaviour
    {
        private readonly Simulator _simulator = new Simulator();

        public Simulator GetSimulator()
        {
            return _simulator;
        }
    }
}
