// The "Lobby" scene: LobbyConnectionInterface (connecting and lobby pages), LobbyInterface with its four slots and the
// match settings, GameState (a network scene object); and the "NetworkManager" object "MultiplayerInterface" holds.
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Builds the lobby scene and wires its buttons as persistent listeners, calling methods by name
/// with an optional argument.
/// </summary>
public static class LobbyScene
{
	public static void Build()
	{
		// The camera and GameState exist before any of the UI is built.
		BootScene.MainCamera();
		GameObject gameState = GameStateObject();
		// The root canvas under which both pages are built.
		Transform canvas = Ui.Node("Canvas", null, typeof(Canvas)).transform;

		LobbyConnectionInterface connection = Ui.Node("LobbyConnectionInterface", canvas).AddComponent<LobbyConnectionInterface>();
		connection.ConnectingPage = Ui.Node("ConnectingPage", canvas);
		Ui.Label("ConnectingText", connection.ConnectingPage.transform, "Connecting...");
		// Cancelling a connection calls the same Disconnect method as the LeaveLobby button.
		Ui.Button("CancelConnection", connection.ConnectingPage.transform, connection, "Disconnect");
		// Each page is built active so its children can be added, then hidden once built.
		connection.ConnectingPage.SetActive(false);

		// LobbyInterface reads GameState from its first frame on: it lives on the page shown once GameState is there.
		connection.LobbyPage = Ui.Node("LobbyPage", canvas);
		Transform page = connection.LobbyPage.transform;
		LobbyInterface lobby = page.gameObject.AddComponent<LobbyInterface>();
		Ui.Label("ServerName", page);
		lobby.ping = Ui.Label("Ping", page);
		ChatSystem chat = Ui.Node("Chat", page).AddComponent<ChatSystem>();
		chat.content = Ui.Label("ChatContent", chat.transform);
		Ui.Button("LeaveLobby", page, connection, "Disconnect");

		lobby.popupConfiguration = Ui.Node("PopupConfiguration", page);
		ModalDescription description = Ui.Node("Description", page).AddComponent<ModalDescription>();
		description.title = Ui.Label("DescriptionTitle", description.transform);
		description.content = Ui.Label("DescriptionContent", description.transform);
		// Four slots, the same count as the manager's maxPlayers in NetworkManager; slot i gets
		// slotNumber i, from 0 to 3.
		lobby.slots = new LobbySlot[4];
		for (int i = 0; i < 4; i++) lobby.slots[i] = Slot(i, page, lobby, connection, description);
		// The modalDataFlag value, cast to int, is the dataType each label shows.
		DataLabel("WeaponText", page, (int)modalDataFlag.Weapon);
		DataLabel("SpecialisationText", page, (int)modalDataFlag.Specialization);

		lobby.modeSelection = Ui.Node("ModeSelection", page);
		Ui.Label("Selection", lobby.modeSelection.transform);
		lobby.mapSelection = Ui.Node("MapSelection", page);
		Ui.Label("Selection", lobby.mapSelection.transform);
		Transform mapSelecteur = Ui.Node("Selecteur", lobby.mapSelection.transform).transform;
		// Both arrows call ChangeMap: true for the next map, false for the previous one.
		Ui.Button("MapNext", mapSelecteur, lobby, "ChangeMap", true);
		Ui.Button("MapPrev", mapSelecteur, lobby, "ChangeMap", false);

		// The host opens the settings (its values are memorized so Reset goes back to them); closing prints the changes.
		lobby.gameConfiguration = Ui.Node("GameConfiguration", page);
		// The button gets two listeners in order: Activate with the popup, then
		// MemorizeGameParameters, so the values are stored as the popup opens.
		Button open = Ui.Button("ConfigButton", lobby.gameConfiguration.transform, lobby, "Activate", lobby.popupConfiguration);
		open.onClick.AddPersistentListener(lobby, "MemorizeGameParameters");
		Settings(lobby, gameState);
		// Hidden last, after Settings has built the popup inside this page.
		connection.LobbyPage.SetActive(false);
	}

	/// <summary>GameState with its inspector values in the units its readers use: ratios 20 = 100 %, duration x10 s.</summary>
	static GameObject GameStateObject()
	{
		// Each setting and its "main" twin get the same start value.
		GameState state = new GameObject("GameState").AddComponent<GameState>();
		// 30 shows as 300 s through the duration slider's factor of 10.
		state.gameDuration = state.maingameDuration = 30;
		// A ratio of 20 times the slider factor of 5 shows as 100 %.
		state.gladiatorMovementSpeedRatio = state.maingladiatorMovementSpeedRatio = 20;
		state.powerupSpeedRatio = state.mainpowerupSpeedRatio = 20;
		state.gladiatorHpRatio = state.maingladiatorHpRatio = 20;
		state.gladiatorDashRegenRatio = state.maingladiatorDashRegenRatio = 20;
		state.gladiatorScoreRatio = state.maingladiatorScoreRatio = 20;
		state.boxScoreRatio = state.mainboxScoreRatio = 20;
		state.boxHpRatio = state.mainboxHpRatio = 20;
		state.skillSpeedRatio = state.mainskillSpeedRatio = 20;
		return state.gameObject;
	}

	/// <summary>One slot: the local player's panel (ready, avatar, weapon, specialization), another player's panel
	/// (kick), the free slot's host controls (state, team, bot level), the avatar, the name and the team.</summary>
	static LobbySlot Slot(int number, Transform page, LobbyInterface lobby, LobbyConnectionInterface connection, ModalDescription description)
	{
		// The slot prefix goes into the arrow button names, so "Slot2TeamNext" tells the four
		// slots apart by name; the inner panel names repeat in every slot.
		string n = "Slot" + number;
		LobbySlot slot = Ui.Node(n, page, typeof(Image)).AddComponent<LobbySlot>();
		slot.slotNumber = number;
		Transform t = slot.transform;

		Transform author = Ui.Node("PanelAuthor", t).transform;
		// The Ready button's label is its child named "Text".
		Ui.Label("Text", Ui.Button("Ready", author, lobby, "Ready").transform);
		Choice("Avatar", Ui.Node("Avatar", author).transform, lobby, description, PlayerLobby.DATA_AVATAR);
		// Choice returns its parent, so the "Selection" image sits under "Arme" beside the weapon
		// arrows.
		Ui.Node("Selection", Choice("Weapon", Ui.Node("Arme", author).transform, lobby, description, PlayerLobby.DATA_WEAPON), typeof(Image));
		Ui.Node("Selection", Choice("Specialisation", Ui.Node("Specialisation", author).transform, lobby, description, PlayerLobby.DATA_SPECIALIZATION), typeof(Image));

		Transform other = Ui.Node("PanelOther", t).transform;
		// Kick receives this slot as its argument.
		Ui.Button("KickButton", other, connection, "Kick", slot);
		Ui.Label("Ready", other);

		Transform free = Ui.Node("PanelFree", t).transform;
		Transform team = Ui.Node("TeamSelecteur", free).transform;
		// Next passes true and previous passes false; the state and bot-level arrows below follow
		// the same rule.
		Ui.Button(n + "TeamNext", team, slot, "ChangeTeam", true);
		Ui.Button(n + "TeamPrev", team, slot, "ChangeTeam", false);
		Transform type = Ui.Node("TypeSlot", free).transform;
		Ui.Label("Selection", type);
		Transform typeSelecteur = Ui.Node("Selecteur", type).transform;
		Ui.Button(n + "StateNext", typeSelecteur, slot, "ChangeSlotState", true);
		Ui.Button(n + "StatePrev", typeSelecteur, slot, "ChangeSlotState", false);
		Transform bot = Ui.Node("BotOptions", free).transform;
		Ui.Label("Selection", bot);
		Transform botSelecteur = Ui.Node("Selecteur", bot).transform;
		Ui.Button(n + "BotNext", botSelecteur, slot, "ChangeBotLevel", true);
		Ui.Button(n + "BotPrev", botSelecteur, slot, "ChangeBotLevel", false);

		Ui.Avatar(Ui.Node("Gladiator", t), false);
		Ui.Label("PlayerName", t);
		Ui.Label("Selection", Ui.Node("Team", t).transform);
		return slot;
	}

	/// <summary>The next/previous buttons of a choice (CmdSelectData); the description follows the choice.</summary>
	static Transform Choice(string name, Transform parent, LobbyInterface lobby, ModalDescription description, int dataType)
	{
		// Each arrow gets two listeners in order: the lobby changes the data first, then the
		// description is set for the same dataType, so it describes the new choice.
		Ui.Button(name + "Next", parent, lobby, "IncreaseData", dataType).onClick.AddPersistentListener(description, "SetPlayerLobbyTitleContent", dataType);
		Ui.Button(name + "Prev", parent, lobby, "DecreaseData", dataType).onClick.AddPersistentListener(description, "SetPlayerLobbyTitleContent", dataType);
		return parent;
	}

	/// <summary>The chosen weapon's or specialization's name, shown a moment after each change.</summary>
	static void DataLabel(string name, Transform parent, int dataType)
	{
		Text label = Ui.Label(name, parent);
		label.gameObject.AddComponent<Outline>();
		// dataType selects which chosen value the delayed label shows.
		label.gameObject.AddComponent<DelayedDataText>().dataType = dataType;
	}

	/// <summary>The match settings popup: sliders and buttons into GameState, their value labels, reset (the sliders
	/// follow) and close.</summary>
	static void Settings(LobbyInterface lobby, GameObject gameState)
	{
		Transform popup = lobby.popupConfiguration.transform;
		// Slider ranges are in GameState units: duration 3 to 60 times 10 shows 30 to 600 s, and a
		// ratio 0 to 40 times 5 shows 0 to 200 %.
		lobby.gameDurationSelector = Slider("DurationSlider", popup, 3, 60, 10, "{0} s");
		lobby.powerupSpeedRatioSelector = Slider("PowerupSlider", popup, 0, 40, 5, "{0} %");
		lobby.skillSpeedRatioSelector = Slider("SkillSlider", popup, 0, 40, 5, "{0} %");
		lobby.gladiatorScoreRatioSelector = Slider("KillScoreSlider", popup, 0, 40, 5, "{0} %");
		lobby.boxScoreRatioSelector = Slider("BoxScoreSlider", popup, 0, 40, 5, "{0} %");
		// HP, movement speed and box HP start at 1 rather than 0, so their lowest shown value is 5
		// %.
		lobby.gladiatorHpRatioSelector = Slider("HpSlider", popup, 1, 40, 5, "{0} %");
		lobby.gladiatorMovementSpeedSelector = Slider("SpeedSlider", popup, 1, 40, 5, "{0} %");
		lobby.gladiatoDashRegenRatio = Slider("DashSlider", popup, 0, 40, 5, "{0} %");
		lobby.boxHpRatioSelector = Slider("BoxHpSlider", popup, 1, 40, 5, "{0} %");

		// Built with no listener here; only the button references are handed to LobbyInterface.
		lobby.respawnModeIncrease = Ui.Button("RespawnNext", popup, null, null);
		lobby.respawnModeDecrease = Ui.Button("RespawnPrev", popup, null, null);
		lobby.forcedWeaponModeIncrease = Ui.Button("ForcedWeaponNext", popup, null, null);
		lobby.forcedWeaponModeDecrease = Ui.Button("ForcedWeaponPrev", popup, null, null);
		lobby.forcedSkillModeIncrease = Ui.Button("SkillBranchNext", popup, null, null);
		lobby.forcedSkillModeDecrease = Ui.Button("SkillBranchPrev", popup, null, null);
		lobby.boxModeIncrease = Ui.Button("BoxModeNext", popup, null, null);
		lobby.boxModeDecrease = Ui.Button("BoxModePrev", popup, null, null);

		// Index 0 is "All", then WeaponEnum values 1 to 6 by name, so the texts cover
		// forced-weapon values 0 to 6.
		string[] weapons = new string[7];
		weapons[0] = "All";
		for (int w = 1; w <= 6; w++) weapons[w] = ((WeaponEnum)w).GetName();
		// Each setter names consecutive values from its first one: SkillBranch starts at -1, so -1
		// is "All", 0 "Aggressive", 1 "Defensive" and 2 "Tactical".
		lobby.tfvSetters = new[]
		{
			ValueText("RespawnMode", popup, gameState, "respawnmode", 0, "Timer", "Round"),
			ValueText("ForcedWeapon", popup, gameState, "forcedweapon", 0, weapons),
			ValueText("SkillBranch", popup, gameState, "forcedskillbranch", -1, "All", "Aggressive", "Defensive", "Tactical"),
			ValueText("BoxMode", popup, gameState, "boxmode", 0, "All", "Wood", "Metal", "Explosive"),
		};

		// Reset runs first, then UpdateConfigurationSelectors, so the sliders move to the restored
		// values.
		Ui.Button("ConfigReset", popup, lobby, "ResetGameParameters").onClick.AddPersistentListener(lobby, "UpdateConfigurationSelectors");
		// Closing hides the popup first, then PrintDifferences runs.
		Ui.Button("ConfigClose", popup, lobby, "Desactivate", lobby.popupConfiguration).onClick.AddPersistentListener(lobby, "PrintDifferences");
		lobby.popupConfiguration.SetActive(false);
	}

	/// <summary>A whole-number slider with a label showing its value times the factor (x5 = %, x10 = seconds).</summary>
	static Slider Slider(string name, Transform parent, float min, float max, int factor, string format)
	{
		// The last argument is true, so the slider holds whole numbers and the label shows that
		// number times the factor.
		Slider slider = Ui.Slider(name, parent, null, null, min, max, true);
		Text label = Ui.Label(name + "Value", slider.transform);
		SetTextFromValue value = label.gameObject.AddComponent<SetTextFromValue>();
		// The label reads its own slider: at 20 with factor 5 and format "{0} %" it shows "100 %".
		value.targets = new[] { slider.gameObject };
		value.multiplier = factor;
		value.format = format;
		return slider;
	}

	/// <summary>A GameState setting shown by name (its values from first upwards).</summary>
	static SetTextFromValue ValueText(string name, Transform parent, GameObject gameState, string valueName, int first, params string[] texts)
	{
		SetTextFromValue value = Ui.Label(name + "Text", parent).gameObject.AddComponent<SetTextFromValue>();
		// The label reads the GameState value named valueName and shows the text matching it.
		value.targets = new[] { gameState };
		value.valueName = valueName;
		value.useFormat = false;
		value.useValueToText = true;
		value.valueToTexts = new SetTextFromValue.ValueToText[texts.Length];
		// Entry i maps value first + i to texts[i].
		for (int i = 0; i < texts.Length; i++) value.valueToTexts[i] = new SetTextFromValue.ValueToText { value = first + i, text = texts[i] };
		return value;
	}

	/// <summary>The "NetworkManager" object (ExtendedNetworkLobbyManager), placed in "MultiplayerInterface".</summary>
	public static void NetworkManager()
	{
		// Public and separate from Build, so the manager object is made on its own.
		ExtendedNetworkLobbyManager manager = new GameObject("NetworkManager").AddComponent<ExtendedNetworkLobbyManager>();
		// The scenes are named by string and must match the scene names used elsewhere.
		manager.lobbyScene = "Lobby";
		manager.playScene = "Game";
		// Four players, one per lobby slot.
		manager.maxPlayers = 4;
		// The loaded lobby player prefab must carry a NetworkLobbyPlayer component.
		manager.lobbyPlayerPrefab = Resources.Load<GameObject>(PlayerPrefabs.LobbyPlayerPath).GetComponent<NetworkLobbyPlayer>();
		manager.gamePlayerPrefab = Resources.Load<GameObject>(PlayerPrefabs.GamePlayerPath);
	}
}
