// Stand-in for the Unity engine: NetworkLobbyPlayer (a connection's lobby slot and whether it is ready to begin).
// It is kept across scenes and stays, active, as the lobby's record during the game.
using System;

namespace UnityEngine.Networking
{
	[DisallowMultipleComponent]
	public class NetworkLobbyPlayer : NetworkBehaviour
	{
		[NonSerialized] public byte slot;
		[NonSerialized] public bool readyToBegin;
		/// <summary>The connection and player id this lobby player was made for (kept while a game player stands in).</summary>
		[NonSerialized] internal NetworkConnection connection;
		[NonSerialized] internal short controllerId;

		public void SendReadyToBeginMessage() { SendReady(true); }
		public void SendNotReadyToBeginMessage() { SendReady(false); }

		/// <summary>The client tells the server; the server records it, the player hears OnClientReady, and the
		/// manager checks whether everyone is ready.</summary>
		void SendReady(bool value)
		{
			if (!NetworkClient.active || !NetworkServer.active) return;
			readyToBegin = value;
			OnClientReady(value);
			NetworkLobbyManager lobby = NetworkManager.singleton as NetworkLobbyManager;
			if (lobby != null) lobby.CheckReadyToBegin();
		}

		public virtual void OnClientReady(bool readyState) { }
		public virtual void OnClientEnterLobby() { }
		public virtual void OnClientExitLobby() { }
	}
}
