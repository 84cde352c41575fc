/*
 * Each test boots a fresh player with Play.Start, drives the main menu with typed commands and
 * then checks the active scene, the save object and what "show" prints. Calling Play.Start with
 * keepPrefs set reuses the previous preferences file, so a value saved before the restart can be
 * read back after it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartLandsOnTheMainMenuWithTheDataObjectsKept()
	{
		// Without keepPrefs, Play.Start points the player at a new temporary preferences file, so
		// no save from an earlier test carries over.
		Play.Start();
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.NotNull(GameData.SINGLETON.CurrentSave);
		// The skill list holds three groups; only their combined size is fixed here, not how the
		// 30 split between them.
		Assert.Equal(30, GameData.SKILL_LIST[0].Count + GameData.SKILL_LIST[1].Count + GameData.SKILL_LIST[2].Count);
		Assert.NotNull(GameObject.Find("SoundsData"));
		Assert.NotNull(GameObject.FindGameObjectWithTag("PHPMasterServer"));
	}

	[Fact]
	public void PlayNeedsANameAndTheSavedNameSurvivesARestart()
	{
		Play.Start();
		// Clicking Play with no name shows a message and keeps the scene on the main menu.
		Assert.Contains("Enter a player name first", Play.Do("click PlayButton", "show"));
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 0.1");
		Assert.Equal("MultiplayerInterface", SceneManager.GetActiveScene().name);

		// The name saved by the earlier click must come back when the same preferences file is
		// loaded on boot.
		Play.Start(keepPrefs: true);
		Assert.Equal("Ana", GameData.SINGLETON.CurrentSave.playerName);
	}

	[Fact]
	public void EmptyNameDisablesPlay()
	{
		Play.Start();
		Assert.Contains("button PlayButton", Play.Do("type PlayerNameInput Ana", "show"));
		// A "type" with no text empties the field, and the Play button then drops out of what
		// "show" prints.
		Assert.DoesNotContain("button PlayButton", Play.Do("type PlayerNameInput", "show"));
	}

	[Fact]
	public void OptionsReachTheSave()
	{
		Play.Start();
		Play.Do("set SFXSlider 0", "set MusicSlider 0.3", "click GraphicButton", "wait 0.1");
		GameSave save = GameData.SINGLETON.CurrentSave;
		Assert.Equal(0f, save.soundMasterVolume);
		// Checked to three decimal places, since a slider value need not land on exactly 0.3.
		Assert.Equal(0.3f, save.musicMasterVolume, 3);
		Assert.False(save.hiQualityGraphic);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.False(Camera.main.GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled);
		Assert.True(GameObject.Find("Off").GetComponent<UnityEngine.UI.Image>().enabled);
		Assert.Contains("LOW | QUALITY", Play.Show());
		Assert.Equal("sound_off", GameObject.Find("SFXHandle").GetComponent<UnityEngine.UI.Image>().sprite.name);
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		Play.Start();
		Play.Do("click QuitButton");
		// Play.Start resets quitRequested, so a true value here comes from the click alone.
		Assert.True(Application.quitRequested);
	}
}
