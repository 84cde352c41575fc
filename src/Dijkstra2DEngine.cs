/*
 * Finds a shortest route between two points over the routes an IRoutes2DMap supplies, using
 * Dijkstra's method with a linear scan of unsettled points. Execute resets all state, then
 * repeatedly takes the closest unsettled point, settles it and relaxes its neighbours, stopping
 * once the destination is taken. Distances and predecessors stay in the instance, so the public
 * getters and BuildPositionsList read the latest Execute call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dijkstra2DEngine
{
    private readonly IRoutes2DMap map;
    private readonly List<Vector2> unsettledNodes = new List<Vector2>(INITIAL_CAPACITY);
    private readonly HashSet<Vector2> settledNodes = new HashSet<Vector2>();
    /// <summary>
    /// Keyed by VectorHashCode rather than the vector, so e.g. (1.5, 2.7) is stored under 1*10000+2
    /// = 10002.
    /// </summary>
    private readonly Dictionary<int, double> shortestDistances = new Dictionary<int, double>();
    private readonly Dictionary<Vector2, Vector2> predecessors = new Dictionary<Vector2, Vector2>();

    /// <summary>
    /// Returned for points with no recorded distance, so any real distance compares smaller during
    /// relaxation.
    /// </summary>
    private static readonly int INFINITE_DISTANCE = int.MaxValue;
    private static readonly int INITIAL_CAPACITY = 16;

    public Dijkstra2DEngine(IRoutes2DMap map)
    {
        this.map = map;
    }

    private void Init(Vector2 start)
    {
        settledNodes.Clear();
        unsettledNodes.Clear();
        shortestDistances.Clear();
        predecessors.Clear();
        SetShortestDistance(start, 0);
        unsettledNodes.Add(start);
    }

    public HashSet<Vector2> Execute(Vector2 start, Vector2 destination)
    {
        Init(start);
        while (unsettledNodes.Count > 0)
        {
            // The destination is neither settled nor relaxed, so the returned set holds only
            // points settled before it.
            var u = ExtractShortestDistanceVector(destination);
            if (u == destination)
                break;
            settledNodes.Add(u);
            RelaxNeighbors(u);
        }
        return settledNodes;
    }

    private Vector2 ExtractShortestDistanceVector(Vector2 destination)
    {
        var positionIndex = 0;
        var shortestDistance = GetShortestDistance(unsettledNodes[positionIndex]);
        for (var i = 1; i < unsettledNodes.Count; i++)
        {
            var distance = GetShortestDistance(unsettledNodes[i]);
            // Equal path distances go to the point nearer the destination in a straight line; a
            // strictly smaller distance always wins.
            if ((shortestDistance == distance && Vector2.Distance(unsettledNodes[positionIndex], destination) > Vector2.Distance(unsettledNodes[i], destination)) || shortestDistance > distance)
            {
                positionIndex = i;
                shortestDistance = distance;
            }
        }
        var position = unsettledNodes[positionIndex];
        unsettledNodes.RemoveAt(positionIndex);
        return position;
    }

    private void RelaxNeighbors(Vector2 u)
    {
        var destinations = map.GetDestinations(u);
        // A point without routes is settled with nothing to relax.
        if (destinations == null)
            return;
        var shortestDistance = GetShortestDistance(u);
        for (var i = 0; i < destinations.Count; i++)
        {
            var destination = destinations[i];
            if (settledNodes.Contains(destination))
                continue;
            var newDistance = shortestDistance + map.GetDistance(u, destination);
            if (newDistance < GetShortestDistance(destination))
            {
                SetShortestDistance(destination, newDistance);
                SetPredecessor(destination, u);
            }
        }
    }

    public double GetShortestDistance(Vector2 position)
    {
        var positionHashCode = VectorHashCode(position);
        double distance;
        if (!shortestDistances.TryGetValue(positionHashCode, out distance))
            return INFINITE_DISTANCE;
        return distance;
    }

    private void SetShortestDistance(Vector2 position, double distance)
    {
        var positionHashCode = VectorHashCode(position);
        shortestDistances[positionHashCode] = distance;
        // Recording a distance also queues the point for extraction, once.
        if (!unsettledNodes.Contains(position))
            unsettledNodes.Add(position);
    }

    public Vector2? GetPredecessor(Vector2 position)
    {
        return predecessors.ContainsKey(position) ? predecessors[position] : (Vector2?)null;
    }

    private void SetPredecessor(Vector2 position, Vector2 predecessor)
    {
        predecessors[position] = predecessor;
    }

    public List<Vector2> BuildPositionsList(Vector2 endPosition)
    {
        var path = new List<Vector2>();
        // The start and unreached points have no predecessor, so both give an empty list.
        if (!GetPredecessor(endPosition).HasValue)
            return path;

        Vector2? curPosition = endPosition;
        // Walks predecessors back to the start, then reverses; e.g. C→B→A gives [A, B, C].
        do
        {
            path.Add(curPosition.Value);
            curPosition = GetPredecessor(curPosition.Value);
        } while (curPosition.HasValue);
        path.Reverse();
        return path;
    }

    private int VectorHashCode(Vector2 vector)
    {
        // Fractional parts are dropped, so keys tell apart only integer coordinates.
        return (int)vector.x * 10000 + (int)vector.y;
    }
}
