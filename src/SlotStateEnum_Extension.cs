/*
 * Maps OPEN and CLOSED to display names; any other state yields an empty string.
 */
using UnityEngine;

public static class SlotStateEnum_Extension {

	public static string GetName(this SlotStateEnum state) {
		switch (state) {
			case SlotStateEnum.OPEN: return "Open";
			case SlotStateEnum.CLOSED: return "Closed";
			default: return string.Empty;
		}
	}

}
