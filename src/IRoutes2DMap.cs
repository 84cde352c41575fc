/*
 * Contract for directed routes between Vector2 positions, each with a distance, queried forwards
 * or backwards.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IRoutes2DMap {
	void AddDirectRoute(Vector2 start, Vector2 end, double distance);
	double GetDistance(Vector2 start, Vector2 end);

	List<Vector2> GetDestinations(Vector2 position);
	List<Vector2> GetPredecessors(Vector2 position);
	List<Vector2> GetAllPositions();
	
	void ClearPosition(Vector2 position);
}
