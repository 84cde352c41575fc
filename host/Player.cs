// The player's set-up: the project's layers and tags, the prefabs and the scenes, then the boot scene.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Player
{
	/// <summary>Registers everything and loads "Boot"; the scene is built on the next frame.</summary>
	public static void Boot()
	{
		Engine.Reset();
		Scenes.Register();
		SceneManager.LoadScene("Boot");
		Engine.Frame();
	}
}
