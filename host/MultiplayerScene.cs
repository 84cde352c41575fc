// The "MultiplayerInterface" scene: ConnectionInterface (name, host, direct join, server list, version popup), the
// connection error popup kept across scenes, the NetworkManager.
using UnityEngine;
using UnityEngine.UI;

public static class MultiplayerScene
{
	public static void Build()
	{
		BootScene.MainCamera();
		LobbyScene.NetworkManager();
		ErrorPopup();
		// The menu's canvas is ConnectionInterface itself, kept across the load of "Lobby" until it has set the lobby up.
		GameObject go = Ui.Node("ConnectionInterface", null, typeof(Canvas), typeof(DontDestroyOnLoad));
		ConnectionInterface menu = go.AddComponent<ConnectionInterface>();
		Transform canvas = go.transform;
		menu.expText = Ui.Label("ExpText", canvas);
		menu.victoryText = Ui.Label("VictoryText", canvas);

		// The fields' text children show what they hold, as an InputField's text component does.
		menu.playerNameUI = Ui.Input("PlayerNameInput", canvas, null, null);
		menu.playerNameUI.onValueChanged.AddPersistentListener(menu, "SetPlayerName", menu.playerNameUI);
		Text nameText = Ui.Label("PlayerNameText", menu.playerNameUI.transform);
		menu.playerNameUI.onValueChanged.AddListener(text => nameText.text = text);

		// Hosting: the lobby's name and private mode, then the host button.
		InputField serverName = Ui.Input("ServerNameInput", canvas, null, null);
		serverName.onValueChanged.AddPersistentListener(menu, "SetServerName", serverName);
		Toggle privateMode = Ui.Node("PrivateToggle", canvas).AddComponent<Toggle>();
		privateMode.isOn = false;
		privateMode.onValueChanged.AddPersistentListener(menu, "SetPrivateMode", privateMode);
		menu.makeServerButton = Ui.Button("HostButton", canvas, menu, "LaunchServer");

		// Direct join with the address field's text component.
		InputField address = Ui.Input("AddressInput", canvas, null, null);
		Text addressText = Ui.Label("AddressText", address.transform);
		address.onValueChanged.AddListener(text => addressText.text = text);
		menu.directConnectButton = Ui.Button("JoinButton", canvas, menu, "LaunchClient", addressText);

		// The server list: refresh button and the rows' container.
		menu.serverList = Ui.Node("ServerList", canvas);
		menu.refreshButton = Ui.Button("RefreshButton", menu.serverList.transform, null, null);
		menu.refreshButton.onClick.AddPersistentListener(menu, "RefreshServerList", menu.refreshButton);
		menu.ServerListList = Ui.Node("ServerListList", menu.serverList.transform);
		menu.ServerPrefab = ServerRow().GetComponent<ServerDataButton>();

		// The version popup: GameData appends the download link to Panel/Message.
		menu.PopupBackground = Ui.Node("PopupBackground", canvas, typeof(Image));
		menu.PopupBackground.SetActive(false);
		menu.errorPopup = Ui.Node("VersionPopup", canvas);
		Transform panel = Ui.Node("Panel", menu.errorPopup.transform).transform;
		Ui.Label("Message", panel, "A new version of the game is out. Get it at:");
		Button close = Ui.Button("VersionPopupClose", panel, menu, "Desactivate", menu.errorPopup);
		close.onClick.AddPersistentListener(menu, "ShowPopupBackground", false);
		menu.errorPopup.SetActive(false);
	}

	/// <summary>The ServerDataButton prefab: one row of the list (name, players, ping); its Start wires the click.</summary>
	static GameObject ServerRow()
	{
		return Engine.BuildPrefab("ServerDataButton", go =>
		{
			go.AddComponent<Image>();
			go.AddComponent<Button>();
			ServerDataButton row = go.AddComponent<ServerDataButton>();
			row.serverNameText = Ui.Label("ServerName", go.transform);
			row.playersText = Ui.Label("Players", go.transform);
			row.pingText = Ui.Label("Ping", go.transform);
		});
	}

	/// <summary>ConnectionErrorPopup, kept across scenes: the lobby opens it; its button goes back to this scene,
	/// which brings a new one.</summary>
	static void ErrorPopup()
	{
		GameObject root = Ui.Node("ConnectionErrorPopup", null, typeof(Canvas));
		ConnectionErrorPopup popup = root.AddComponent<ConnectionErrorPopup>();
		popup.background = Ui.Node("ErrorBackground", root.transform, typeof(Image));
		popup.background.SetActive(false);
		popup.popup = Ui.Node("ErrorPanel", root.transform);
		popup.titre = Ui.Label("ErrorTitle", popup.popup.transform);
		popup.message = Ui.Label("ErrorMessage", popup.popup.transform);
		Ui.Button("ErrorBackButton", popup.popup.transform, popup, "BackToConnectionPage");
		popup.popup.SetActive(false);
	}
}
