// Stand-in for the Unity engine: NetworkConnection, PlayerController, NetworkError, ConnectionConfig, NetworkTransport.
// The only live link is the host's own: its server end and its local-client end.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public enum NetworkError
	{
		Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong,
		WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError
	}

	public class ConnectionConfig
	{
		/// <summary>Milliseconds between two connection requests; a client gives up after 10 unanswered ones.</summary>
		public uint ConnectTimeout = 2000;
	}

	public class PlayerController
	{
		public short playerControllerId = -1;
		public GameObject gameObject;
		internal PlayerController(GameObject go, short playerControllerId) { gameObject = go; this.playerControllerId = playerControllerId; }
	}

	public class NetworkConnection
	{
		public int hostId = -1;
		public int connectionId;
		public string address;
		public bool isReady;
		public NetworkError lastError;
		/// <summary>True while the link is up; the host's local link is up from StartHost until it stops.</summary>
		public bool isConnected;
		public readonly List<PlayerController> playerControllers = new List<PlayerController>();
		/// <summary>The other end of the host's local link (server end to client end and back).</summary>
		internal NetworkConnection peer;
		internal bool serverSide;

		internal NetworkConnection(string address, int hostId, int connectionId, bool serverSide)
		{
			this.address = address;
			this.hostId = hostId;
			this.connectionId = connectionId;
			this.serverSide = serverSide;
		}

		internal PlayerController GetPlayer(short playerControllerId) { return playerControllers.Find(p => p.playerControllerId == playerControllerId); }

		/// <summary>Closes the link: the server drops the connection (OnServerDisconnect) and the client loses it
		/// (OnClientDisconnect), whichever end is closed.</summary>
		public void Disconnect()
		{
			NetworkConnection serverEnd = serverSide ? this : peer, clientEnd = serverSide ? peer : this;
			if (serverEnd != null && serverEnd.isConnected) NetworkServer.Disconnected(serverEnd);
			if (clientEnd != null && clientEnd.isConnected) NetworkClient.Disconnected(clientEnd);
		}
	}

	/// <summary>Transport queries. No transport connection exists in this stand-in (the host's link is local and a
	/// remote client never connects), so the per-connection ones answer WrongConnection and zero.</summary>
	public static class NetworkTransport
	{
		/// <summary>Milliseconds of simulated time since the player started.</summary>
		public static int GetNetworkTimestamp() { return (int)(Time.realtimeSinceStartup * 1000f); }
		public static int GetRemoteDelayTimeMS(int hostId, int connectionId, int remoteTime, out byte error) { return NoConnection(out error); }
		public static int GetCurrentRtt(int hostId, int connectionId, out byte error) { return NoConnection(out error); }
		public static int GetNetworkLostPacketNum(int hostId, int connectionId, out byte error) { return NoConnection(out error); }
		static int NoConnection(out byte error) { error = (byte)NetworkError.WrongConnection; return 0; }
	}
}
