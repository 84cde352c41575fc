// Written by its issue.
public static class LobbyScene
{
	public static void Build()
	{
		BootScene.MainCamera();
	}

	/// <summary>The "NetworkManager" object (ExtendedNetworkLobbyManager), placed in "MultiplayerInterface".</summary>
	public static void NetworkManager()
	{
	}
}
