using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// One slot of the lobby screen (LobbyInterface shows it); its host-only buttons change the
/// slot's state, team and bot level in GameState.
/// </summary>
public class LobbySlot : MonoBehaviour {

	public int slotNumber;				// GameState slot index (0 to 3)

	/// <summary>
	/// Only the host changes slots, and only once GameState has filled its slot lists.
	/// </summary>
	private bool CanEdit() {
		return NetworkServer.active && GameState.INSTANCE != null && GameState.INSTANCE.AreSlotsAccessible ();
	}

	/// <summary>
	/// Steps through SlotStateEnum (OPEN, CLOSED) in either direction, wrapping around.
	/// </summary>
	public void ChangeSlotState(bool increase) {
		if (!CanEdit ()) {
			return;
		}

		SoundsData.INSTANCE.PlayMenuSound (SoundsMenu_Enum.SWITCH);
		int count = Enum.GetValues (typeof(SlotStateEnum)).Length;
		int state = ((int)GameState.INSTANCE.GetSlotState (slotNumber) + (increase ? 1 : -1) + count) % count;
		GameState.INSTANCE.SetSlotState (slotNumber, (SlotStateEnum)state);
	}

	/// <summary>
	/// GameState wraps the team id within 1 to 10.
	/// </summary>
	public void ChangeTeam(bool increase) {
		if (!CanEdit ()) {
			return;
		}

		SoundsData.INSTANCE.PlayMenuSound (SoundsMenu_Enum.SWITCH);
		GameState.INSTANCE.SetSlotTeam (slotNumber, GameState.INSTANCE.GetSlotTeam (slotNumber) + (increase ? 1 : -1));
	}

	/// <summary>
	/// Bot level 0 (no bot) to 3 (hard), wrapping around.
	/// </summary>
	public void ChangeBotLevel(bool increase) {
		if (!CanEdit ()) {
			return;
		}

		SoundsData.INSTANCE.PlayMenuSound (SoundsMenu_Enum.SWITCH);
		GameState.INSTANCE.IncreaseSlotBot (slotNumber, increase);
	}

}
