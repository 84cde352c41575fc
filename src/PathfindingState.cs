using UnityEngine;

public enum  PathfindingState
{
	NO_PATH, // No path is loaded
	ON_START, // Path is loaded and Character is not at the beginning
	MOVING, // Character is between Begin and End
	ON_END // Character is ending his way
}
