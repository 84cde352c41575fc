/*
 * RANDOM is 0, and the six named avatars take values 1 to 6.
 */
using UnityEngine;

public enum GladiatorAvatarEnum
{
	RANDOM = 0,
	ROLLO = 1,
	PUCK,
	CHARLYKEN,
	COPPER,
	DUCKBILLED,
	KAIKUROGO
}
