// The scenes of the build, written in code: just the objects, components, children and inspector values the
// scripts look up, bind or read.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Boot", BootScene.Build);
		Engine.RegisterScene("MainMenu", MainMenuScene.Build);
		Engine.RegisterScene("MultiplayerInterface", MultiplayerScene.Build);
		Engine.RegisterScene("Lobby", LobbyScene.Build);
		Engine.RegisterScene("Game", GameScene.Build);
	}
}
