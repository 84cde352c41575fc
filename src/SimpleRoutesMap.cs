using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Routes 2D map where each routes is refer to a position and represents directions.
/// </summary>
/// <example>
/// x: 6, y: 8 :
/// 	- DirectRoute(x:0, y:9)
/// 	- DirectRoute(x:7, y:8)
/// 	- DirectRoute(x:6, y:7)
/// </example>
public class SimpleRoutesMap : IRoutes2DMap {
	/// <summary>
	/// Keyed by the value from GetVectorHashcode; each key maps to the destinations reachable from
	/// that position.
	/// </summary>
	private readonly Dictionary<double, List<Vector2>> routes;
	/// <summary>
	/// Maps each key back to its original position, for GetPredecessors and GetAllPositions.
	/// </summary>
	private readonly Dictionary<double, Vector2> hsPairs;
	private int mapSizeMax;
	private int precision = 1000;

	/// <summary>
	/// Initializes a new instance of the <see cref="SimpleRoutesMap"/> class.
	/// </summary>
	/// <param name="mapSizeMax">Map size max.</param>
	public SimpleRoutesMap(int mapSizeMax) {
		routes = new Dictionary<double, List<Vector2>>();
		hsPairs = new Dictionary<double, Vector2> ();
		this.mapSizeMax = mapSizeMax;
	}

	/// <summary>
	/// Add direct route between two adjacent positions.
	/// </summary>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="distance">Distance.</param>
	public void AddDirectRoute (Vector2 start, Vector2 end, double distance) {
		double h = GetVectorHashcode (start);
		if (!routes.ContainsKey (h)) {
			routes.Add (h, new List<Vector2> ());
			hsPairs.Add (h, start);
		} else if (routes [h].Contains(end)) {
			return;
		}
		routes [h].Add (end);
	}

	/// <summary>
	/// Gets the distance between two adjacent positions.
	/// </summary>
	/// <returns>The distance.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	public double GetDistance (Vector2 start, Vector2 end) {
		return PathfindingEngine.PATHFINDING_STEP;
	}

	/// <summary>
	/// Gets the destinations starting from the given position.
	/// </summary>
	/// <returns>The destinations.</returns>
	/// <param name="position">Position.</param>
	public List<Vector2> GetDestinations (Vector2 position) {
		double h = GetVectorHashcode (position);
		List<Vector2> rs;
		try {
			rs = routes [h];
		} catch (Exception ex) {
			rs = null;
		}
		return rs;
	}

	/// <summary>
	/// Gets the predecessors wich come to the given position.
	/// </summary>
	/// <returns>The predecessors.</returns>
	/// <param name="position">Position.</param>
    public List<Vector2> GetPredecessors(Vector2 position) {
        var predecessors = new List<Vector2>();

        foreach (double h in routes.Keys) {
            if (routes[h].Contains(position)) {
				predecessors.Add(hsPairs[h]);
            }
        }
        return predecessors;
    }

	/// <summary>
	/// Gets all the map as Vector2 list.
	/// </summary>
	/// <returns>The all list.</returns>
	public List<Vector2> GetAllPositions() {
		return hsPairs.Values.ToList();
	}

	/// <summary>
	/// Clears the position and all the trace.
	/// </summary>
	/// <param name="position">Position.</param>
	public void ClearPosition(Vector2 position) {
		double h = GetVectorHashcode (position);
		routes.Remove (h);
		hsPairs.Remove (h);
		List<Vector2> ps = GetPredecessors (position);
		for (int i = 0; i < ps.Count; i++) {
			h = GetVectorHashcode (ps [i]);
			routes [h].Remove (position);
		}
	}

	/// <summary>
	/// Gets the hashcode of the given vector position.
	/// </summary>
	/// <returns> Hashcode</returns>
	/// <param name="vector">Vector - position</param>
	double GetVectorHashcode (Vector2 vector) {
		// The y part stays under half the x factor, negative or beyond the map, and the double does not overflow.
		return (double) Mathf.RoundToInt (vector.x * precision) * (mapSizeMax * precision * 10) + Mathf.RoundToInt (vector.y * precision);
    }
}
