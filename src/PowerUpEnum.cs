/*
 * Power-up IDs in which the hundreds digit groups them: 1xx weapons, 2xx bonus, 3xx ultimes.
 */
using UnityEngine;

public enum PowerUpEnum
{
	// Weapons
	LANCE_ROQUETTE = 101,
	LANCE_FLAMME = 102,
	GOLDEN_GUN = 103,
	HEAVY_MACHINE_GUN = 104,

	// Bonus
	HEAL = 201,
	SPEED = 202,
	AMMO = 203,
	VISION = 204,

	// Ultimes
	BERSERKER = 301,
    TANK = 302,
    ROGUE = 303,
    GHOST = 304
}
