// Stand-in for the Unity engine: NetworkServer, NetworkClient and ClientScene (spawning, players, readiness).
// One process: the server's only client is the host's own local client.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static bool isActive;
		static NetworkManager manager;
		static NetworkConnection localConnection;
		static uint nextNetId = 1;
		static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
		static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();

		public static bool active { get { return isActive; } }
		public static bool localClientActive { get { return localConnection != null && localConnection.isConnected; } }

		internal static void Listen(NetworkManager owner)
		{
			Shutdown();
			manager = owner;
			isActive = true;
		}

		/// <summary>Stops serving: spawned objects leave the network; scene objects go inactive, the others are destroyed.</summary>
		internal static void Shutdown()
		{
			foreach (NetworkIdentity ni in spawned.ToArray())
			{
				if (ni == null) continue;
				ni.Reset();
				if (ni.sceneId != 0) ni.gameObject.SetActive(false);
				else Object.Destroy(ni.gameObject);
			}
			spawned.Clear();
			foreach (NetworkConnection conn in connections) conn.isConnected = false;
			connections.Clear();
			localConnection = null;
			manager = null;
			isActive = false;
		}

		/// <summary>The host's local client connects: the server end of the link is made, OnServerConnect runs.</summary>
		internal static void ConnectLocalClient(NetworkConnection clientEnd)
		{
			localConnection = new NetworkConnection("localClient", -1, 0, true) { isConnected = true, peer = clientEnd };
			clientEnd.peer = localConnection;
			connections.Add(localConnection);
			if (manager != null) manager.OnServerConnect(localConnection);
		}

		/// <summary>Objects already spawned start on the local client too.</summary>
		internal static void ActivateLocalClientScene()
		{
			foreach (NetworkIdentity ni in spawned.ToArray()) if (ni != null) ni.StartOnClient();
		}

		internal static void Disconnected(NetworkConnection conn)
		{
			conn.isConnected = false;
			connections.Remove(conn);
			if (conn == localConnection) localConnection = null;
			if (manager != null) manager.OnServerDisconnect(conn);
			else DestroyPlayersForConnection(conn);
		}

		public static void Spawn(GameObject obj)
		{
			if (!isActive) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
			NetworkIdentity ni = obj.GetComponent<NetworkIdentity>();
			if (ni == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
			if (ni.spawned) return;
			spawned.RemoveAll(x => x == null);
			spawned.Add(ni);
			ni.StartOnServer(nextNetId++);
			if (localClientActive) ni.StartOnClient();
		}

		/// <summary>Destroys the object on the server and its clients.</summary>
		public static void Destroy(GameObject obj)
		{
			if (obj == null) return;
			NetworkIdentity ni = obj.GetComponent<NetworkIdentity>();
			if (ni != null) spawned.Remove(ni);
			Object.Destroy(obj);
		}

		/// <summary>Spawns the scene objects not spawned yet, activating those that wait inactive.</summary>
		public static bool SpawnObjects()
		{
			if (!isActive) return false;
			NetworkIdentity[] waiting = Engine.LiveObjects().SelectMany(go => go.GetComponents<NetworkIdentity>())
				.Where(ni => ni.sceneId != 0 && !ni.spawned).ToArray();
			foreach (NetworkIdentity ni in waiting) if (ni != null && !ni.gameObject.activeSelf) ni.gameObject.SetActive(true);
			foreach (NetworkIdentity ni in waiting) if (ni != null) Spawn(ni.gameObject);
			return true;
		}

		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			if (conn.GetPlayer(playerControllerId) != null)
			{
				Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
				return false;
			}
			return SetPlayer(conn, player, playerControllerId);
		}

		/// <summary>The connection's player becomes this object; the previous one stays, no longer a player.</summary>
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			PlayerController previous = conn.GetPlayer(playerControllerId);
			if (previous != null)
			{
				conn.playerControllers.Remove(previous);
				NetworkIdentity old = previous.gameObject != null ? previous.gameObject.GetComponent<NetworkIdentity>() : null;
				if (old != null) old.SetNotLocalPlayer();
			}
			return SetPlayer(conn, player, playerControllerId);
		}

		static bool SetPlayer(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			NetworkIdentity ni = player.GetComponent<NetworkIdentity>();
			if (ni == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
			bool local = conn == localConnection;
			conn.playerControllers.Add(new PlayerController(player, playerControllerId));
			ni.SetOwner(conn, playerControllerId, local ? conn.peer : null);
			Spawn(player);
			if (local)
			{
				ClientScene.SetLocalPlayer(new PlayerController(player, playerControllerId));
				ni.SetLocalPlayer();
			}
			return true;
		}

		internal static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (PlayerController pc in conn.playerControllers) if (pc.gameObject != null) Destroy(pc.gameObject);
			conn.playerControllers.Clear();
		}

		internal static void SetClientReady(NetworkConnection conn) { conn.isReady = true; }

		/// <summary>Before a scene change every client becomes not ready (the local client too) until it has loaded.</summary>
		internal static void SetAllClientsNotReady()
		{
			foreach (NetworkConnection conn in connections)
			{
				conn.isReady = false;
				if (conn.peer != null) ClientScene.SetNotReady();
			}
		}

		/// <summary>Messages from the host's local client, handled by the manager that started the server.</summary>
		internal static void ClientReady(NetworkConnection conn)
		{
			if (manager != null) manager.OnServerReady(conn);
			else SetClientReady(conn);
		}
		internal static void ClientAddsPlayer(NetworkConnection conn, short playerControllerId)
		{
			if (manager != null) manager.OnServerAddPlayer(conn, playerControllerId);
		}

		internal static int PlayerCount { get { return connections.Sum(c => c.playerControllers.Count(p => p.gameObject != null)); } }
	}

	public class NetworkClient
	{
		static readonly List<NetworkClient> clients = new List<NetworkClient>();
		internal NetworkManager manager;

		internal NetworkClient(NetworkManager manager, NetworkConnection connection)
		{
			this.manager = manager;
			this.connection = connection;
			clients.Add(this);
		}

		/// <summary>True while a client exists (started and not shut down), connected or still connecting.</summary>
		public static bool active { get { return clients.Count > 0; } }
		public NetworkConnection connection { get; private set; }
		public bool isConnected { get { return connection.isConnected; } }

		internal static void ShutdownAll() { foreach (NetworkClient c in clients.ToArray()) c.Shutdown(); }
		internal void Shutdown()
		{
			connection.isConnected = false;
			clients.Remove(this);
			ClientScene.Reset();
		}

		/// <summary>The link to the server is lost (or could not be made): the manager hears OnClientDisconnect.</summary>
		internal static void Disconnected(NetworkConnection conn)
		{
			conn.isConnected = false;
			NetworkClient client = clients.Find(c => c.connection == conn);
			ClientScene.Reset();
			if (client != null && client.manager != null) client.manager.OnClientDisconnect(conn);
		}
	}

	public static class ClientScene
	{
		static NetworkConnection readyConnection;
		static readonly List<PlayerController> players = new List<PlayerController>();

		public static bool ready { get { return readyConnection != null; } }
		public static List<PlayerController> localPlayers { get { return players; } }

		/// <summary>Tells the server this client has loaded its scene and can take objects.</summary>
		public static bool Ready(NetworkConnection conn)
		{
			if (ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
			if (conn == null || !conn.isConnected) return false;
			readyConnection = conn;
			conn.isReady = true;
			if (conn.peer != null) NetworkServer.ClientReady(conn.peer);
			return true;
		}

		/// <summary>Asks the server for a player object for this client (OnServerAddPlayer).</summary>
		public static bool AddPlayer(short playerControllerId)
		{
			if (!ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
			if (readyConnection.peer != null) NetworkServer.ClientAddsPlayer(readyConnection.peer, playerControllerId);
			return true;
		}

		internal static void SetLocalPlayer(PlayerController player)
		{
			players.RemoveAll(p => p.playerControllerId == player.playerControllerId);
			players.Add(player);
		}
		internal static void SetNotReady()
		{
			if (readyConnection != null) readyConnection.isReady = false;
			readyConnection = null;
		}
		internal static void Reset()
		{
			SetNotReady();
			players.Clear();
		}
	}
}
