/*
 * Map contract: accessibility by position, step, direction and size; dimensions; object positions.
 */
using UnityEngine;

public interface IPathfindingMap {
	bool IsAccessible(double mapX, double mapY, double step, DirectionState direction, Vector2 characterSize);

	int GetMapWidth();
	int GetMapHeight();
	
	Vector2 GetMapPositionFromGameObject(GameObject gameObject, bool nearAccessibleWay);
}
