// Stands for the Roy-T.AStar package (not served): positions, velocities, a directed graph and an A* path finder
// that returns the fastest path, or the path to the reachable node closest to the goal when the goal cannot be reached.
using System;
using System.Collections.Generic;

namespace Roy_T.AStar.Primitives
{
    public readonly struct Position
    {
        public Position(float x, float y) { X = x; Y = y; }
        public float X { get; }
        public float Y { get; }
        public static float Distance(Position a, Position b) => MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }

    public readonly struct Velocity
    {
        private Velocity(float metersPerSecond) => MetersPerSecond = metersPerSecond;
        public float MetersPerSecond { get; }
        public static Velocity FromKilometersPerHour(float kmh) => new Velocity(kmh / 3.6f);
    }
}

namespace Roy_T.AStar.Graphs
{
    using Roy_T.AStar.Primitives;

    public sealed class Edge
    {
        public Edge(Node start, Node end, Velocity traversalVelocity)
        {
            Start = start;
            End = end;
            TraversalVelocity = traversalVelocity;
            TraversalDuration = Position.Distance(start.Position, end.Position) / traversalVelocity.MetersPerSecond;
        }

        public Node Start { get; }
        public Node End { get; }
        public Velocity TraversalVelocity { get; }
        public float TraversalDuration { get; }
    }

    public sealed class Node
    {
        public Node(Position position) => Position = position;
        public Position Position { get; }
        public IList<Edge> Outgoing { get; } = new List<Edge>();
        public IList<Edge> Incoming { get; } = new List<Edge>();

        public void Connect(Node node, Velocity traversalVelocity)
        {
            var edge = new Edge(this, node, traversalVelocity);
            Outgoing.Add(edge);
            node.Incoming.Add(edge);
        }
    }
}

namespace Roy_T.AStar.Paths
{
    using Roy_T.AStar.Graphs;
    using Roy_T.AStar.Primitives;

    public enum PathType { Complete, ClosestApproach }

    public sealed class Path
    {
        public Path(PathType type, IReadOnlyList<Edge> edges) { Type = type; Edges = edges; }
        public PathType Type { get; }
        public IReadOnlyList<Edge> Edges { get; }
    }

    public sealed class PathFinder
    {
        public Path FindPath(Node start, Node goal, Velocity maximumVelocity)
        {
            float Heuristic(Node n) => Position.Distance(n.Position, goal.Position) / maximumVelocity.MetersPerSecond;

            var cost = new Dictionary<Node, float> { [start] = 0 };
            var cameBy = new Dictionary<Node, Edge>();
            var closed = new HashSet<Node>();
            var open = new PriorityQueue<Node, float>();
            open.Enqueue(start, Heuristic(start));
            var closest = start;

            while (open.TryDequeue(out var current, out _))
            {
                if (!closed.Add(current)) continue;
                if (current == goal) return new Path(PathType.Complete, Trace(cameBy, goal));
                if (Position.Distance(current.Position, goal.Position) < Position.Distance(closest.Position, goal.Position))
                    closest = current;

                foreach (var edge in current.Outgoing)
                {
                    var newCost = cost[current] + edge.TraversalDuration;
                    if (closed.Contains(edge.End) || (cost.TryGetValue(edge.End, out var old) && old <= newCost)) continue;
                    cost[edge.End] = newCost;
                    cameBy[edge.End] = edge;
                    open.Enqueue(edge.End, newCost + Heuristic(edge.End));
                }
            }

            return new Path(PathType.ClosestApproach, Trace(cameBy, closest));
        }

        private static List<Edge> Trace(Dictionary<Node, Edge> cameBy, Node end)
        {
            var edges = new List<Edge>();
            while (cameBy.TryGetValue(end, out var edge))
            {
                edges.Insert(0, edge);
                end = edge.Start;
            }
            return edges;
        }
    }
}
