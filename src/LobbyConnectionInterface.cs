/*
 * Runs the Lobby scene. After two frames it finds the network manager and installs callbacks that
 * turn disconnects and errors into popups. It then starts a host or client from the connectionMode
 * and serverAddressIp set by ConnectionInterface. If the network is already active after a
 * finished game, it resets the lobby players and registers again with the master server. Each
 * frame the host counts down once everyone is ready, sends the remaining seconds to all lobby
 * players, and switches to the play scene after a transition delay. Every peer shows the
 * connecting page until its local lobby player and GameState are ready, or until timeoutTimer runs
 * out.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

using System.Linq;

public class LobbyConnectionInterface : MonoBehaviour {

	public GameObject ConnectingPage;
	public GameObject LobbyPage;

	private ExtendedNetworkLobbyManager networkManager;

	public LobbyConnectionMode connectionMode;
	public string serverAddressIp;

	/// <summary>
	/// Set by Disconnect so the client disconnect callback returns to the menu instead of showing
	/// an error.
	/// </summary>
	private bool manualDisconnect;


	/// <summary>
	/// Time at which everyone became ready, or -1 while no countdown runs.
	/// </summary>
	public float LaunchTimer {
		get;
		set;
	}
	public float launchTimerDelay = 3f;
	/// <summary>
	/// Last countdown value sent, so the RPC goes out only when the whole-second value changes.
	/// </summary>
	private int memoLaunchTimer;

	private GameTimer transitionTimer;
	private bool transitioning;

	public GameTimer timeoutTimer;

	// Use this for initialization
	void Start () {
		MusicData.INSTANCE.musicMode = 0;
		MusicData.INSTANCE.StopAmbientMusic ();
		StartCoroutine (StartNetwork ());
		LaunchTimer = -1;
		transitionTimer = new GameTimer(2f, false);
		timeoutTimer = new GameTimer (10f, true);
	}

	/// <summary>
	/// StartNetwork calls this every time the scene opens, because the manager may still hold
	/// callbacks that point at an earlier scene's objects.
	/// </summary>
	private void ResetHandler() {
		networkManager.OnClientConnectDelegate = () => {
			//ON NE CONNECTE PAS LES ID ON LES VÉRIFIERA LORS DU TRANSFERT AVEC LA VERSION
		};
		networkManager.OnClientDisconnectDelegate = () => {
			if(manualDisconnect) {
				//Ne pas prendre en compte
				SceneManager.LoadScene ("MultiplayerInterface");
				return;
			}

			if(ConnectingPage != null && ConnectingPage.activeSelf) {
				float elapsedTime = Time.timeSinceLevelLoad;
				float timeoutLimit = NetworkManager.singleton.connectionConfig.ConnectTimeout / 1000f;
				// A quick drop while connecting counts as a locked lobby; e.g. a ConnectTimeout of
				// 2000 gives a 2 s limit, so a drop under 6 s after the scene loaded shows "LOBBY
				// LOCKED".
				if(elapsedTime < timeoutLimit * 3f) {
					//DÉTECTION SERVEUR VÉROUILLÉ
					ConnectionErrorPopup.SINGLETON.Open("LOBBY LOCKED", "Lobby is full or game is in progress.");
				} else {
					//AJOUT DANS LA LISTE DES EXCLUSIONS
					try {
						PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
						if (masterServer != null) {
							// For a typed address the stored id is -1, and that value is the one
							// added.
							masterServer.bannedServerIds.Add (masterServer.LastConnectedServerId);
						}
					} catch {
					}

					//DÉTECTION TIMEOUT
					ConnectionErrorPopup.SINGLETON.Open("CLIENT CONNECTION TIMEOUT", "Connection timeout.");
				}
				return;
			}

			//DÉTECTION CONNEXION PERDUE
			ConnectionErrorPopup.SINGLETON.Open("CLIENT CONNECTION LOST", "You lost the connection with the server.");
		};
		networkManager.OnClientErrorDelegate = (NetworkError code) => {
			//CLIENT ERROR UTILE
			ConnectionErrorPopup.SINGLETON.Open("CLIENT CONNECTION ERROR", "Connection error: " + ExtendedNetworkError.GetMessage(code));
		};
		networkManager.OnServerStartDelegate = () => {
			//CONNEXION OK
		};
		networkManager.OnServerStopDelegate = () => {
			SceneManager.LoadScene ("MultiplayerInterface");
		};
		networkManager.OnServerErrorDelegate = (NetworkError code) => {
			//SERVER ERROR (codes similaires client)
			ConnectionErrorPopup.SINGLETON.Open("SERVER CONNECTION ERROR", "Connection error: " + ExtendedNetworkError.GetMessage(code));
		};
		// Hands the game player's PlayerData to the matching lobby player's UpdatePlayerData.
		networkManager.TransitionLobbyToGamePlayer = (GameObject lobbyPlayer, GameObject gamePlayer) => {
			PlayerLobby lobby = lobbyPlayer.GetComponent<PlayerLobby> ();
			PlayerData player = gamePlayer.GetComponent<PlayerData> ();
			lobby.UpdatePlayerData (player);
		};
		networkManager.OnServerClientDisconnectDelegate = (NetworkConnection conn) => {
		};
	}

	IEnumerator StartNetwork() {
		//Wait 2 frames to be ok
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		networkManager = GameObject.Find ("NetworkManager").GetComponent<ExtendedNetworkLobbyManager> ();

		//WARNING : must be redo each time if starting from MultiplayerInterface and other scene and change the network
		ResetHandler ();
			
		// The mode and address were set by ConnectionInterface before the two-frame wait ended.
		if (!networkManager.isNetworkActive) {
			if (connectionMode.Equals (LobbyConnectionMode.SERVER)) {
				//SERVEUR
				ConnectingPage.SetActive (true);
				if (networkManager.LaunchServer (true)) {
					//OK
				} else {
					//KO
					ConnectionErrorPopup.SINGLETON.Open ("SERVER CREATION FAILED", "We can not start the server. Please check your connection.");
				}
			} else if (connectionMode.Equals (LobbyConnectionMode.CLIENT)) {
				//CLIENT
				ConnectingPage.SetActive (true);
				if (networkManager.LaunchClient (serverAddressIp)) {
					//OK
				} else {
					//KO
					ConnectionErrorPopup.SINGLETON.Open ("CLIENT CONNECTION FAILED", "We fail to connect you to the server. Please check your connection.");
				}
			} else {
				//ERROR WITH JOINING
				ConnectionErrorPopup.SINGLETON.Open ("CONNECTION ERROR", "You lost the connection.");
			}
		} else {
			//ALREADY CONNECTED FROM GameLost or GameWin
			ConnectingPage.SetActive (true);
			//Reset lobby player
			PlayerLobby.LOCAL_PLAYERLOBBY.lockedAction = false;
			// Clearing the lock and transition flags lets a new countdown and transition run.
			PlayerLobby.LOCAL_PLAYERLOBBY.readyForTransition = false;
			PlayerLobby.LOCAL_PLAYERLOBBY.UpdateLobbyOption ();
			PlayerLobby.LOCAL_PLAYERLOBBY.RpcUnlock ();
			// Only the server resets every player's ready state and unlocks them all.
			if (NetworkServer.active) {
				PlayerLobby[] players = FindObjectsOfType<PlayerLobby>();
				foreach (PlayerLobby player in players) {
					player.GetComponent<NetworkLobbyPlayer> ().readyToBegin = false;
					player.RpcUnlock ();
				}
			}

			//REGISTRATION
			PHPMasterServerConnect masterServerManager = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
			// Registers again only if the master server entry is gone.
			if (!masterServerManager.IsRegistered) {
				masterServerManager.Register ();
			}
		}
	}

	void Update() {
		// Only the host runs the countdown and scene change; networkManager stays null until
		// StartNetwork has run.
		if (networkManager != null && NetworkServer.active) {
			//SERVEUR
			GameObject[] gos = GameObject.FindGameObjectsWithTag ("LobbyPlayer");
			if (networkManager.everyoneIsReady) {
				if (LaunchTimer < 0) {
					LaunchTimer = Time.time;
				}
			} else {
				LaunchTimer = -1;
			}

			// E.g. everyone ready at 10.0 with a delay of 3: at 11.2 the value is floor(1.8) = 1.
			// While not ready it is int.MinValue, which is sent only once.
			int time = LaunchTimer > 0 ? Mathf.FloorToInt (LaunchTimer + launchTimerDelay - Time.time) : int.MinValue;
			if (time != memoLaunchTimer) {
				memoLaunchTimer = time;
				foreach (GameObject go in gos) {
					go.GetComponent<PlayerLobby> ().RpcStartTimer (time, networkManager.everyoneIsReady);
				}
			}

			// The transition starts only once the countdown reaches zero and every lobby player
			// reports readyForTransition. transitioning then stays set, so it starts only once.
			if (!transitioning && networkManager.everyoneIsReady && time <= 0) {
				int count = 0;
				foreach (GameObject go in gos) {
					count += go.GetComponent<PlayerLobby> ().readyForTransition ? 1 : 0;
				}
				if (count >= gos.Count()) {
					foreach (GameObject go in gos) {
						go.GetComponent<PlayerLobby> ().RpcStartTransition ();
					}
					transitionTimer.Start ();
					transitioning = true;
				}
			}

			// When transitionTimer is done, the host calls ChangeToPlayScene once and stops the
			// timer.
			if (transitioning && transitionTimer.IsPlaying () && transitionTimer.IsDone ()) {
				transitionTimer.Stop ();
				
				networkManager.ChangeToPlayScene ();
			}

		}

		if(ConnectingPage.activeSelf) {
			// If GameState arrived but the lobby never opened, the lobby counts as locked;
			// otherwise the last server is banned and a timeout is shown. Stopping the timer keeps
			// the popup from opening again.
			if(timeoutTimer.IsPlaying () && timeoutTimer.IsDone ()) {
				if(GameState.INSTANCE != null && GameState.INSTANCE.gameObject.activeSelf) {
					ConnectionErrorPopup.SINGLETON.Open ("LOBBY LOCKED", "Lobby is full or game is in progress.");
				} else {
					//AJOUT DANS LA LISTE DES EXCLUSIONS
					try {
						PHPMasterServerConnect masterServer = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
						if (masterServer != null) {
							masterServer.bannedServerIds.Add (masterServer.LastConnectedServerId);
						}
					} catch {
					}
					ConnectionErrorPopup.SINGLETON.Open("CLIENT CONNECTION TIMEOUT", "Connection timeout.");
				}
				timeoutTimer.Stop ();
			}

			// The lobby page opens only when the local player has an id, GameState is active with
			// open slots, and the server version is known.
			if (PlayerLobby.LOCAL_PLAYERLOBBY != null && PlayerLobby.LOCAL_PLAYERLOBBY.playerId >= 0 && GameState.INSTANCE != null && GameState.INSTANCE.gameObject.activeSelf && GameState.INSTANCE.AreSlotsAccessible () && GameState.INSTANCE.serverVersion != null) {
				timeoutTimer.Stop ();
				ConnectingPage.SetActive (false);
				LobbyPage.SetActive (true);
				//Envoi des données à la connexion
				if(GameData.SINGLETON.CurrentSave.avatarId >= 0) {
					GameSave gs = GameData.SINGLETON.CurrentSave;
					PlayerLobby.LOCAL_PLAYERLOBBY.CmdPreSelectAvatar (gs.avatarId, gs.weaponId, gs.specializationId);
				}

				GameState.INSTANCE.PrintDifferences ();
			}
		}

		if(LobbyPage.activeSelf) {
			// The name is read only from a GameState that is there; the check below covers a GameState
			// that is gone or inactive.
			if(GameState.INSTANCE != null) GameObject.Find ("ServerName").GetComponent<Text> ().text = GameState.INSTANCE.serverName;

			// Hiding the page means this popup opens only once.
			if(GameState.INSTANCE == null || !GameState.INSTANCE.gameObject.activeSelf) {
				ConnectionErrorPopup.SINGLETON.Open("CLIENT CONNECTION LOST", "A network entity is gone and can not be regenerated.");
				//ON CACHE LA PAGE LOBBY
				LobbyPage.SetActive (false);
			}
		}
	}

	public void Disconnect() {
		LobbyPage.SetActive (false);
		try {
			// Set before disconnecting, so the disconnect callback loads the menu without an error
			// popup. Any failure is ignored, and the menu loads regardless.
			manualDisconnect = true;
			ExtendedNetworkLobbyManager myManager = (ExtendedNetworkLobbyManager)ExtendedNetworkLobbyManager.FindObjectOfType (typeof(ExtendedNetworkLobbyManager));
			if (myManager != null) {
				myManager.Disconnect ();
			}
		} catch {
		}
		SceneManager.LoadScene ("MultiplayerInterface");
	}

	public void Kick(LobbySlot slot) {
		PlayerLobby[] lobbyPlayers = GameObject.FindGameObjectsWithTag ("LobbyPlayer").Select(go => go.GetComponent<PlayerLobby>()).ToArray();
		int[] ids = lobbyPlayers.Select(lobbyPlayer => lobbyPlayer.playerId).ToArray();
		//Server kicking
		if (NetworkServer.active && ids.Contains (slot.slotNumber)) {
			PlayerLobby kicked = lobbyPlayers.Where (lobbyPlayer => lobbyPlayer.GetComponent<PlayerLobby>().playerId == slot.slotNumber).First ();
			NetworkIdentity identity = kicked.GetComponent<NetworkIdentity> ();
			// The client's address goes to AddBannedIp before its connection is closed.
			networkManager.AddBannedIp (identity.connectionToClient.address);
			identity.connectionToClient.Disconnect ();
		}
	}

}
