/*
 * Round-trips a game save through PlayerPrefs backed by a fresh temp file: nothing loads at first,
 * then a saved name and hi-score come back after the prefs are reloaded.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void SavedGameComesBackAfterARestart()
	{
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".xml");
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", file);
		PlayerPrefs.Reload();
		Assert.Null(GameSaveSerializer.Load());

		GameSave save = GameSaveSerializer.BuildSave();
		save.playerName = "Ana";
		save.hiScore = 42;
		Assert.True(GameSaveSerializer.Save(save));

		// Rereads the prefs file, as a restart would.
		PlayerPrefs.Reload();
		GameSave loaded = GameSaveSerializer.Load();
		Assert.Equal("Ana", loaded.playerName);
		Assert.Equal(42, loaded.hiScore);
		File.Delete(file);
	}
}
