/*
 * Random is 0, and ID1 to ID10 take the values 1 to 10.
 */
using UnityEngine;

public enum GladiatorAvatarColorEnum
{
	Random = 0,
	ID1 = 1,
	ID2,
	ID3,
	ID4,
	ID5,
	ID6,
	ID7,
	ID8,
	ID9,
	ID10
}
