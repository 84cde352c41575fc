/*
 * Two slot states: OPEN is 0 and CLOSED is 1.
 */
using UnityEngine;

public enum SlotStateEnum
{
	OPEN,
	CLOSED
}
