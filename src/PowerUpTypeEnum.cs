/*
 * Three power-up categories, WEAPON, BONUS and ULTIMATE, numbered 0 to 2.
 */
using UnityEngine;

public enum PowerUpTypeEnum
{
	WEAPON,
	BONUS,
	ULTIMATE
}
