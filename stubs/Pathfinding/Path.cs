// Stand-in for the A* Pathfinding Project's paths, seeker and AstarPath (the asset is not available outside Unity): an A* search over the graphs' nodes and connections.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        private static int _nextPathId = 1;

        public readonly int pathID = _nextPathId++;
        public List<Vector3> vectorPath = new List<Vector3>();
        public List<GraphNode> path = new List<GraphNode>();
        public Vector3 startPoint;
        public Vector3 endPoint;
        public bool error;
        public string errorLog = string.Empty;

        internal OnPathDelegate callback;
        internal bool done;

        internal void Calculate(IEnumerable<NavGraph> graphs)
        {
            GraphNode start = Nearest(graphs, startPoint);
            GraphNode end = Nearest(graphs, endPoint);
            if (start == null || end == null)
            {
                Fail("Couldn't find a walkable node close to the start or end point");
                return;
            }
            Dictionary<GraphNode, long> g = new Dictionary<GraphNode, long> {{start, 0}};
            Dictionary<GraphNode, GraphNode> parent = new Dictionary<GraphNode, GraphNode>();
            HashSet<GraphNode> closed = new HashSet<GraphNode>();
            SortedSet<Tuple<long, int, GraphNode>> open = new SortedSet<Tuple<long, int, GraphNode>>(Comparer<Tuple<long, int, GraphNode>>.Create((a, b) => a.Item1 != b.Item1 ? a.Item1.CompareTo(b.Item1) : a.Item2.CompareTo(b.Item2)));
            int order = 0;
            open.Add(Tuple.Create(H(start, end), order++, start));
            while (open.Count > 0)
            {
                Tuple<long, int, GraphNode> current = open.Min;
                open.Remove(current);
                GraphNode node = current.Item3;
                if (!closed.Add(node))
                {
                    continue;
                }
                if (node == end)
                {
                    for (GraphNode n = end; n != null; n = parent.TryGetValue(n, out GraphNode p) ? p : null)
                    {
                        path.Insert(0, n);
                    }
                    foreach (GraphNode n in path)
                    {
                        vectorPath.Add((Vector3) n.position);
                    }
                    return;
                }
                for (int i = 0; i < node.connections.Count; i++)
                {
                    GraphNode next = node.connections[i];
                    if (!next.Walkable || closed.Contains(next))
                    {
                        continue;
                    }
                    long cost = g[node] + node.connectionCosts[i];
                    if (g.TryGetValue(next, out long known) && known <= cost)
                    {
                        continue;
                    }
                    g[next] = cost;
                    parent[next] = node;
                    open.Add(Tuple.Create(cost + H(next, end), order++, next));
                }
            }
            Fail("Searched all reachable nodes, but could not find target");
        }

        private void Fail(string message)
        {
            error = true;
            errorLog = message;
        }

        private static long H(GraphNode a, GraphNode b)
        {
            return (long) (a.position - b.position).magnitude;
        }

        private static GraphNode Nearest(IEnumerable<NavGraph> graphs, Vector3 point)
        {
            Int3 p = (Int3) point;
            GraphNode best = null;
            float bestDistance = float.MaxValue;
            foreach (NavGraph graph in graphs)
            {
                if (graph == null)
                {
                    continue;
                }
                foreach (GraphNode node in graph.AllNodes())
                {
                    if (node == null || !node.Walkable)
                    {
                        continue;
                    }
                    float distance = (node.position - p).magnitude;
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = node;
                    }
                }
            }
            return best;
        }
    }

    public class Seeker : MonoBehaviour
    {
        private Path _path;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            _path = new Path {startPoint = start, endPoint = end, callback = callback};
            if (AstarPath.active == null)
            {
                _path.error = true;
                _path.errorLog = "No AstarPath object in the scene";
                Complete(_path);
                return _path;
            }
            AstarPath.active.Enqueue(this, _path);
            return _path;
        }

        public bool IsDone()
        {
            return _path == null || _path.done;
        }

        public Path GetCurrentPath()
        {
            return _path;
        }

        public void OnDrawGizmos()
        {
            if (_path == null || _path.vectorPath.Count < 2)
            {
                return;
            }
            Gizmos.color = Color.green;
            for (int i = 1; i < _path.vectorPath.Count; i++)
            {
                Gizmos.DrawLine(_path.vectorPath[i - 1], _path.vectorPath[i]);
            }
        }

        internal void Complete(Path path)
        {
            path.done = true;
            if (path == _path && path.callback != null)
            {
                path.callback(path);
            }
        }
    }
}

public class AstarPath : MonoBehaviour
{
    private static readonly Queue<Action> _safeUpdates = new Queue<Action>();
    private readonly Queue<KeyValuePair<Seeker, Path>> _paths = new Queue<KeyValuePair<Seeker, Path>>();

    public static AstarPath active;

    public NavGraph[] graphs = new NavGraph[0];

    public static void RegisterSafeUpdate(Action callback)
    {
        _safeUpdates.Enqueue(callback);
    }

    internal void Enqueue(Seeker seeker, Path path)
    {
        _paths.Enqueue(new KeyValuePair<Seeker, Path>(seeker, path));
    }

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    private void Update()
    {
        while (_safeUpdates.Count > 0)
        {
            _safeUpdates.Dequeue()();
        }
        int count = _paths.Count;
        for (int i = 0; i < count; i++)
        {
            KeyValuePair<Seeker, Path> request = _paths.Dequeue();
            request.Value.Calculate(graphs);
            if (request.Key != null)
            {
                request.Key.Complete(request.Value);
            }
        }
    }
}
