/*
 * UP to BACKWARD are 0 to 5; NONE is -1 and ALL is -2.
 */
using UnityEngine;

public enum DirectionState
{
    UP,
    RIGHT,
    DOWN,
    LEFT,
    FORWARD,
    BACKWARD,
    NONE = -1,
    ALL = -2
}
