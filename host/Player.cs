// The player's set-up: the project's layers, the prefabs and the scenes, then the boot scene.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public static class Player
{
	/// <summary>Registers everything and loads "Boot"; the scene is built on the next frame.</summary>
	public static void Boot()
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		Resources.ClearRegistered();
		PlayerPrefs.Reload();
		LayerMask.DefineLayer(8, "Wall");
		LayerMask.DefineLayer(9, "Caisse");
		LayerMask.DefineLayer(10, "Bullet");
		Physics2D.IgnoreLayerCollision(10, 10);
		Prefabs.Register();
		Scenes.Register();
		SceneManager.LoadScene("Boot");
		Engine.Frame();
	}
}
