/*
 * Reads transport statistics for the local client's connection through the Unity networking API,
 * returning 0 when running as a server or when the manager, client or connection is missing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkingTools {

	#region Ping

    public static int GetPing()
    {
        if (NetworkServer.active || NetworkManager.singleton == null || NetworkManager.singleton.client == null)
        {
            return 0;
        }
        var conn = NetworkManager.singleton.client.connection;
        if (conn == null)
        {
            return 0;
        }
        byte err;
        // Round-trip time for the connection's host and connection ids, in milliseconds.
        return NetworkTransport.GetCurrentRtt(conn.hostId, conn.connectionId, out err);
    }

    public static int GetLastPacketLostNumber()
    {
        if (NetworkServer.active || NetworkManager.singleton == null || NetworkManager.singleton.client == null)
        {
            return 0;
        }
        var conn = NetworkManager.singleton.client.connection;
        if (conn == null)
        {
            return 0;
        }
        byte err;
        return NetworkTransport.GetNetworkLostPacketNum(conn.hostId, conn.connectionId, out err);
    }

    #endregion
}
