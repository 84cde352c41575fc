/*
 * Keeps the lobby and match settings that a host shares with its clients. Three synchronized
 * integer lists hold each slot's state, team and bot level. Synchronized fields hold the game
 * state, map, day/night, timers and the per-match tuning values. On the server, Start fills four
 * slots and ResetGame picks the map and day/night; every later write goes through a
 * Network-prefixed setter that flags one dirty bit per field. Update marks every bit dirty on the
 * server each frame, so OnSerialize writes all values and OnDeserialize reads them back on clients
 * in the same fixed order.
 */
using System;
using System.Linq;
using Open.Nat;
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Meant to exist once per session, reached through INSTANCE; it also answers keyed lookups through
/// GetComponentValue.
/// </summary>
[NetworkSettings(channel = 0)]
public class GameState : NetworkBehaviour, IComponentValue
{
	/// <summary>
	/// Set in Awake by the first instance and reassigned every Update; any later instance destroys
	/// its own object in Awake.
	/// </summary>
	public static GameState INSTANCE;

	#region SyncVars
	/// <summary>
	/// Read as a GameStateEnum through State; writes go through Network_stateId so that the change
	/// is flagged for sending.
	/// </summary>
	[SyncVar]
	private int _stateId;				// GameStateEnum

	// Server's Data
	[SyncVar, Header("Server Data")]
	public string		serverName;		// Lobby name

	// Map Data
	[SyncVar, Header("Map Data")]
	public int	mapId;					// Map Identifier
	/// <summary>
	/// Read and written as a DayNightEnum through MapDayNight.
	/// </summary>
	[SyncVar]
	public int	_dayNightId;			// DayNightEnum

	// Game Data
	[SyncVar, Header("Specific")]
	public float timeLeftBeforeStart	// Time in seconds before the game starts after all members are READY
		= float.MaxValue;

	/// <summary>
	/// Each synchronized tuning value has a main* twin and a memo* twin, and only the synchronized
	/// one is sent to clients.
	/// </summary>
	[Header("Game Parameters")]
	[SyncVar]
	public float gameDuration							// Round duration in seconds
		= 5 * 60;
	/// <summary>
	/// Each main* field is a local baseline that is never sent; PrintDifferences announces only the
	/// settings whose working value has moved away from it.
	/// </summary>
	public float maingameDuration						// Round duration in seconds
		= 5 * 60;

	/// <summary>
	/// Each memo* field holds the value saved by MemorizeGameParameters, and ResetGameParameters
	/// writes it back through the matching setter.
	/// </summary>
	private float memogameDuration;

	// Other game parameters: Generally, a Ratio in Percentile (base 100)
	//
	[SyncVar]
	public float		gladiatorMovementSpeedRatio		// Players Movement Speed
		= 100f;
	public float		maingladiatorMovementSpeedRatio	// Players Movement Speed
		= 100f;

	private float		memogladiatorMovementSpeedRatio;

	[SyncVar]
	public float		powerupSpeedRatio				// Certainty to spawn a Powerup Prefabs
		= 100f;
	public float		mainpowerupSpeedRatio			// Certainty to spawn a Powerup Prefabs
		= 100f;

	private float memopowerupSpeedRatio;

	[SyncVar]
	public float		gladiatorHpRatio				// Player's Hp
		= 100f;
	public float		maingladiatorHpRatio			// Player's Hp
		= 100f;

	private float memogladiatorHpRatio;

	[SyncVar]
	public float		gladiatorDashRegenRatio			// Player's Dash Regen Time
		= 100f;
	public float		maingladiatorDashRegenRatio		// Player's Dash Regen Time
		= 100f;

	private float memogladiatorDashRegenRatio;

	[SyncVar]
	public float		gladiatorScoreRatio				// Score of a player for killing
		= 100f;
	public float		maingladiatorScoreRatio			// Score of a player for killing
		= 100f;

	private float memogladiatorScoreRatio;

	[SyncVar]
	public float		boxScoreRatio					// Score of a player for destructing
		= 100f;
	public float		mainboxScoreRatio				// Score of a player for destructing
		= 100f;

	private float memoboxScoreRatio;

	[SyncVar]
	public float		boxHpRatio						// Hp of boxes
		= 100f;
	public float		mainboxHpRatio					// Hp of boxes
		= 100f;

	private float memoboxHpRatio;

	[SyncVar]
	public float		skillSpeedRatio					// Certainty to catch a skill drop
		= 100f;
	public float		mainskillSpeedRatio				// Certainty to catch a skill drop
		= 100f;

	/// <summary>
	/// SetSkillBranch keeps this in -1..2; PrintDifferences shows -1 as "All", and 0, 1 and 2 as
	/// named branches.
	/// </summary>
	[SyncVar]
	public int			forcedSkillBranch				// Force entities to carry a particular skill branch
		= -1;
	public int			mainforcedSkillBranch			// Force entities to carry a particular skill branch
		= -1;

	private float memoskillSpeedRatio;
	/// <summary>
	/// SetForcedWeapon keeps this in 0..6; PrintDifferences shows 0 as "All" and any higher value
	/// as a weapon name.
	/// </summary>
	[SyncVar]
	public int			forcedWeapon;
	public int			mainforcedWeapon;
	private int			memoforcedWeapon;
	private int			memoforcedSkillBranch;

	/// <summary>
	/// SetBoxModes keeps this in 0..3, where 0 is shown as "All".
	/// </summary>
	[SyncVar]
	public int			boxModes;
	public int			mainboxModes;
	private int			memoboxModes;

    /// <summary>
    /// SetRespawnMode keeps this at 0 or 1; PrintDifferences shows 1 as "Round" and any other value
    /// as "Timer".
    /// </summary>
    [SyncVar]
    public int			respawnMode;
    public int			mainrespawnMode;
    private int			memorespawnMode;

    // Round data
    [SyncVar, Header("Round Data")]
	public float	gameTimeleft				// Time in seconds left before game is over
		= int.MaxValue;
	#endregion
	#region Non-SyncVars
	/// <summary>
	/// Set by the server in Start; each client compares it with its own version in Update.
	/// </summary>
	[SyncVar] public string serverVersion;

	/// <summary>
	/// One SlotStateEnum value per lobby slot. The list stays empty until the server's Start
	/// inserts four entries, so AreSlotsAccessible guards the readers.
	/// </summary>
	private readonly SyncListInt SyncListSlotStates = new SyncListInt();
	/// <summary>
	/// Team number per slot, which SetSlotTeam keeps in 1..10.
	/// </summary>
	private readonly SyncListInt SyncListTeamStates = new SyncListInt();
	/// <summary>
	/// Bot level per slot in 0..3. A level above 0 puts a bot in the slot unless a lobby player
	/// holds that slot id.
	/// </summary>
	private readonly SyncListInt SyncListSlotBot = new SyncListInt();
	#endregion
	public GameState()
	{
	}
	#region Lobby Operations
	/// <summary>
	/// A slot counts as a bot only when it is open, no object tagged LobbyPlayer has its id, and
	/// its bot level is above 0. The id must be a valid index once the lists are filled.
	/// </summary>
	public bool isSlotBot(int id)
	{
		if (!AreSlotsAccessible()) return false;
		if (SyncListSlotStates[id] == (int)SlotStateEnum.CLOSED) return false;

		// Scans the scene for lobby players on every call, so its cost grows with the number of
		// tagged objects.
		PlayerLobby[] lobbyPlayers = (from go in GameObject.FindGameObjectsWithTag("LobbyPlayer") select go.GetComponent<PlayerLobby>()).ToArray();
		int[] playerIds = (from player in lobbyPlayers select player.playerId).ToArray();

		return !playerIds.Contains(id) && SyncListSlotBot[id] > 0;
	}
	/// <summary>
	/// True when a human lobby player or a bot fills an open slot; false before the lists are
	/// filled or when the slot is closed.
	/// </summary>
	public bool isSlotOccupied(int id)
	{
		if (!AreSlotsAccessible()) return false;
		if (SyncListSlotStates[id] == (int)SlotStateEnum.CLOSED) return false;

		PlayerLobby[] lobbyPlayers = (from go in GameObject.FindGameObjectsWithTag("LobbyPlayer") select go.GetComponent<PlayerLobby>()).ToArray();
		int[] playerIds = (from player in lobbyPlayers select player.playerId).ToArray();

		return playerIds.Contains(id) || SyncListSlotBot[id] > 0;
	}
	public int GetSlotBotLevel(int id)
	{
		return SyncListSlotBot[id];
	}
	/// <summary>
	/// Cycles the level through 0..3 in both directions. Going up from 3 gives 4 % 4 = 0. Going
	/// down from 0 gives -1 % 4 = -1 in C#, which the next line turns into 3.
	/// </summary>
	public void IncreaseSlotBot(int id, bool increase)
	{
		SyncListSlotBot[id] = (SyncListSlotBot[id] + (increase ? 1 : -1)) % 4;
		if (SyncListSlotBot[id] < 0) SyncListSlotBot[id] = 3;
	}
	public SlotStateEnum GetSlotState(int id)
	{
		// Reports CLOSED before the lists are filled, so callers never index an empty list.
		if (!AreSlotsAccessible()) return SlotStateEnum.CLOSED;
		return (SlotStateEnum)SyncListSlotStates[id];
	}
	public bool AreSlotsAccessible()
	{
		return SyncListSlotStates != null && SyncListSlotStates.Count > 0;
	}
	public void SetSlotState(int id, SlotStateEnum val)
	{
		SyncListSlotStates[id] = (int)val;
	}
	/// <summary>
	/// Wraps out-of-range values: 11 becomes 1 and 0 becomes 10, so callers can pass the current
	/// team plus or minus one.
	/// </summary>
	public void SetSlotTeam(int id, int val)
	{
		SyncListTeamStates[id] = val;
		if (SyncListTeamStates[id] > 10) SyncListTeamStates[id] = 1;
		else if (SyncListTeamStates[id] < 1) SyncListTeamStates[id] = 10;
	}
	public int GetSlotTeam(int id)
	{
		return SyncListTeamStates[id];
	}
	/// <summary>
	/// Returns a fresh copy, so changes to the returned list do not reach the synchronized one.
	/// </summary>
	public List<SlotStateEnum> GetSlotStates()
	{
		List<SlotStateEnum> res = new List<SlotStateEnum>();
		for (int i = 0; i < SyncListSlotStates.Count; i++)
		{
			res.Insert(i, (SlotStateEnum)SyncListSlotStates[i]);
		}
		return res;
	}
	/// <summary>
	/// Counts the slots that are not CLOSED, with a minimum of 1. Both all-closed slots and an
	/// empty list return 1, so a caller can divide by the result.
	/// </summary>
	public int GetMaxPlayers()
	{
		int cpt = 0;

		List<SlotStateEnum> slots = GetSlotStates();
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i] != SlotStateEnum.CLOSED) cpt++;
		}

		return (cpt > 0) ? cpt : 1;
	}
	/// <summary>
	/// The setter does nothing on a client, so only the server can change the state.
	/// </summary>
	public GameStateEnum State
	{
		get { return (GameStateEnum)_stateId; }
		set {
			if (!NetworkServer.active) return;
			Network_stateId = (int)value;
		}
	}

	public string MapName
	{
		// A negative mapId shows a placeholder; any other value indexes the map name table, so it
		// must stay within that table.
		get { return mapId < 0 ? "Loading..." : GameData.SINGLETON.mapNames[mapId]; }
	}

	public DayNightEnum MapDayNight
	{
		get { return (DayNightEnum)_dayNightId; }
		// Unlike State, this setter does not check for an active server.
		set { Network_dayNightId = (int)value; }
	}
	#endregion
	#region UNET
	/// <summary>
	/// A second instance, for example from reloading a scene, destroys itself before it binds its
	/// lists, so only the first one stays live across scene loads.
	/// </summary>
	private void Awake()
	{
		if (INSTANCE != null)
		{
			Destroy(gameObject);
			return;
		}
		INSTANCE = this;

		DontDestroyOnLoad(gameObject);

		// Binds each list to this behaviour under the id registered in the static constructor, so
		// incoming list messages reach these lists.
		SyncListSlotStates.InitializeBehaviour(this, kListSyncListSlotStates);
		SyncListTeamStates.InitializeBehaviour(this, kListSyncListTeamStates);
		SyncListSlotBot.InitializeBehaviour(this, kListSyncListSlotBot);
	}

	/// <summary>
	/// Only the server seeds the slot lists and server data; clients receive them through
	/// synchronization.
	/// </summary>
	private void Start()
	{
		if (NetworkServer.active)
		{
			List<int> teamIds = new List<int>();
			teamIds.Add(1);
			teamIds.Add(3);
			teamIds.Add(6);
			teamIds.Add(8);
			// Creates four open slots, each with bot level 2 and a team taken from teamIds by
			// index, so the loop count must not exceed the size of teamIds.
			for (int i = 0; i < 4; i++)
			{
				SyncListSlotStates.Insert(i, 0);
				SyncListSlotBot.Insert(i, 2);
				SyncListTeamStates.Insert(i, teamIds[i]);
			}

			// Needs an object tagged PHPMasterServer. An empty game name falls back to the
			// player's name followed by " lobby", and that name is also written back to the server
			// object.
			PHPMasterServerConnect server = GameObject.FindGameObjectWithTag("PHPMasterServer").GetComponent<PHPMasterServerConnect>();
			server.GameName = (!string.IsNullOrEmpty(server.GameName)) ? server.GameName : GameData.SINGLETON.CurrentSave.playerName + " lobby";

			// Defines server's data
			NetworkserverName		= server.GameName;
			NetworkserverVersion	= GameData.SINGLETON.gameVersion;

			// The snapshot is taken here, before any lobby change, so ResetGameParameters returns
			// to these starting values.
			MemorizeGameParameters();

			ResetGame();
		}
	}

	/// <summary>
	/// Runs on both sides; INSTANCE is reassigned each frame and the map file path is published for
	/// the map loader.
	/// </summary>
	private void Update()
	{
		INSTANCE = this;
		GameSession.Set("MapLoader_Filename", GameData.SINGLETON.mapRepertory + "/" + MapName);

		if (!NetworkServer.active)
		{
			// Client must quit if he wants to read a server with different version
			if (!string.IsNullOrEmpty(serverVersion) && !serverVersion.Equals(GameData.SINGLETON.gameVersion) && ConnectionErrorPopup.SINGLETON != null)
			{
				// Banning the last server is done on a best-effort basis: any failure is swallowed
				// so that the popup still opens.
				try
				{
					PHPMasterServerConnect server = GameObject.FindGameObjectWithTag("PHPMasterServer").GetComponent<PHPMasterServerConnect>();
					if (server != null)
					{
						server.bannedServerIds.Add(server.LastConnectedServerId);
					}
				}
				catch { }
				ConnectionErrorPopup.SINGLETON.Open("CLIENT WRONG VERSION", "Server is running a different version.");
				return;
			}
		}
		else
		{
			// Setting every bit makes each sync carry all 23 flagged values, including the three
			// lists, and not only the ones that changed.
			SetDirtyBit(int.MaxValue);
		}
	}

	// Server only: Resets the game
	public void ResetGame()
	{
		// Puts the game back to CREATING with sentinel timers, picks a random day/night, then
		// picks the next map as (mapId + r) % n with r drawn from 1..n-1. For example, with n = 4,
		// mapId = 2 and r = 3, the result is 5 % 4 = 1, so with more than one map the old map is
		// never picked again.
		State						= GameStateEnum.CREATING;
		// The maximum values act as "not counting yet" markers for both timers.
		NetworkgameTimeleft			= int.MaxValue;
		NetworktimeLeftBeforeStart	= float.MaxValue;

		// Chooses randomly a daytime
		Array dayNights = Enum.GetValues(typeof(DayNightEnum));
		// The integer overload of Random.Range excludes its upper bound, so any enum value can be
		// picked and none beyond the last.
		MapDayNight	= (DayNightEnum)dayNights.GetValue(UnityEngine.Random.Range(0, dayNights.Length));

		// Chooses randomly a different map
		NetworkmapId	= (mapId + UnityEngine.Random.Range(1, GameData.SINGLETON.mapNames.Length)) % GameData.SINGLETON.mapNames.Length;

		// Some cleaning
		Bullet.FullCleanBufferedBullets();
	}

	/// <summary>
	/// Besides the attribute, the method checks explicitly and logs a warning when it is called on
	/// a client, leaving the value unchanged.
	/// </summary>
	[Server]
	public void SetGameTimleft(float value)
	{
		if (!NetworkServer.active)
		{
			Debug.LogWarning("[Server] function 'System.Void GameState::SetGameTimleft(System.Single)' called on client");
			return;
		}
		NetworkgameTimeleft = value;
	}

	/// <summary>
	/// Copies every synchronized tuning value into its memo twin; the server calls it once, in
	/// Start.
	/// </summary>
	public void MemorizeGameParameters()
	{
		memogameDuration					= gameDuration;
		memogladiatorMovementSpeedRatio	= gladiatorMovementSpeedRatio;
		memopowerupSpeedRatio				= powerupSpeedRatio;
		memogladiatorHpRatio				= gladiatorHpRatio;
		memogladiatorDashRegenRatio		= gladiatorDashRegenRatio;
		memogladiatorScoreRatio			= gladiatorScoreRatio;
		memoboxScoreRatio					= boxScoreRatio;
		memoboxHpRatio						= boxHpRatio;
		memoskillSpeedRatio				= skillSpeedRatio;
		memoforcedWeapon				= forcedWeapon;
		memoforcedSkillBranch			= forcedSkillBranch;
        memoboxModes					= boxModes;
        memorespawnMode					= respawnMode;
    }
	/// <summary>
	/// Restores the snapshot through the Network setters, so each restored value is flagged and
	/// reaches clients.
	/// </summary>
	public void ResetGameParameters()
	{
		NetworkgameDuration					= memogameDuration;
		NetworkgladiatorMovementSpeedRatio	= memogladiatorMovementSpeedRatio;
		NetworkpowerupSpeedRatio			= memopowerupSpeedRatio;
		NetworkgladiatorHpRatio				= memogladiatorHpRatio;
		NetworkgladiatorDashRegenRatio		= memogladiatorDashRegenRatio;
		NetworkgladiatorScoreRatio			= memogladiatorScoreRatio;
		NetworkboxScoreRatio				= memoboxScoreRatio;
		NetworkboxHpRatio					= memoboxHpRatio;
		NetworkskillSpeedRatio				= memoskillSpeedRatio;
		NetworkforcedWeapon				= memoforcedWeapon;
		NetworkforcedSkillBranch		= memoforcedSkillBranch;
        NetworkboxModes					= memoboxModes;
        NetworkrespawnMode				= memorespawnMode;
    }
	/// <summary>
	/// Builds one rich-text line for each setting that differs from its main* baseline and posts
	/// the block to chat.
	/// </summary>
	public void PrintDifferences()
	{
		string	str = string.Empty;

		// A float setting counts as changed only when it differs by at least 1. The shown value is
		// scaled: the duration by 10 and the ratios by 5, so a powerupSpeedRatio of 20 is shown as
		// "100%".
		if (Mathf.Abs(gameDuration - maingameDuration) >= 1)
			str += "\nGame Duration: <color=\"white\">" + gameDuration * 10 + " seconds</color>";
		if (Mathf.Abs(powerupSpeedRatio - mainpowerupSpeedRatio) >= 1f)
			str += "\nPowerup spawn rate: <color=\"white\">" + powerupSpeedRatio * 5 + "%</color>";
		if (Mathf.Abs(skillSpeedRatio - mainskillSpeedRatio) >= 1f)
			str += "\nSkill frequency: <color=\"white\">" + skillSpeedRatio * 5 + "%</color>";
		if (Mathf.Abs(gladiatorScoreRatio - maingladiatorScoreRatio) >= 1f)
			str += "\nKill score ratio: <color=\"white\">" + gladiatorScoreRatio * 5 + "%</color>";
		if (Mathf.Abs(boxScoreRatio - mainboxScoreRatio) >= 1f)
			str += "\nDestruction score ratio: <color=\"white\">" + boxScoreRatio * 5 + "%</color>";
		// Integer settings count as changed on any difference.
		if (respawnMode != mainrespawnMode)
			str += "\nRespawn mode: <color=\"white\">" + ((respawnMode != 1) ? "Timer" : "Round") + "</color>";
		if (Mathf.Abs(gladiatorHpRatio - maingladiatorHpRatio) >= 1f)
			str += "\nPlayer health: <color=\"white\">" + gladiatorHpRatio * 5 + "%</color>";
		if (Mathf.Abs(gladiatorMovementSpeedRatio - maingladiatorMovementSpeedRatio) >= 1f)
			str += "\nMovement speed: <color=\"white\">" + gladiatorMovementSpeedRatio * 5 + "%</color>";
		if (Mathf.Abs(gladiatorDashRegenRatio - maingladiatorDashRegenRatio) >= 1f)
			str += "\nDash cooldown: <color=\"white\">" + gladiatorDashRegenRatio * 5 + "%</color>";
		if (forcedWeapon != mainforcedWeapon)
			str += "\nWeapon: <color=\"white\">" + ((forcedWeapon > 0) ? ((WeaponEnum)forcedWeapon).GetName() : "All") + "</color>";
		// Maps -1 to "All", 0 to "Aggressive", 1 to "Defensive", and any other value to
		// "Tactical".
		if (forcedSkillBranch != mainforcedSkillBranch)
			str += "\nSkill branch: <color=\"white\">" + ((forcedSkillBranch > -1) ? ((forcedSkillBranch == 0) ? "Aggressive" : ((forcedSkillBranch == 1) ? "Defensive" : "Tactical")) : "All") + "</color>";
		if (Mathf.Abs(boxHpRatio - mainboxHpRatio) >= 1f)
			str += "\nBox health: <color=\"white\">" + boxHpRatio * 5 + "%</color>";
		// Maps 1 to "Wood", 2 to "Metal", 3 to "Explosive", and any other value, including 0, to
		// "All".
		if (boxModes != mainboxModes)
			str += "\nBox type: <color=\"white\">" + ((boxModes == 1) ? "Wood" : ((boxModes == 2) ? "Metal" : ((boxModes == 3) ? "Explosive" : "All"))) + "</color>";

		// When nothing differs, no message is built or sent.
		if (str.Length > 0)
		{
			str = "<color=\"yellow\"> --- Game configuration updated ---" + str + "</color>\n";

			// Nothing is posted when the scene has no ChatSystem, even on the server.
			ChatSystem chat = FindObjectOfType<ChatSystem>();
			if (chat != null)
			{
				// The server broadcasts the message through an RPC on its local lobby player; a
				// client adds it only to its own chat.
				if (NetworkServer.active) PlayerLobby.LOCAL_PLAYERLOBBY.RpcUpdateMessages(str);
				else chat.AddMessage(str);
			}
		}
	}
	/// <summary>
	/// Steps through -1..2 and wraps at both ends: 2 + 1 becomes -1, and -1 - 1 becomes 2. The
	/// checks read the field after the setter has written it.
	/// </summary>
	public void SetSkillBranch(bool increase)
	{
		NetworkforcedSkillBranch += increase ? 1 : -1;
		if (forcedSkillBranch < -1) NetworkforcedSkillBranch = 2;
		if (forcedSkillBranch >  2) NetworkforcedSkillBranch = -1;
	}
	/// <summary>
	/// Steps through 0..6 and wraps: 6 + 1 becomes 0, and 0 - 1 becomes 6.
	/// </summary>
	public void SetForcedWeapon(bool increase)
	{
		NetworkforcedWeapon += increase ? 1 : -1;
		if (forcedWeapon < 0) NetworkforcedWeapon = 6;
		if (forcedWeapon > 6) NetworkforcedWeapon = 0;
	}
	/// <summary>
	/// Steps through 0..3 and wraps at both ends the same way.
	/// </summary>
	public void SetBoxModes(bool increase)
	{
		NetworkboxModes += increase ? 1 : -1;
		if (boxModes < 0) NetworkboxModes = 3;
		if (boxModes > 3) NetworkboxModes = 0;
	}
	/// <summary>
	/// With only 0 and 1 in range, each call toggles the mode in either direction.
	/// </summary>
	public void SetRespawnMode(bool increase)
	{
		NetworkrespawnMode += increase ? 1 : -1;
		if (respawnMode < 0) NetworkrespawnMode = 1;
		if (respawnMode > 1) NetworkrespawnMode = 0;
	}

	/// <summary>
	/// The key is the first parameter, lowercased. A missing parameter, a non-string parameter or
	/// an unknown key returns 0, the same as a real value of 0; forcedskillbranch can also return
	/// -1.
	/// </summary>
	public int GetComponentValue(object[] parameters)
	{
		if (parameters.Length < 1) return 0;

		switch ((parameters[0] as string ?? string.Empty).ToLower())
		{
			case "respawnmode":		return respawnMode;
			case "boxmode":			return boxModes;
			case "forcedweapon":	return forcedWeapon;
			case "forcedskillbranch":	return forcedSkillBranch;
			default: return 0;
		}
	}
	#endregion
	#region Network
	/// <summary>
	/// Assigned in the static constructor and passed to InitializeBehaviour in Awake. The same id
	/// has to be used in both places for list messages to be routed.
	/// </summary>
	private static int kListSyncListSlotStates;
	private static int kListSyncListTeamStates;
	private static int kListSyncListSlotBot;

	/// <summary>
	/// Each Network property writes through SetSyncVar with its own power-of-two bit, from 8 up to
	/// 4194304; bits 1, 2 and 4 belong to the three lists. A new field needs a free bit used the
	/// same way in the setter, in OnSerialize and in OnDeserialize.
	/// </summary>
	public int Network_stateId
	{
		get { return _stateId; }
		set { SetSyncVar(value, ref _stateId, 8U); }
	}
	public float NetworktimeLeftBeforeStart
	{
		get { return timeLeftBeforeStart; }
		set { SetSyncVar(value, ref timeLeftBeforeStart, 16U); }
	}
	public string NetworkserverName
	{
		get { return serverName; }
		set { SetSyncVar(value, ref serverName, 32U); }
	}
	public int NetworkmapId
	{
		get { return mapId; }
		set { SetSyncVar(value, ref mapId, 64U); }
	}
	public int Network_dayNightId
	{
		get { return _dayNightId; }
		set { SetSyncVar(value, ref _dayNightId, 128U); }
	}
	public float NetworkgameDuration
	{
		get { return gameDuration; }
		set { SetSyncVar(value, ref gameDuration, 256U); }
	}
	public float NetworkgladiatorMovementSpeedRatio
	{
		get { return gladiatorMovementSpeedRatio; }
		set { SetSyncVar(value, ref gladiatorMovementSpeedRatio, 512U); }
	}
	public float NetworkpowerupSpeedRatio
	{
		get { return powerupSpeedRatio; }
		set { SetSyncVar(value, ref powerupSpeedRatio, 1024U); }
	}
	public float NetworkgladiatorHpRatio
	{
		get { return gladiatorHpRatio; }
		set { SetSyncVar(value, ref gladiatorHpRatio, 2048U); }
	}
	public float NetworkgladiatorDashRegenRatio
	{
		get { return gladiatorDashRegenRatio; }
		set { SetSyncVar(value, ref gladiatorDashRegenRatio, 4096U); }
	}
	public float NetworkgladiatorScoreRatio
	{
		get { return gladiatorScoreRatio; }
		set { SetSyncVar(value, ref gladiatorScoreRatio, 8192U); }
	}
	public float NetworkboxScoreRatio
	{
		get { return boxScoreRatio; }
		set { SetSyncVar(value, ref boxScoreRatio, 16384U); }
	}
	public float NetworkboxHpRatio
	{
		get { return boxHpRatio; }
		set { SetSyncVar(value, ref boxHpRatio, 32768U); }
	}
	public float NetworkskillSpeedRatio
	{
		get { return skillSpeedRatio; }
		set { SetSyncVar(value, ref skillSpeedRatio, 65536U); }
	}
	public int NetworkforcedWeapon
	{
		get { return forcedWeapon; }
		set { SetSyncVar(value, ref forcedWeapon, 131072U); }
	}
	public int NetworkforcedSkillBranch
	{
		get { return forcedSkillBranch; }
		set { SetSyncVar(value, ref forcedSkillBranch, 262144U); }
	}
	public int NetworkboxModes
	{
		get { return boxModes; }
		set { SetSyncVar(value, ref boxModes, 524288U); }
	}
	public int NetworkrespawnMode
	{
		get { return respawnMode; }
		set { SetSyncVar(value, ref respawnMode, 1048576U); }
	}
	public float NetworkgameTimeleft
	{
		get { return gameTimeleft; }
		set { SetSyncVar(value, ref gameTimeleft, 2097152U); }
	}
	public string NetworkserverVersion
	{
		get { return serverVersion; }
		set { SetSyncVar(value, ref serverVersion, 4194304U); }
	}
	/// <summary>
	/// Each handler casts the target to GameState and passes the incoming list message to that
	/// instance's list; it logs an error and ignores the message when no client is active.
	/// </summary>
	protected static void InvokeSyncListSyncListSlotStates(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList SyncListSlotStates called on server.");
			return;
		}
		((GameState)obj).SyncListSlotStates.HandleMsg(reader);
	}
	protected static void InvokeSyncListSyncListTeamStates(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList SyncListTeamStates called on server.");
			return;
		}
		((GameState)obj).SyncListTeamStates.HandleMsg(reader);
	}
	protected static void InvokeSyncListSyncListSlotBot(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("SyncList SyncListSlotBot called on server.");
			return;
		}
		((GameState)obj).SyncListSlotBot.HandleMsg(reader);
	}

	/// <summary>
	/// Runs once for the type, before any instance exists, so the list handlers are registered
	/// before Awake binds the lists to those ids.
	/// </summary>
	static GameState()
	{
		kListSyncListSlotStates = 365109722;
		RegisterSyncListDelegate(typeof(GameState), kListSyncListSlotStates, InvokeSyncListSyncListSlotStates);
		kListSyncListTeamStates = -611223815;
		RegisterSyncListDelegate(typeof(GameState), kListSyncListTeamStates, InvokeSyncListSyncListTeamStates);
		kListSyncListSlotBot = -344426257;
		RegisterSyncListDelegate(typeof(GameState), kListSyncListSlotBot, InvokeSyncListSyncListSlotBot);
		NetworkCRC.RegisterBehaviour("GameState", 0);
	}

	/// <summary>
	/// With forceAll, it writes a full snapshot: the three lists first, then every field in bit
	/// order, with no mask. Otherwise it writes the dirty mask once, then only the flagged values
	/// in ascending bit order.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		if (forceAll)
		{
			SyncListInt.WriteInstance(writer, SyncListSlotStates);
			SyncListInt.WriteInstance(writer, SyncListTeamStates);
			SyncListInt.WriteInstance(writer, SyncListSlotBot);
			// Signed ints are sent as uint. A forcedSkillBranch of -1 becomes uint.MaxValue and
			// reads back as -1 when cast to int.
			writer.WritePackedUInt32((uint)_stateId);
			writer.Write(timeLeftBeforeStart);
			writer.Write(serverName);
			writer.WritePackedUInt32((uint)mapId);
			writer.WritePackedUInt32((uint)_dayNightId);
			writer.Write(gameDuration);
			writer.Write(gladiatorMovementSpeedRatio);
			writer.Write(powerupSpeedRatio);
			writer.Write(gladiatorHpRatio);
			writer.Write(gladiatorDashRegenRatio);
			writer.Write(gladiatorScoreRatio);
			writer.Write(boxScoreRatio);
			writer.Write(boxHpRatio);
			writer.Write(skillSpeedRatio);
			writer.WritePackedUInt32((uint)forcedWeapon);
			writer.WritePackedUInt32((uint)forcedSkillBranch);
			writer.WritePackedUInt32((uint)boxModes);
			writer.WritePackedUInt32((uint)respawnMode);
			writer.Write(gameTimeleft);
			writer.Write(serverVersion);
			return true;
		}

		// The mask goes out just before the first dirty value, so the reader always finds it
		// first.
		bool maskWritten = false;
		if ((syncVarDirtyBits & 1U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			SyncListInt.WriteInstance(writer, SyncListSlotStates);
		}

		if ((syncVarDirtyBits & 2U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			SyncListInt.WriteInstance(writer, SyncListTeamStates);
		}

		if ((syncVarDirtyBits & 4U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			SyncListInt.WriteInstance(writer, SyncListSlotBot);
		}

		if ((syncVarDirtyBits & 8U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)_stateId);
		}

		if ((syncVarDirtyBits & 16U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(timeLeftBeforeStart);
		}

		if ((syncVarDirtyBits & 32U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(serverName);
		}

		if ((syncVarDirtyBits & 64U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)mapId);
		}

		if ((syncVarDirtyBits & 128U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)_dayNightId);
		}

		if ((syncVarDirtyBits & 256U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gameDuration);
		}

		if ((syncVarDirtyBits & 512U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gladiatorMovementSpeedRatio);
		}

		if ((syncVarDirtyBits & 1024U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(powerupSpeedRatio);
		}

		if ((syncVarDirtyBits & 2048U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gladiatorHpRatio);
		}

		if ((syncVarDirtyBits & 4096U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gladiatorDashRegenRatio);
		}

		if ((syncVarDirtyBits & 8192U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gladiatorScoreRatio);
		}

		if ((syncVarDirtyBits & 16384U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(boxScoreRatio);
		}

		if ((syncVarDirtyBits & 32768U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(boxHpRatio);
		}

		if ((syncVarDirtyBits & 65536U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(skillSpeedRatio);
		}

		if ((syncVarDirtyBits & 131072U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)forcedWeapon);
		}

		if ((syncVarDirtyBits & 262144U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)forcedSkillBranch);
		}

		if ((syncVarDirtyBits & 524288U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)boxModes);
		}

		if ((syncVarDirtyBits & 1048576U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.WritePackedUInt32((uint)respawnMode);
		}

		if ((syncVarDirtyBits & 2097152U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(gameTimeleft);
		}

		if ((syncVarDirtyBits & 4194304U) != 0)
		{
			if (!maskWritten)
			{
				writer.WritePackedUInt32(syncVarDirtyBits);
				maskWritten = true;
			}
			writer.Write(serverVersion);
		}

		// When no bit is set, a mask is still written so the reader can consume it, and the false
		// return reports that nothing changed.
		if (!maskWritten)
		{
			writer.WritePackedUInt32(syncVarDirtyBits);
		}
		return maskWritten;
	}

	/// <summary>
	/// It must read in exactly the order OnSerialize writes, because a single value out of order
	/// shifts every value after it.
	/// </summary>
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		if (initialState)
		{
			SyncListInt.ReadReference(reader, SyncListSlotStates);
			SyncListInt.ReadReference(reader, SyncListTeamStates);
			SyncListInt.ReadReference(reader, SyncListSlotBot);
			_stateId = (int)reader.ReadPackedUInt32();
			timeLeftBeforeStart = reader.ReadSingle();
			serverName = reader.ReadString();
			mapId = (int)reader.ReadPackedUInt32();
			_dayNightId = (int)reader.ReadPackedUInt32();
			gameDuration = reader.ReadSingle();
			gladiatorMovementSpeedRatio = reader.ReadSingle();
			powerupSpeedRatio = reader.ReadSingle();
			gladiatorHpRatio = reader.ReadSingle();
			gladiatorDashRegenRatio = reader.ReadSingle();
			gladiatorScoreRatio = reader.ReadSingle();
			boxScoreRatio = reader.ReadSingle();
			boxHpRatio = reader.ReadSingle();
			skillSpeedRatio = reader.ReadSingle();
			forcedWeapon = (int)reader.ReadPackedUInt32();
			forcedSkillBranch = (int)reader.ReadPackedUInt32();
			boxModes = (int)reader.ReadPackedUInt32();
			respawnMode = (int)reader.ReadPackedUInt32();
			gameTimeleft = reader.ReadSingle();
			serverVersion = reader.ReadString();
			return;
		}

		// The mask's bits match those used by the Network setters and OnSerialize; each set bit
		// means its value follows in the stream.
		int mask = (int)reader.ReadPackedUInt32();
		if ((mask & 1) != 0)
		{
			SyncListInt.ReadReference(reader, SyncListSlotStates);
		}

		if ((mask & 2) != 0)
		{
			SyncListInt.ReadReference(reader, SyncListTeamStates);
		}

		if ((mask & 4) != 0)
		{
			SyncListInt.ReadReference(reader, SyncListSlotBot);
		}

		if ((mask & 8) != 0)
		{
			_stateId = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 16) != 0)
		{
			timeLeftBeforeStart = reader.ReadSingle();
		}

		if ((mask & 32) != 0)
		{
			serverName = reader.ReadString();
		}

		if ((mask & 64) != 0)
		{
			mapId = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 128) != 0)
		{
			_dayNightId = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 256) != 0)
		{
			gameDuration = reader.ReadSingle();
		}

		if ((mask & 512) != 0)
		{
			gladiatorMovementSpeedRatio = reader.ReadSingle();
		}

		if ((mask & 1024) != 0)
		{
			powerupSpeedRatio = reader.ReadSingle();
		}

		if ((mask & 2048) != 0)
		{
			gladiatorHpRatio = reader.ReadSingle();
		}

		if ((mask & 4096) != 0)
		{
			gladiatorDashRegenRatio = reader.ReadSingle();
		}

		if ((mask & 8192) != 0)
		{
			gladiatorScoreRatio = reader.ReadSingle();
		}

		if ((mask & 16384) != 0)
		{
			boxScoreRatio = reader.ReadSingle();
		}

		if ((mask & 32768) != 0)
		{
			boxHpRatio = reader.ReadSingle();
		}

		if ((mask & 65536) != 0)
		{
			skillSpeedRatio = reader.ReadSingle();
		}

		if ((mask & 131072) != 0)
		{
			forcedWeapon = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 262144) != 0)
		{
			forcedSkillBranch = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 524288) != 0)
		{
			boxModes = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 1048576) != 0)
		{
			respawnMode = (int)reader.ReadPackedUInt32();
		}

		if ((mask & 2097152) != 0)
		{
			gameTimeleft = reader.ReadSingle();
		}

		if ((mask & 4194304) != 0)
		{
			serverVersion = reader.ReadString();
		}
	}
	#endregion
}
