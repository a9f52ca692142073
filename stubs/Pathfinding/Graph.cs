// Stand-in for the A* Pathfinding Project's point graph and nodes (the asset is not available outside Unity).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public struct Int3
    {
        public const int Precision = 1000;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator Int3(Vector3 v)
        {
            return new Int3((int) Math.Round(v.x * Precision), (int) Math.Round(v.y * Precision), (int) Math.Round(v.z * Precision));
        }

        public static explicit operator Vector3(Int3 v)
        {
            return new Vector3(v.x / (float) Precision, v.y / (float) Precision, v.z / (float) Precision);
        }

        public static Int3 operator -(Int3 a, Int3 b)
        {
            return new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public float magnitude
        {
            get { return (float) Math.Sqrt((double) x * x + (double) y * y + (double) z * z); }
        }
    }

    public abstract class GraphNode
    {
        internal readonly List<GraphNode> connections = new List<GraphNode>();
        internal readonly List<uint> connectionCosts = new List<uint>();

        public Int3 position;

        public bool Walkable { get; set; } = true;

        public int NodeIndex { get; internal set; }

        public void AddConnection(GraphNode node, uint cost)
        {
            int index = connections.IndexOf(node);
            if (index >= 0)
            {
                connectionCosts[index] = cost;
                return;
            }
            connections.Add(node);
            connectionCosts.Add(cost);
        }

        public void ClearConnections(bool alsoReverse)
        {
            if (alsoReverse)
            {
                foreach (GraphNode other in connections)
                {
                    int index = other.connections.IndexOf(this);
                    if (index >= 0)
                    {
                        other.connections.RemoveAt(index);
                        other.connectionCosts.RemoveAt(index);
                    }
                }
            }
            connections.Clear();
            connectionCosts.Clear();
        }
    }

    public class PointNode : GraphNode
    {
        public void SetPosition(Int3 value)
        {
            position = value;
        }
    }

    public abstract class NavGraph
    {
        internal abstract IEnumerable<GraphNode> AllNodes();
    }

    public class PointGraph : NavGraph
    {
        public PointNode[] nodes = new PointNode[0];
        public int nodeCount;

        public PointNode AddNode(Int3 position)
        {
            if (nodeCount == nodes.Length)
            {
                Array.Resize(ref nodes, Math.Max(4, nodes.Length * 2));
            }
            PointNode node = new PointNode();
            node.position = position;
            nodes[nodeCount++] = node;
            node.NodeIndex = nodeCount;
            return node;
        }

        internal override IEnumerable<GraphNode> AllNodes()
        {
            for (int i = 0; i < nodeCount; i++)
            {
                yield return nodes[i];
            }
        }
    }
}
