// Stand-in for the Unity engine: NetworkIdentity and NetworkInstanceId (network id, roles, owner of an object).
// Scene objects carrying a NetworkIdentity stay inactive until a server spawns them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
	public struct NetworkInstanceId
	{
		public NetworkInstanceId(uint value) { Value = value; }
		public uint Value { get; }
		public bool IsEmpty() { return Value == 0; }
		public override string ToString() { return Value.ToString(); }
	}

	[DisallowMultipleComponent]
	public sealed class NetworkIdentity : MonoBehaviour
	{
		/// <summary>Inspector value: the owning client, not the server, has authority over this object.</summary>
		public bool localPlayerAuthority;

		[NonSerialized] uint id;
		[NonSerialized] internal uint sceneId;
		[NonSerialized] bool server, client, localPlayer;
		[NonSerialized] NetworkConnection toClient, toServer;
		[NonSerialized] short controllerId = -1;

		public NetworkIdentity() { SceneObjects.Hook(); }

		public NetworkInstanceId netId { get { return new NetworkInstanceId(id); } }
		public bool isServer { get { return server; } }
		public bool isClient { get { return client; } }
		public bool isLocalPlayer { get { return localPlayer; } }
		/// <summary>The owning client when localPlayerAuthority is set (the host's own client here), else the server.</summary>
		public bool hasAuthority { get { return localPlayerAuthority ? toServer != null : server; } }
		public NetworkConnection connectionToClient { get { return toClient; } }
		public NetworkConnection connectionToServer { get { return toServer; } }
		public short playerControllerId { get { return controllerId; } }
		internal bool spawned { get { return id != 0; } }

		IEnumerable<NetworkBehaviour> Behaviours { get { return GetComponents<NetworkBehaviour>(); } }

		/// <summary>Calls a start callback on each NetworkBehaviour of the object; what it throws is logged.</summary>
		void Call(Action<NetworkBehaviour> callback)
		{
			foreach (NetworkBehaviour b in Behaviours)
			{
				try { callback(b); }
				catch (Exception e) { Engine.ExceptionCount++; Debug.LogException(e); }
			}
		}

		internal void StartOnServer(uint newId)
		{
			id = newId;
			server = true;
			Call(b => b.OnStartServer());
			if (hasAuthority) Call(b => b.OnStartAuthority());
		}
		internal void StartOnClient()
		{
			if (client) return;
			client = true;
			Call(b => b.OnStartClient());
		}
		/// <summary>Gives the object to a connection as its player; clientEnd is the host's own client end when the
		/// owner is the local client (which then has authority), else null.</summary>
		internal void SetOwner(NetworkConnection conn, short playerControllerId, NetworkConnection clientEnd)
		{
			bool hadAuthority = hasAuthority;
			toClient = conn;
			controllerId = playerControllerId;
			toServer = clientEnd;
			if (spawned && !hadAuthority && hasAuthority) Call(b => b.OnStartAuthority());
		}
		internal void SetLocalPlayer()
		{
			localPlayer = true;
			Call(b => b.OnStartLocalPlayer());
		}
		internal void SetNotLocalPlayer()
		{
			localPlayer = false;
			toServer = null;
			toClient = null;
			controllerId = -1;
		}
		internal void Reset()
		{
			id = 0;
			server = client = false;
			SetNotLocalPlayer();
		}
	}

	/// <summary>Scene objects with a NetworkIdentity: deactivated when their scene is built with no server running,
	/// spawned by the server (NetworkServer.SpawnObjects) when it starts or after a scene it loads.</summary>
	static class SceneObjects
	{
		static bool hooked;
		static uint nextSceneId = 1;

		internal static void Hook()
		{
			if (hooked) return;
			hooked = true;
			Engine.SceneBuilt += OnSceneBuilt;
		}

		static void OnSceneBuilt(string scene)
		{
			foreach (NetworkIdentity ni in Engine.LiveObjects().SelectMany(go => go.GetComponents<NetworkIdentity>()))
			{
				if (ni.sceneId != 0 || ni.spawned) continue;
				ni.sceneId = nextSceneId++;
				if (!NetworkServer.active) ni.gameObject.SetActive(false);
			}
			SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
		}

		/// <summary>After the scene's objects woke up, before they start: the server spawns them, then the manager
		/// finishes a scene change it asked for.</summary>
		static void OnSceneLoaded(SceneManagement.Scene scene, SceneManagement.LoadSceneMode mode)
		{
			if (NetworkServer.active) NetworkServer.SpawnObjects();
			NetworkManager manager = NetworkManager.singleton;
			if (manager != null) manager.FinishLoadScene(scene.name);
		}
	}
}
