/*
 * Runs the multiplayer menu: it shows the saved player name and totals, fills a server list from
 * the master server, and starts a host or joins a server. RefreshServerList asks the tagged master
 * server object for hosts. Its callback stores them in hostDatas, and UpdateServerList pings each
 * one in its own coroutine, adding a row only for fast replies and re-sorting after each one.
 * Hosting or joining goes through launchLock and saves a changed name. StartLobby then loads the
 * Lobby scene and hands the connection mode and address to its LobbyConnectionInterface.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ConnectionInterface : MonoBehaviour {

	/// <summary>
	/// Static, so it outlives this object and scene reloads: the automatic refresh in Start runs
	/// once per process, and later visits to the menu rely on the refresh button.
	/// </summary>
	public static bool alreadyRefresh;

	public GameObject PopupBackground;		// The background to use with popup
	public GameObject ServerListList;			// List of server buttons
	public ServerDataButton ServerPrefab;				// Copy of ServerName data
	/// <summary>
	/// Replaced as a whole by each master server reply; UpdateServerList rebuilds every row from
	/// it.
	/// </summary>
	private List<HostInfo> hostDatas = new List<HostInfo>();	// Brutal datas

	/// <summary>
	/// Set when the name is edited; LaunchServer and LaunchClient then save before leaving the
	/// scene.
	/// </summary>
	private bool needToSave;
	/// <summary>
	/// Set by the first launch and never cleared here, so repeated clicks start only one StartLobby
	/// coroutine; StartLobby destroys this object once the lobby has loaded.
	/// </summary>
	private bool launchLock;

	[Header("UI")]
	public InputField playerNameUI;
	public Button makeServerButton;
	public Button directConnectButton;
	public GameObject serverList;
	public Button refreshButton;
	public Text expText;
	public Text victoryText;

	[Header("Other")]
	public GameObject errorPopup;


	// SORTED MANAGED COMPONENT

	private bool SortLock;

	private void Awake() {
		playerNameUI.text = GameData.SINGLETON.CurrentSave.playerName;
	}

	// Use this for initialization
	void Start () {
		if(GameData.SINGLETON != null) {
			GameData.SINGLETON.ResetMultiplayer();
		}

		ResetServerParameters ();
		GameData.SINGLETON.CheckGameVersion ();

		if(!alreadyRefresh) {
			RefreshServerList (refreshButton);
			alreadyRefresh = true;
		}

		// An all-# format leaves spaces where digits are missing, which TrimStart removes; e.g.
		// 1234567 becomes "1 234 567". Zero would format to nothing, so "0" is written out
		// explicitly.
		expText.text = "EXP: <color=#E6E6E6FF>"+(GameData.SINGLETON.CurrentSave.totalScore > 0 ? GameData.SINGLETON.CurrentSave.totalScore.ToString ("### ### ### ###").TrimStart (' ') : "0")+"</color>";
		victoryText.text = "WIN: <color=#A6E6A6FF>"+(GameData.SINGLETON.CurrentSave.totalVictory > 0 ? GameData.SINGLETON.CurrentSave.totalVictory.ToString ("### ### ### ###").TrimStart (' ') : "0")+"</color>";
	}

	/// <summary>
	/// Clears the game name and private flag so a server hosted later starts from defaults;
	/// SetServerName and SetPrivateMode fill them in again.
	/// </summary>
	public void ResetServerParameters () {
		PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
		masterServer.GameName = string.Empty;
		masterServer.PrivateMode = false;
	}

	/// <summary>
	/// The player limit is set before the scene load. After the load, the mode and address are
	/// written into the lobby's interface, whose StartNetwork waits two frames before reading them.
	/// </summary>
	IEnumerator StartLobby(bool server, string addressIP) {
		yield return new WaitForEndOfFrame ();

		//Changement du maxPlayers
		ExtendedNetworkLobbyManager networkManager = (ExtendedNetworkLobbyManager)ExtendedNetworkLobbyManager.FindObjectOfType (typeof(ExtendedNetworkLobbyManager));
		if (networkManager != null) {
			networkManager.maxPlayers = 4;
		}
		yield return new WaitForEndOfFrame ();

		//Start the Lobby toward the next Scene
		AsyncOperation async = SceneManager.LoadSceneAsync ("Lobby");
		yield return async;

		LobbyConnectionInterface lobby = GameObject.Find ("LobbyConnectionInterface").GetComponent<LobbyConnectionInterface> ();
		lobby.connectionMode = server ? LobbyConnectionMode.SERVER : LobbyConnectionMode.CLIENT;
		lobby.serverAddressIp = addressIP;

		//Suicide
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Runs every frame: WebGL never gets the host button, and other platforms keep it interactable
	/// as long as ActivateButtons leaves the join button so.
	/// </summary>
	void Update() {
		if(Application.platform == RuntimePlatform.WebGLPlayer) {
			makeServerButton.gameObject.SetActive (false);
		} else {
			makeServerButton.interactable = directConnectButton.interactable;
		}
	}

	public void LaunchServer() {
		if(launchLock) {
			return;
		}
		launchLock = true;

		if (needToSave) {
			GameData.SINGLETON.Save ();
		}

		SoundsData.INSTANCE.PlayMenuSound (SoundsMenu_Enum.FORWARD);

		// A host needs no address, so null is passed.
		StartCoroutine (StartLobby (true, null));
	}

	public void LaunchClient(Text adressIPContainer) {
		if (adressIPContainer.text.Trim ().Length <= 0) {
			return;
		}

		// A typed address has no master server id, so -1 is stored. A missing master server object
		// makes the lookup throw, and that is ignored.
		try {
			PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
			if (masterServer != null) {
				masterServer.LastConnectedServerId = -1;
			}
		} catch {
		}

		LaunchClient (adressIPContainer.text.Trim());
	}

	public void LaunchClient(ServerDataButton serverData) {
		//COMPATIBILITÉ CONNECTION MANUELLE
		try {
			PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
			if (masterServer != null) {
				// Stored so the lobby can add this id to the master server's banned list if the
				// connection times out.
				masterServer.LastConnectedServerId = serverData.serverId;
			}
		} catch {
		}

		LaunchClient (serverData.ip);
	}

	private void LaunchClient(string adressIP) {
		if(launchLock) {
			return;
		}
		launchLock = true;

		if (needToSave) {
			GameData.SINGLETON.Save ();
		}

		SoundsData.INSTANCE.PlayMenuSound (SoundsMenu_Enum.FORWARD);

		StartCoroutine (StartLobby (false, adressIP));
	}

	public void RefreshServerList(Button button) {
		if (!button.interactable) {
			return;
		}
		button.interactable = false;
		// The button comes back after the 30 second delay.
		StartCoroutine (TemporaryDeactivation (button, 30f));
		CleanServerList ();
		PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
		masterServer.RefreshServerList ((List<HostInfo> datas) => {
			//Affichage de tous les matchs retournés par le serveur
			hostDatas = datas;
			UpdateServerList();
		});
	}

	IEnumerator TemporaryDeactivation(Button button, float delay) {
		button.interactable = false;
		yield return new WaitForSeconds (delay);
		button.interactable = true;
	}

	public void UpdateServerList() {
		CleanServerList ();

		foreach (HostInfo data in hostDatas) {
			// Pings run side by side, so a slow host does not hold up the others.
			StartCoroutine (AddServerToList (data));
		}
	}

	IEnumerator AddServerToList(HostInfo data) {
		int ping = 0;
		float time = Time.time;
		Ping serverPing = new Ping (data.ip);
		// Polls every 0.1 s for about one second at most; a ping still pending after that gives no
		// row and is destroyed.
		while (!serverPing.isDone && time + 1f > Time.time) {
			yield return new WaitForSeconds (0.1f);
		}
		if (serverPing.isDone) {
			ping = serverPing.time;
			// Only hosts answering within 300 ms are listed.
			if (ping <= 300) {
				ServerDataButton button = (ServerDataButton)Instantiate (ServerPrefab);
				button.serverId = data.serverId;
				button.serverName = data.gameName;
				button.ip = data.ip;
				button.port = data.port;
				button.ConnectionInterface = this;
				button.transform.parent = ServerListList.transform;
				button.UpdateButtonContent (data, ping);
				RectTransform rect = ServerListList.transform as RectTransform;
				// Each row moves the list down 25 and makes it 50 taller; after three rows it is
				// 150 tall at y -75, counted from the zero that CleanServerList sets.
				rect.anchoredPosition = new Vector2 (rect.anchoredPosition.x, rect.anchoredPosition.y - 25);
				rect.sizeDelta = new Vector2 (rect.sizeDelta.x, rect.sizeDelta.y + 50);
				// Rows arrive in reply order, so the list is re-sorted after each one.
				SortServer ();
			}
		} else {
			serverPing.DestroyPing ();
		}
	}

	private void SortServer() {
		if (SortLock) {
			return;
		}
		SortLock = true;

		// Only the rows, the list's direct children, are sorted; the list itself and the rows'
		// own children keep their places.
		var childs = ServerListList.GetComponentsInChildren<Transform> (true).
			OrderByDescending(child => child.gameObject.activeInHierarchy).
				ThenByDescending(child => child.localPosition.z).
				Where(child => child.parent == ServerListList.transform);

		for (int i = 0; i < childs.Count(); i++) {
			childs.ElementAt (i).SetSiblingIndex (i);
		}

		SortLock = false;
	}

	/**
	Clean the server list (on refresh)
	 */
	private void CleanServerList() {
		//Destroy all childs
		for (int i = ServerListList.transform.childCount - 1; i >= 0; i--) {
			// Going backwards walks the children from the last index down to zero.
			Destroy (ServerListList.transform.GetChild (i).gameObject);
		}

		//Resize the parent
		RectTransform rect = ServerListList.transform as RectTransform;
		// Zero height and offset are the base that AddServerToList grows from.
		rect.anchoredPosition = new Vector3 (rect.anchoredPosition.x, 0f);
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 0f);
	}

	public void Activate(GameObject go) {
		go.SetActive (true);
	}

	public void Desactivate(GameObject go) {
		go.SetActive (false);
	}

	public void ShowPopupBackground(bool show) {
		PopupBackground.SetActive (show);
	}

	public void SetServerName(InputField inputString) {
		PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect>();
		masterServer.GameName = inputString.text;
	}

	public void SetPrivateMode(Toggle toggle) {
		PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect>();
		masterServer.PrivateMode = toggle.isOn;
	}

	public void SetPlayerName(InputField inputString) {
		needToSave = true;

		//On affecte la modification au GamePlayerData
		GameData.SINGLETON.CurrentSave.playerName = inputString.text;

		// An empty name disables hosting and joining and hides the server list.
		ActivateButtons (!string.IsNullOrEmpty (inputString.text));
	}

	private void ActivateButtons(bool mode) {
		makeServerButton.GetComponent<Button> ().interactable = mode;
		directConnectButton.GetComponent<Button> ().interactable = mode;
		serverList.SetActive (mode);
	}

}

/// <summary>
/// One master server entry; its id, name, address and port are copied into a list row.
/// </summary>
public class HostInfo {
	public int serverId;
	public string gameName;
	public string ip;
	public int port;
	public int connectedPlayers;
	public int playerLimit;
}
