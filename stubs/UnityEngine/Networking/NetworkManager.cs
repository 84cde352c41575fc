// Stand-in for the Unity engine: NetworkManager (starts and stops host, server or client, changes the network scene).
// Its virtual callbacks come in Unity's order. Single process: a host's client is its own local client; a client
// started towards an address finds no peer and reports a timeout.
using System.Collections;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		/// <summary>Connection attempts, ConnectTimeout apart, before a client gives up.</summary>
		const int ConnectAttempts = 10;
		static NetworkManager instance;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public bool dontDestroyOnLoad = true;
		public GameObject playerPrefab;
		/// <summary>Loaded when the server or the client stops; none when empty.</summary>
		public string offlineScene = "";
		public ConnectionConfig connectionConfig = new ConnectionConfig();

		[System.NonSerialized] public NetworkClient client;
		[System.NonSerialized] public bool isNetworkActive;
		[System.NonSerialized] string loadingScene;

		/// <summary>The manager that started the network, else the first one alive.</summary>
		public static NetworkManager singleton
		{
			get
			{
				if (instance == null) instance = FindObjectOfType<NetworkManager>();
				return instance;
			}
		}

		/// <summary>Stops the network and forgets the singleton, as between two runs of the player (tests use it).</summary>
		public static void Shutdown()
		{
			NetworkServer.Shutdown();
			NetworkClient.ShutdownAll();
			instance = null;
		}

		/// <summary>Players of all connections.</summary>
		public int numPlayers { get { return NetworkServer.PlayerCount; } }

		// A subclass defining its own Awake hides this one, as in Unity; starting the network sets up the singleton too.
		void Awake() { InitializeSingleton(); }
		void InitializeSingleton()
		{
			instance = this;
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
		}

		public bool StartServer()
		{
			InitializeSingleton();
			NetworkServer.Listen(this);
			isNetworkActive = true;
			OnStartServer();
			NetworkServer.SpawnObjects();
			return true;
		}

		/// <summary>Server and local client at once: OnStartHost, OnStartServer, OnServerConnect, OnStartClient,
		/// OnClientConnect (whose default makes the client ready and asks for its player).</summary>
		public NetworkClient StartHost()
		{
			OnStartHost();
			if (!StartServer()) return null;
			NetworkConnection clientEnd = new NetworkConnection("localServer", -1, 0, false) { isConnected = true };
			client = new NetworkClient(this, clientEnd);
			NetworkServer.ConnectLocalClient(clientEnd);
			OnStartClient(client);
			NetworkServer.ActivateLocalClientScene();
			if (clientEnd.isConnected) OnClientConnect(clientEnd);
			return client;
		}

		/// <summary>A client towards networkAddress:networkPort. No server answers in this process: after
		/// ConnectTimeout times the attempts the connection fails with a timeout (OnClientDisconnect).</summary>
		public NetworkClient StartClient()
		{
			InitializeSingleton();
			NetworkConnection conn = new NetworkConnection(networkAddress, 0, 1, false);
			client = new NetworkClient(this, conn);
			isNetworkActive = true;
			OnStartClient(client);
			StartCoroutine(ConnectTimeout(client));
			return client;
		}
		IEnumerator ConnectTimeout(NetworkClient connecting)
		{
			yield return new WaitForSeconds(connectionConfig.ConnectTimeout * ConnectAttempts / 1000f);
			if (client != connecting || connecting.isConnected) yield break;
			connecting.connection.lastError = NetworkError.Timeout;
			NetworkClient.Disconnected(connecting.connection);
		}

		/// <summary>OnStopHost, then the server stops (OnStopServer), then the client (OnStopClient).</summary>
		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
			isNetworkActive = client != null;
			LoadOfflineScene();
		}

		public void StopClient()
		{
			OnStopClient();
			if (client != null) client.Shutdown();
			client = null;
			isNetworkActive = NetworkServer.active;
			LoadOfflineScene();
		}

		void LoadOfflineScene()
		{
			if (!string.IsNullOrEmpty(offlineScene) && SceneManager.GetActiveScene().name != offlineScene) SceneManager.LoadScene(offlineScene);
		}

		/// <summary>Server: every client becomes not ready and the scene loads; once loaded the server spawns its scene
		/// objects and hears OnServerSceneChanged, then the local client hears OnClientSceneChanged.</summary>
		public virtual void ServerChangeScene(string newSceneName)
		{
			if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
			NetworkServer.SetAllClientsNotReady();
			SceneObjects.Hook();
			loadingScene = newSceneName;
			SceneManager.LoadScene(newSceneName);
		}
		internal void FinishLoadScene(string sceneName)
		{
			if (loadingScene != sceneName) return;
			loadingScene = null;
			if (NetworkServer.active) OnServerSceneChanged(sceneName);
			if (client != null && client.isConnected) OnClientSceneChanged(client.connection);
		}

		// Server callbacks
		public virtual void OnStartHost() { }
		public virtual void OnStopHost() { }
		public virtual void OnStartServer() { }
		public virtual void OnStopServer() { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
		public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
			NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
		}
		public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
		public virtual void OnServerSceneChanged(string sceneName) { }

		// Client callbacks
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
		/// <summary>Default: the client becomes ready and asks for its player.</summary>
		public virtual void OnClientConnect(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			ClientScene.AddPlayer(0);
		}
		/// <summary>Default: the client stops.</summary>
		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
		public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
		/// <summary>Default: the client becomes ready again, and asks for a player if it has none.</summary>
		public virtual void OnClientSceneChanged(NetworkConnection conn)
		{
			ClientScene.Ready(conn);
			if (ClientScene.localPlayers.TrueForAll(p => p.gameObject == null)) ClientScene.AddPlayer(0);
		}
	}
}
