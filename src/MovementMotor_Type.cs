/*
 * Five movement motor kinds, numbered 0 to 4 in declaration order.
 */
using UnityEngine;

public enum MovementMotor_Type
{
	TRANSFORM_CLASSIC,
	POSITION,
	WITHOUT_FORCE,
	FORCE,
	LERP
}
