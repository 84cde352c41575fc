// Stand-in for the Unity engine: NetworkLobbyManager (lobby players, ready check, play scene and return to the lobby).
// Each connection first gets a lobby player (kept across scenes); in the play scene each lobby player hands over to a
// game player; returning to the lobby scene brings the lobby players back.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
	public class NetworkLobbyManager : NetworkManager
	{
		public int maxPlayers = 4;
		/// <summary>Ready players needed before the game may begin (0: all of them, at least one).</summary>
		public int minPlayers;
		/// <summary>Instantiated for each connection in the lobby, unless OnLobbyServerCreateLobbyPlayer makes one.</summary>
		public NetworkLobbyPlayer lobbyPlayerPrefab;
		/// <summary>Instantiated for each lobby player in the play scene, unless OnLobbyServerCreateGamePlayer makes one.</summary>
		public GameObject gamePlayerPrefab;
		public string lobbyScene = "";
		public string playScene = "";

		[NonSerialized] public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

		bool InLobbyScene { get { return SceneManager.GetActiveScene().name == lobbyScene; } }

		public override void OnStartServer()
		{
			if (string.IsNullOrEmpty(lobbyScene)) Debug.LogError("NetworkLobbyManager no LobbyScene");
			if (string.IsNullOrEmpty(playScene)) Debug.LogError("NetworkLobbyManager no PlayScene");
			lobbySlots = new NetworkLobbyPlayer[maxPlayers];
		}

		public override void OnServerConnect(NetworkConnection conn)
		{
			base.OnServerConnect(conn);
			OnLobbyServerConnect(conn);
		}

		/// <summary>The connection's players are destroyed (its lobby player too, even while a game player stands in)
		/// and its slot freed.</summary>
		public override void OnServerDisconnect(NetworkConnection conn)
		{
			base.OnServerDisconnect(conn);
			for (int i = 0; i < lobbySlots.Length; i++)
			{
				if (lobbySlots[i] == null || lobbySlots[i].connection != conn) continue;
				NetworkServer.Destroy(lobbySlots[i].gameObject);
				lobbySlots[i] = null;
			}
			OnLobbyServerDisconnect(conn);
		}

		/// <summary>In the lobby scene: the connection's lobby player takes the first free slot.</summary>
		public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (!InLobbyScene) return;
			int slot = Array.FindIndex(lobbySlots, p => p == null);
			if (slot < 0) { Debug.LogError("NetworkLobbyManager no free slot"); return; }
			GameObject go = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
			if (go == null)
			{
				if (lobbyPlayerPrefab == null) { Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab"); return; }
				go = Instantiate(lobbyPlayerPrefab.gameObject);
			}
			NetworkLobbyPlayer player = go.GetComponent<NetworkLobbyPlayer>();
			player.slot = (byte)slot;
			player.readyToBegin = false;
			player.connection = conn;
			player.controllerId = playerControllerId;
			lobbySlots[slot] = player;
			DontDestroyOnLoad(go);
			NetworkServer.AddPlayerForConnection(conn, go, playerControllerId);
			player.OnClientEnterLobby();
		}

		/// <summary>After the play scene loaded, a ready client's lobby players hand over to game players.</summary>
		public override void OnServerReady(NetworkConnection conn)
		{
			base.OnServerReady(conn);
			if (InLobbyScene) return;
			foreach (PlayerController pc in conn.playerControllers.ToArray())
			{
				NetworkLobbyPlayer lobbyPlayer = pc.gameObject != null ? pc.gameObject.GetComponent<NetworkLobbyPlayer>() : null;
				if (lobbyPlayer != null) SceneLoadedForPlayer(conn, pc.playerControllerId, lobbyPlayer.gameObject);
			}
		}

		void SceneLoadedForPlayer(NetworkConnection conn, short playerControllerId, GameObject lobbyPlayer)
		{
			GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, playerControllerId);
			if (gamePlayer == null)
			{
				if (gamePlayerPrefab == null) { Debug.LogError("NetworkLobbyManager no GamePlayer prefab"); return; }
				gamePlayer = Instantiate(gamePlayerPrefab);
			}
			if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer, gamePlayer)) { Destroy(gamePlayer); return; }
			NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, playerControllerId);
		}

		/// <summary>Back to the lobby scene: game players are destroyed, lobby players become the players again, not ready.</summary>
		public override void ServerChangeScene(string sceneName)
		{
			if (sceneName == lobbyScene)
			{
				foreach (NetworkLobbyPlayer lobbyPlayer in lobbySlots)
				{
					if (lobbyPlayer == null) continue;
					lobbyPlayer.readyToBegin = false;
					PlayerController current = lobbyPlayer.connection.GetPlayer(lobbyPlayer.controllerId);
					if (current != null && current.gameObject == lobbyPlayer.gameObject) continue;
					if (current != null && current.gameObject != null) NetworkServer.Destroy(current.gameObject);
					NetworkServer.ReplacePlayerForConnection(lobbyPlayer.connection, lobbyPlayer.gameObject, lobbyPlayer.controllerId);
				}
			}
			base.ServerChangeScene(sceneName);
		}

		public override void OnServerSceneChanged(string sceneName)
		{
			OnLobbyServerSceneChanged(sceneName);
		}

		public override void OnClientConnect(NetworkConnection conn)
		{
			OnLobbyClientConnect(conn);
			OnLobbyClientEnter();
			base.OnClientConnect(conn);
		}

		public override void OnClientSceneChanged(NetworkConnection conn)
		{
			if (InLobbyScene) OnLobbyClientEnter(); else OnLobbyClientExit();
			foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null))
			{
				if (InLobbyScene) player.OnClientEnterLobby(); else player.OnClientExitLobby();
			}
			base.OnClientSceneChanged(conn);
			OnLobbyClientSceneChanged(conn);
		}

		/// <summary>Server, in the lobby scene: when every lobby player (and at least minPlayers, at least one) is ready,
		/// OnLobbyServerPlayersReady.</summary>
		public void CheckReadyToBegin()
		{
			if (!NetworkServer.active || !InLobbyScene) return;
			NetworkLobbyPlayer[] players = lobbySlots.Where(p => p != null).ToArray();
			int ready = players.Count(p => p.readyToBegin);
			if (ready == 0 || ready < players.Length || ready < minPlayers) return;
			OnLobbyServerPlayersReady();
		}

		/// <summary>Asks the server to go back to the lobby scene (the host's client asks its own server).</summary>
		public void SendReturnToLobby()
		{
			if (client == null || !client.isConnected) return;
			ServerReturnToLobby();
		}
		public void ServerReturnToLobby()
		{
			if (!NetworkServer.active) { Debug.Log("ServerReturnToLobby called on client"); return; }
			ServerChangeScene(lobbyScene);
		}

		// Lobby callbacks
		public virtual void OnLobbyServerConnect(NetworkConnection conn) { }
		public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
		public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId) { return null; }
		public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId) { return null; }
		/// <summary>Carries lobby state over to the game player; false keeps the lobby player as the player.</summary>
		public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) { return true; }
		/// <summary>Default: the server changes to the play scene.</summary>
		public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
		public virtual void OnLobbyServerSceneChanged(string sceneName) { }
		public virtual void OnLobbyClientConnect(NetworkConnection conn) { }
		public virtual void OnLobbyClientEnter() { }
		public virtual void OnLobbyClientExit() { }
		public virtual void OnLobbyClientSceneChanged(NetworkConnection conn) { }
	}
}
