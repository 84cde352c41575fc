using System;
using System.IO;
using UnityEngine;

/// <summary>Plays the game in-process as the start does: a fresh player with its own preferences file, driven by typed commands.</summary>
public static class Play
{
	static Commands commands;
	static StringWriter output;

	/// <summary>Boots the player (Boot, then MainMenu after SceneLoader's frames); keepPrefs keeps the preferences file of the previous start.</summary>
	public static void Start(bool keepPrefs = false)
	{
		if (!keepPrefs) Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".xml"));
		Application.quitRequested = false;
		Player.Boot();
		output = new StringWriter();
		commands = new Commands(output);
		Engine.Run(0.5f);
	}

	/// <summary>Runs command lines (one frame after each, as the start does) and returns what they printed.</summary>
	public static string Do(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines) { commands.Execute(line); Engine.Frame(); }
		return output.ToString();
	}

	public static string Show() { return Do("show"); }
}
