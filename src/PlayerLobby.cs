using UnityEngine;
using UnityEngine.Networking;
using System.Linq;

/// <summary>
/// A connected player's lobby state, beside NetworkLobbyPlayer on the object tagged "LobbyPlayer":
/// the GameState slot the server gave it, its name and its avatar, weapon and specialization
/// choices. At the scene change the server copies them into the game player's PlayerData.
/// </summary>
public class PlayerLobby : NetworkBehaviour {

	public static PlayerLobby LOCAL_PLAYERLOBBY;

	// Values of CmdSelectData's dataType (3 and 4 as in DelayedDataText and modalDataFlag)
	public const int DATA_AVATAR = 1;
	public const int DATA_WEAPON = 3;
	public const int DATA_SPECIALIZATION = 4;

	[SyncVar]
	public int playerId = -1;							// GameState slot, -1 until the server gives one
	[SyncVar]
	public string playerName = string.Empty;
	[SyncVar]
	public int idAvatar = (int)GladiatorAvatarEnum.ROLLO;			// GladiatorAvatarEnum
	[SyncVar]
	public int idWeapon = (int)WeaponEnum.RIFLE;					// WeaponEnum, 1 to MaxWeaponEquipedId
	[SyncVar]
	public int idSpecialization = (int)SpecializationEnum.NONE;	// SpecializationEnum
	[SyncVar]
	public bool readyForTransition;					// Countdown over: the scene change may start

	public bool lockedAction;							// Choices locked (ready or leaving the lobby)

	public override void OnStartLocalPlayer () {
		LOCAL_PLAYERLOBBY = this;
	}

	void OnDestroy () {
		if (LOCAL_PLAYERLOBBY == this) {
			LOCAL_PLAYERLOBBY = null;
		}
	}

	void Update () {
		if (isServer && playerId < 0) {
			AssignSlot ();
		}
	}

	/// <summary>
	/// Server: takes the first open slot that no other lobby player holds (a bot there gives way).
	/// With no such slot the id stays -1 and the client stays on the connecting page.
	/// </summary>
	[Server]
	private void AssignSlot () {
		if (GameState.INSTANCE == null || !GameState.INSTANCE.AreSlotsAccessible ()) {
			return;
		}

		int[] taken = GameObject.FindGameObjectsWithTag ("LobbyPlayer").Select (go => go.GetComponent<PlayerLobby> ()).Where (p => p != null && p != this).Select (p => p.playerId).ToArray ();
		int slots = GameState.INSTANCE.GetSlotStates ().Count;
		for (int i = 0; i < slots; i++) {
			if (GameState.INSTANCE.GetSlotState (i) == SlotStateEnum.OPEN && !taken.Contains (i)) {
				playerId = i;
				return;
			}
		}
	}

	/// <summary>
	/// The ready button toggles: ready locks the choices and saves them as the next default;
	/// cancel unlocks them. Nothing changes once the transition is under way.
	/// </summary>
	public void Ready () {
		if (readyForTransition) {
			return;
		}

		NetworkLobbyPlayer lobbyPlayer = GetComponent<NetworkLobbyPlayer> ();
		if (!lobbyPlayer.readyToBegin) {
			GameSave gs = GameData.SINGLETON.CurrentSave;
			gs.avatarId = idAvatar;
			gs.weaponId = idWeapon;
			gs.specializationId = idSpecialization;
			GameData.SINGLETON.Save ();

			lockedAction = true;
			lobbyPlayer.SendReadyToBeginMessage ();
		} else {
			lockedAction = false;
			lobbyPlayer.SendNotReadyToBeginMessage ();
		}
	}

	/// <summary>
	/// Back in the lobby after a match: the name and the choices go through the server again, so
	/// they are checked and shown as they stand.
	/// </summary>
	public void UpdateLobbyOption () {
		CmdSetPlayerName (GameData.SINGLETON.CurrentSave.playerName);
		CmdPreSelectAvatar (idAvatar, idWeapon, idSpecialization);
	}

	/// <summary>
	/// Server, at the change to the game scene: copies the lobby choices and the slot's team into
	/// the game player; a weapon forced by the host replaces the chosen one.
	/// </summary>
	[Server]
	public void UpdatePlayerData (PlayerData player) {
		player.playerId = playerId;
		player.playerTeam = GameState.INSTANCE.GetSlotTeam (playerId);
		player.playerName = playerName;
		player.avatarId = idAvatar;
		player.weaponId = GameState.INSTANCE.forcedWeapon > 0 ? GameState.INSTANCE.forcedWeapon : idWeapon;
		player.specializationId = idSpecialization;
	}

	/// <summary>
	/// Takes the saved choices; a value out of range keeps the current one.
	/// </summary>
	[Command]
	public void CmdPreSelectAvatar (int avatarId, int weaponId, int specializationId) {
		if (avatarId >= (int)GladiatorAvatarEnum.ROLLO && avatarId <= (int)GladiatorAvatarEnum.KAIKUROGO) {
			idAvatar = avatarId;
		}
		if (weaponId >= 1 && weaponId <= WeaponEnum_Extension.MaxWeaponEquipedId ()) {
			idWeapon = weaponId;
		}
		if (specializationId >= (int)SpecializationEnum.NONE && specializationId <= (int)SpecializationEnum.UTILITAIRE) {
			idSpecialization = specializationId;
		}
	}

	/// <summary>
	/// Steps one choice forward or back, wrapping around: dataType 1 avatar, 3 weapon,
	/// 4 specialization. Ignored while the choices are locked.
	/// </summary>
	[Command]
	public void CmdSelectData (int dataType, bool increase) {
		if (lockedAction || readyForTransition) {
			return;
		}

		switch (dataType) {
			case DATA_AVATAR:			idAvatar = Cycle (idAvatar, increase, (int)GladiatorAvatarEnum.ROLLO, (int)GladiatorAvatarEnum.KAIKUROGO);					break;
			case DATA_WEAPON:			idWeapon = Cycle (idWeapon, increase, 1, WeaponEnum_Extension.MaxWeaponEquipedId ());								break;
			case DATA_SPECIALIZATION:	idSpecialization = Cycle (idSpecialization, increase, (int)SpecializationEnum.NONE, (int)SpecializationEnum.UTILITAIRE);	break;
		}
	}

	private static int Cycle (int value, bool increase, int min, int max) {
		value += increase ? 1 : -1;
		if (value > max) return min;
		if (value < min) return max;
		return value;
	}

	[Command]
	public void CmdSetPlayerName (string name) {
		playerName = name ?? string.Empty;
	}

	[ClientRpc]
	public void RpcUnlock () {
		lockedAction = false;
		readyForTransition = false;
	}

	/// <summary>
	/// time is the whole seconds left of the launch countdown (int.MinValue when none runs). The
	/// local player shows it in the chat; at 0 its choices lock and it is ready for the transition.
	/// If someone is no longer ready, a pending transition is called off.
	/// </summary>
	[ClientRpc]
	public void RpcStartTimer (int time, bool everyoneIsReady) {
		if (!everyoneIsReady) {
			if (readyForTransition) {
				readyForTransition = false;
				lockedAction = GetComponent<NetworkLobbyPlayer> ().readyToBegin;
			}
			return;
		}

		if (time <= 0) {
			lockedAction = true;
			readyForTransition = true;
		}

		if (this == LOCAL_PLAYERLOBBY && time > 0) {
			ChatSystem chat = FindObjectOfType<ChatSystem> ();
			if (chat != null) {
				chat.AddMessage ("<color=\"white\">Game starts in " + time + "...</color>");
			}
		}
	}

	[ClientRpc]
	public void RpcStartTransition () {
		if (this == LOCAL_PLAYERLOBBY) {
			SceneTransition.Instance.StartTransition (0.5f);
		}
	}

	[ClientRpc]
	public void RpcUpdateMessages (string str) {
		ChatSystem chat = FindObjectOfType<ChatSystem> ();
		if (chat != null) {
			chat.AddMessage (str);
		}
	}

}
