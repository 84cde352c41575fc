/*
 * Three day-night settings, CLASSIC, HIGH_DAY and NIGHT, numbered 0 to 2.
 */
using UnityEngine;

public enum DayNightEnum
{
	CLASSIC,
	HIGH_DAY,
	NIGHT
}
