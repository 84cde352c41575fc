using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>The lobby, hosted from the start command: slots, choices, match settings, ready and the start of a match.</summary>
public class LobbyTests
{
	/// <summary>MainMenu, then MultiplayerInterface's host button: the lobby page once the network is up.</summary>
	static string HostLobby(bool keepPrefs = false)
	{
		Play.Start(keepPrefs);
		return Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 1", "click HostButton", "wait 1", "show");
	}

	[Fact]
	public void TheHostTakesSlotZeroAndSetsTheOtherSlots()
	{
		string lobby = HostLobby();
		Assert.Contains("text PlayerName: Ana", lobby);
		Assert.Contains("text Text: Ready!", lobby);
		Assert.Equal(0, PlayerLobby.LOCAL_PLAYERLOBBY.playerId);

		string shown = Play.Do("click Slot1StateNext", "click Slot2BotNext", "click Slot3TeamNext", "show");
		Assert.Contains("text Selection: CLOSED", shown);
		Assert.Contains("Hard | bot", shown);
		Assert.False(GameState.INSTANCE.isSlotOccupied(1));
		Assert.Equal(3, GameState.INSTANCE.GetSlotBotLevel(2));
		Assert.Equal(9, GameState.INSTANCE.GetSlotTeam(3));
	}

	[Fact]
	public void ChoicesFollowAndArePreSelectedOnTheNextVisit()
	{
		HostLobby();
		string shown = Play.Do("click WeaponNext", "click WeaponNext", "show", "click SpecialisationNext", "show");
		Assert.Contains("text WeaponText: SMG", shown);
		Assert.Contains("text DescriptionTitle: SMG", shown);
		Assert.Contains("text DescriptionTitle: Aggressive", shown);
		Play.Do("click AvatarNext", "click Ready");

		HostLobby(keepPrefs: true);
		PlayerLobby me = PlayerLobby.LOCAL_PLAYERLOBBY;
		Assert.Equal(new[] { (int)GladiatorAvatarEnum.ROLLO + 1, (int)WeaponEnum.SMG, (int)SpecializationEnum.NONE + 1 }, new[] { me.idAvatar, me.idWeapon, me.idSpecialization });
	}

	[Fact]
	public void SettingsChangeGameStateAndClosingPrintsTheChanges()
	{
		HostLobby();
		Assert.Contains("text Selection: Deathmatch", Play.Show());
		string shown = Play.Do("click ConfigButton", "set DurationSlider 12", "click RespawnNext", "click ForcedWeaponNext",
			"click ConfigClose", "click Slot1TeamPrev", "click Slot1TeamPrev", "click Slot3TeamPrev", "click Slot3TeamPrev", "show");
		Assert.Contains("Game Duration: <color=\"white\">120 seconds", shown);
		Assert.Contains("Respawn mode: <color=\"white\">Round", shown);
		Assert.Contains("Weapon: <color=\"white\">Assault rifle", shown);
		Assert.Contains(">Red</color> VS <", shown);
		Assert.Contains(">Green</color>", shown);
		Assert.Contains("text DurationSliderValue: 120 s", Play.Do("click ConfigButton", "set DurationSlider 6", "click ConfigReset", "show"));
		Assert.Equal(120f, GameState.INSTANCE.gameDuration * 10);
	}

	[Fact]
	public void ReadyWithBotsStartsTheMatchWithTheLobbyChoices()
	{
		HostLobby();
		string countdown = Play.Do("click AvatarPrev", "click WeaponPrev", "click Ready", "wait 1", "show");
		Assert.Contains("Game starts in 2...", countdown);
		Assert.Contains("scene: Game", Play.Do("wait 5", "show"));

		PlayerData me = PlayerData.LOCAL_PLAYERDATA;
		Assert.Equal("Ana", me.playerName);
		Assert.Equal(0, me.playerId);
		Assert.Equal(GameState.INSTANCE.GetSlotTeam(0), me.playerTeam);
		Assert.Equal(GladiatorAvatarEnum.KAIKUROGO, me.Avatar);
		Assert.Equal(WeaponEnum.SNIPER, me.Weapon);
		Assert.Equal(SpecializationEnum.NONE, me.Specialization);
	}

	[Fact]
	public void OneTeamOnlyOrACancelledReadyDoesNotStart()
	{
		HostLobby();
		string oneTeam = Play.Do("click Slot1TeamPrev", "click Slot1TeamPrev", "click Slot2TeamNext", "click Slot2TeamNext",
			"click Slot2TeamNext", "click Slot2TeamNext", "click Slot2TeamNext", "click Slot3TeamNext", "click Slot3TeamNext",
			"click Slot3TeamNext", "click Ready", "wait 5", "show");
		Assert.Contains("scene: Lobby", oneTeam);
		Assert.DoesNotContain("Game starts", oneTeam);

		Assert.Contains("Game starts in 2...", Play.Do("click Slot3TeamNext", "wait 1", "show"));
		Assert.Contains("scene: Lobby", Play.Do("click Ready", "wait 5", "show"));
	}

	/// <summary>What S_GameManager does once a match is over.</summary>
	static void EndMatch()
	{
		GameState.INSTANCE.ResetGame();
		((NetworkLobbyManager)NetworkManager.singleton).SendReturnToLobby();
	}

	[Fact]
	public void AfterAMatchTheLobbyComesBackAndLeaveReturnsToTheMenu()
	{
		HostLobby();
		Play.Do("click Ready", "wait 6");
		EndMatch();
		string back = Play.Do("wait 1", "show");
		Assert.Contains("scene: Lobby", back);
		Assert.Contains("text Text: Ready!", back);
		Assert.Contains("scene: Game", Play.Do("click Ready", "wait 6", "show"));

		EndMatch();
		Assert.Contains("scene: MultiplayerInterface", Play.Do("wait 1", "click LeaveLobby", "wait 1", "show"));
		Assert.False(NetworkServer.active);
	}
}
