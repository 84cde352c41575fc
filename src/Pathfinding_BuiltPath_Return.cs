/*
 * Path build result: OK, NO_PATH or CANT_BUILD_ON_THIS_FRAME, numbered 0 to 2.
 */
using UnityEngine;

public enum Pathfinding_BuiltPath_Return
{
	OK,
	NO_PATH,
	CANT_BUILD_ON_THIS_FRAME
}
