/*
 * Three AI rule modes, OFFENSIVE, DEFENSIVE and TACTIQUE, numbered 0 to 2.
 */
using UnityEngine;

public enum AIRule_Mode
{
	OFFENSIVE,
	DEFENSIVE,
	TACTIQUE
}
