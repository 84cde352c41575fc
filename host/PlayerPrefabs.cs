// The players' prefabs: the lobby player (one per connection in the lobby) and the game player that stands in for it
// in the match (PlayerData + PlayerNetwork + ModifierSystem); and the scene transition the lobby starts on the way.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class PlayerPrefabs
{
	public const string LobbyPlayerPath = "Prefabs/Player/LobbyPlayer";
	public const string GamePlayerPath = "Prefabs/Player/GamePlayer";

	public static void Register()
	{
		Resources.Register(LobbyPlayerPath, Engine.BuildPrefab("LobbyPlayer", go =>
		{
			go.tag = "LobbyPlayer";
			go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
			go.AddComponent<NetworkLobbyPlayer>();
			go.AddComponent<PlayerLobby>();
		}));
		Resources.Register(GamePlayerPath, Engine.BuildPrefab("Player", go => AddPlayerParts(go)));
		Resources.Register("Prefabs/SceneTransition", Engine.BuildPrefab("SceneTransition", go => go.AddComponent<SceneTransition>().transitionPrefab = Transition()));
	}

	/// <summary>The overlay SceneTransition slides in: its first child holds the texts and the late Disconnect button.</summary>
	static GameObject Transition()
	{
		return Engine.BuildPrefab("Transition", go =>
		{
			go.AddComponent<Canvas>();
			Transform panel = Ui.Node("TransitionPanel", go.transform, typeof(Image)).transform;
			Ui.Label("Text", panel);
			Ui.Label("Test", panel);
			Ui.Label("Waiting", panel);
			Ui.Label("Ping", panel);
			GameObject disconnect = Ui.Node("Disconnect", panel);
			Ui.Button("TransitionDisconnect", disconnect.transform, disconnect.AddComponent<DisconnectButton>(), "Disconnect");
			disconnect.SetActive(false);
		});
	}

	/// <summary>What every "Player" object holds, human or bot: tagged "Player", PlayerData, PlayerNetwork and
	/// ModifierSystem on a NetworkIdentity the owner has authority over.</summary>
	public static void AddPlayerParts(GameObject go)
	{
		go.tag = "Player";
		go.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
		go.AddComponent<PlayerData>();
		go.AddComponent<PlayerNetwork>();
		go.AddComponent<ModifierSystem>();
	}
}
