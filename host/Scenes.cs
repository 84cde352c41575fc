// The scenes of the build, written in code: just the objects, components, children and inspector values the
// scripts look up, bind or read.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Boot", Boot);
		Engine.RegisterScene("MainMenu", () => { });
		Engine.RegisterScene("MultiplayerInterface", () => { });
		Engine.RegisterScene("Lobby", () => { });
		Engine.RegisterScene("Game", () => { });
	}

	static void Boot()
	{
		GameObject loader = new GameObject("SceneLoader");
		loader.AddComponent<SceneLoader>().loadSceneNameAtStart = "MainMenu";
	}
}
