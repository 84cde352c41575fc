/*
 * Wraps Unity's lobby manager so that hosting, joining and leaving each take one call, and passes
 * the engine's network callbacks on to settable delegates. Awake keeps a single instance alive
 * across scene loads and saves the configured lobby scene name. lobbyScene is put back only while
 * hosting or once a client has connected, and it is cleared again on client disconnect. A
 * successful server start launches UPnP port mapping through Open.Nat on a background thread, and
 * Disconnect later removes those mappings. Readiness is recomputed into everyoneIsReady every
 * frame and whenever a lobby client leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Open.Nat;

public class ExtendedNetworkLobbyManager : NetworkLobbyManager {

	/// <summary>
	/// Copied into networkPort by both LaunchClient and LaunchServer, so it must be set before
	/// either is called; the NAT mappings use the same number for the internal and external port.
	/// </summary>
	public int port = 7777;

	/// <summary>
	/// Reset to false by LaunchServer and set to true from a task continuation (not the main
	/// thread) after both UPnP mappings are created and listed; StopOpenNat does not reset it.
	/// </summary>
	public bool serverIsAccessible = false;
    /// <summary>
    /// Output of CheckPlayersReady; it is true only when every readiness rule there holds.
    /// </summary>
    public bool everyoneIsReady = false;

	/// <summary>
	/// Saved lobby scene name, copied back into lobbyScene when hosting starts or a client finishes
	/// connecting.
	/// </summary>
	private string memoLobbyScene;

	/// <summary>
	/// Holds whichever NAT thread started last, either discovery/mapping or mapping removal, so the
	/// next start or stop can abort it.
	/// </summary>
	private Thread threadNAT;
	private CancellationTokenSource ctsNAT;
	/// <summary>
	/// Router found by discovery; the removal thread needs it to delete mappings, and null means
	/// there is nothing to remove.
	/// </summary>
	private NatDevice deviceNAT;

	/// <summary>
	/// Addresses refused in OnServerConnect; emptied by every LaunchServer call.
	/// </summary>
	private List<string> bannedIps;

	/// <summary>
	/// Each delegate is optional and is invoked only when non-null, after the base handler has run.
	/// </summary>
	public Action OnClientConnectDelegate { get; set; }
	public Action OnClientDisconnectDelegate { get; set; }
	public Action<NetworkError> OnClientErrorDelegate { get; set; }

	public Action OnServerStartDelegate { get; set; }
	public Action OnServerStopDelegate { get; set; }
	public Action<NetworkError> OnServerErrorDelegate { get; set; }
	public Action OnServerClientConnectionDelegate { get; set; }
	public Action<NetworkConnection> OnServerClientDisconnectDelegate { get; set; }

    /// <summary>
    /// Invoked by OnLobbyServerSceneLoadedForPlayer with the lobby player and its matching game
    /// player, so it needs to be assigned on the server before the play scene loads.
    /// </summary>
    public Action<GameObject, GameObject> TransitionLobbyToGamePlayer { get; set; }

    void Awake(){
        // destroy already created ExtendedLobbyManager

        ExtendedNetworkLobbyManager[] managers = FindObjectsOfType(typeof(ExtendedNetworkLobbyManager)) as ExtendedNetworkLobbyManager[];
		// Any other manager still present, for example one carried over from an earlier scene, is
		// disconnected if active and then destroyed, so only this instance remains.
		foreach (ExtendedNetworkLobbyManager manager in managers) {
            if(manager == this){
                continue;

            }

			if(manager.isNetworkActive){
				manager.Disconnect();
			}
            Destroy(manager.gameObject);

        }

		DontDestroyOnLoad (this);
		// The name is kept aside and lobbyScene is cleared, so a fresh manager has no lobby scene
		// until LaunchServer or OnClientConnect restores it.
		memoLobbyScene = lobbyScene;
		lobbyScene = null;
		bannedIps = new List<string>();
	}

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Both checks run every frame, so everyoneIsReady tracks ready-flag and slot changes
		// without relying on events.
		CheckReadyToBegin ();
        CheckPlayersReady();
	}

	public void ChangeToPlayScene(){
		ServerChangeScene(playScene);
	}

	public bool LaunchClient(string ip){

		// The lobby scene stays cleared until OnClientConnect restores it.
		lobbyScene = null;
		networkPort = port;
		networkAddress = ip;
		// True only means a client object was created; the connection result arrives later through
		// OnClientConnect or OnClientError.
		return StartClient () != null;

	}

	/// <summary>
	/// Starts a host when localClient is true and a dedicated server otherwise. Port mapping starts
	/// only after a successful start, and the return value reports only that start.
	/// </summary>
	public bool LaunchServer(bool localClient){

		bannedIps.Clear();
		serverIsAccessible = false;
		lobbyScene = memoLobbyScene;
		networkPort = port;

		bool ret = false;
		if(localClient){
			ret = StartHost () != null;
		}
		else{
			ret = StartServer ();
		}
		
		if(ret){
			StartOpenNat();
		}

		return ret;
	}

	/// <summary>
	/// Cancels and aborts any discovery still running, then deletes the TCP and UDP mappings on a
	/// separate thread so the main thread does not wait on the router.
	/// </summary>
	public void StopOpenNat(){
		if (threadNAT != null && threadNAT.IsAlive) {
			if (ctsNAT != null) ctsNAT.Cancel ();
			threadNAT.Abort();
		}

		// With no discovered device there are no mappings to delete, so no removal thread is
		// started.
		if(deviceNAT == null){
			return;
		}

		threadNAT = new Thread(StopOpenNatThread);
		threadNAT.Start ();
	}

	private void StopOpenNatThread(){

		// Each Wait blocks only this worker thread. TCP is removed, then UDP, for the current
		// networkPort, which must still match the port that was mapped.
		deviceNAT.DeletePortMapAsync (new Mapping (Protocol.Tcp, networkPort, networkPort)).Wait ();
		deviceNAT.DeletePortMapAsync (new Mapping (Protocol.Udp, networkPort, networkPort)).Wait ();

		deviceNAT = null;
	}

	/// <summary>
	/// Any earlier discovery is cancelled, its thread aborted and the device forgotten, so a late
	/// result from an older discovery does not get reused.
	/// </summary>
	public void StartOpenNat(){

		if (threadNAT != null && threadNAT.IsAlive) {
			if (ctsNAT != null) ctsNAT.Cancel ();
			threadNAT.Abort();
		}
		deviceNAT = null;
		threadNAT = new Thread(StartOpenNatThread);
		threadNAT.Start ();

	}

	private void StartOpenNatThread(){

		var discoverer = new NatDiscoverer ();

		// ctsNAT is shared so that StartOpenNat and StopOpenNat can cancel this discovery;
		// CancelAfter ends the search after 3000 ms.
		var cts = ctsNAT = new CancellationTokenSource ();
		cts.CancelAfter (3000);

		var t = discoverer.DiscoverDeviceAsync (PortMapper.Upnp, cts);
		// Runs only when discovery succeeded. The chain asks for the external IP, maps TCP, then
		// UDP, then lists mappings, each step only once the one before succeeded;
		// serverIsAccessible turns true once that chain has run.
		t.ContinueWith (tt => {

			deviceNAT = tt.Result;

			deviceNAT.GetExternalIPAsync ().ContinueWith (task =>
				deviceNAT.CreatePortMapAsync (new Mapping (Protocol.Tcp, networkPort, networkPort, "Open.Nat - Dope TrashCanners (TCP)")), TaskContinuationOptions.OnlyOnRanToCompletion)
				.Unwrap ().ContinueWith (task =>
				deviceNAT.CreatePortMapAsync (new Mapping (Protocol.Udp, networkPort, networkPort, "Open.Nat - Dope TrashCanners (UDP)")), TaskContinuationOptions.OnlyOnRanToCompletion)
				.Unwrap ().ContinueWith (task =>
				deviceNAT.GetAllMappingsAsync(), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap()
				.ContinueWith (task => {
				serverIsAccessible = true;
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
		}, TaskContinuationOptions.OnlyOnRanToCompletion);
		try {
			// Only the discovery is awaited, so the thread ends once a device is found while the
			// mapping chain goes on in continuations. A failed, timed-out or cancelled discovery
			// arrives as an AggregateException and is swallowed, which leaves serverIsAccessible
			// false.
			t.Wait();
		}
		catch(AggregateException ex) {
			if(ex.InnerException is NatDeviceNotFoundException) {
			}
		}
			
	}

	void StartUDPListener(){

		var timeout = TimeSpan.FromSeconds(10);
		UdpClient client = null;
		try {		
			client = new UdpClient(networkPort);

			var ar = client.BeginReceive(null, null);
			ar.AsyncWaitHandle.WaitOne(timeout);
			if (ar.IsCompleted)
			{
				try
				{
					IPEndPoint endPoint = null;
					client.EndReceive(ar, ref endPoint);
					client.Send(new byte[] { 1 }, 1, endPoint);
				}
				catch (Exception)
				{
				}
			}
		}
		catch (Exception)
		{
			// die quietly
		}
		finally
		{
			if (client != null)
				client.Close();
		}
	}


	public void Disconnect(){
		// StopHost is used for any running server, whether or not a local client exists; otherwise
		// only the client is stopped.
		if(NetworkServer.active){ // is this server running?
			StopHost();
		}
		else{ // it doestn't mean is somewhere connecting
			StopClient();
		}

		// Mappings are removed in both cases; StopOpenNat returns at once when no device was
		// found.
		StopOpenNat ();
	}

	public override void OnStartServer(){
		base.OnStartServer ();

		// The component on the object tagged PHPMasterServer is registered when the server starts
		// and unregistered on stop or error.
		var phpserver = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
		if( phpserver != null){
			phpserver.Register ();
		}

		if(OnServerStartDelegate != null){
			OnServerStartDelegate();
		}
	}

	public override void OnStopServer(){
		base.OnStopServer ();

		var phpserver = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
		if(phpserver != null){
			phpserver.Unregister ();
		}

		if(OnServerStopDelegate != null){
			OnServerStopDelegate();
		}
	}

	/// <summary>
	/// A server error also unregisters, like OnStopServer, before the error code is passed on as a
	/// NetworkError.
	/// </summary>
	public override void OnServerError(NetworkConnection conn, int errorCode) {
		base.OnServerError (conn, errorCode);

		var phpserver = GameObject.FindGameObjectWithTag ("PHPMasterServer").GetComponent<PHPMasterServerConnect> ();
		if(phpserver != null){
			phpserver.Unregister ();
		}

		if(OnServerErrorDelegate != null){
			OnServerErrorDelegate((NetworkError)errorCode);
		}
	}

	/// <summary>
	/// A banned address is dropped before the base handler runs, so neither the lobby logic nor the
	/// connection delegate ever sees it.
	/// </summary>
	public override void OnServerConnect(NetworkConnection conn){

		// look if ip is banned
		if(bannedIps.Contains(conn.address)){
			conn.Disconnect();
			return;
		}

		base.OnServerConnect (conn);

		if(OnServerClientConnectionDelegate != null){
			OnServerClientConnectionDelegate();
		}
	}

	public override void OnServerDisconnect(NetworkConnection conn){
		base.OnServerDisconnect (conn);

		if(OnServerClientDisconnectDelegate != null){
			OnServerClientDisconnectDelegate(conn);
		}
	}

	public override void OnLobbyServerConnect(NetworkConnection conn){
		base.OnLobbyServerConnect (conn);
	}

	public override void OnLobbyServerDisconnect(NetworkConnection conn){
		base.OnLobbyServerDisconnect (conn);

		GameObject[] lobbyPlayers = GameObject.FindGameObjectsWithTag("LobbyPlayer");
		// A leaving client clears the ready flag of every remaining lobby player, so all of them
		// must ready up again; readiness is then recomputed at once rather than on the next frame.
		foreach(GameObject lobbyPlayer in lobbyPlayers){
			lobbyPlayer.GetComponent<NetworkLobbyPlayer>().readyToBegin = false;
		}

		CheckReadyToBegin ();
        CheckPlayersReady();
    }

	public override void OnClientConnect (NetworkConnection conn){

		base.OnClientConnect (conn);

		if(OnClientConnectDelegate != null){
			OnClientConnectDelegate();
		}
		// The lobby scene name is restored only after a successful connection and is cleared again
		// at the start of OnClientDisconnect.
		lobbyScene = memoLobbyScene;
	}

	public override void OnClientDisconnect(NetworkConnection conn){
		lobbyScene = null;
		base.OnClientDisconnect (conn);

		if(OnClientDisconnectDelegate != null){
			OnClientDisconnectDelegate();
		}
	}

	public override void OnClientError(NetworkConnection conn, int errorCode){
		base.OnClientError (conn, errorCode);

		if(OnClientErrorDelegate != null){
			OnClientErrorDelegate((NetworkError)errorCode);
		}
	}

	public override void OnClientSceneChanged (NetworkConnection conn)
	{
		// Always become ready again before every scene change, just to be safe.
		if (!ClientScene.ready)
			ClientScene.Ready (conn);

		// A player is requested when there are no local players, or when none of the existing
		// controllers still has a game object. For example, one controller whose object was
		// destroyed by the scene change leaves foundPlayer false, so AddPlayer(0) runs.
		bool addPlayer = (ClientScene.localPlayers.Count == 0);
		bool foundPlayer = false;
		foreach (var playerController in ClientScene.localPlayers)
		{
			if (playerController.gameObject != null)
			{
				foundPlayer = true;
				break;
			}
		}
		if (!foundPlayer) {
			// Still no localPlayer? then add one
			addPlayer = true;
		}

		if(addPlayer){
			ClientScene.AddPlayer((short)0);
		}
	}

    // sub-scene -> game-scene
    public override bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer){

        // Hands each lobby/game player pair to the delegate and always returns true.
        TransitionLobbyToGamePlayer(lobbyPlayer, gamePlayer);
        return true;
    }

    public override void OnLobbyServerPlayersReady(){
        // There is no base call here; readiness is only recomputed, and the game scene is loaded
        // only through ChangeToPlayScene.
        CheckPlayersReady();
    }

    /// <summary>
    /// Sets everyoneIsReady true only when every tagged lobby player is ready, GameState exists, at
    /// least two slots are occupied, those slots cover at least two teams, and at least one lobby
    /// player exists. For example, three occupied slots all on team 0 give teams.Count 1, so the
    /// result is false.
    /// </summary>
    private void CheckPlayersReady(){
        GameObject[] lobbyPlayers = GameObject.FindGameObjectsWithTag("LobbyPlayer");
        foreach(GameObject lobbyPlayer in lobbyPlayers){
            if( ! lobbyPlayer.GetComponent<NetworkLobbyPlayer>().readyToBegin){
                everyoneIsReady = false;
                return;
            }
        }

        int slotnum = 0;
		List<int> teams = new List<int>();
        if(GameState.INSTANCE == null){
            everyoneIsReady = false;
            return;
        }

        var states = GameState.INSTANCE.GetSlotStates();
        for(int i = 0; i < states.Count; i++){
            bool isOccupied = GameState.INSTANCE.isSlotOccupied(i);
            slotnum += (isOccupied ? 1 : 0);

            var team = GameState.INSTANCE.GetSlotTeam(i);
			if(isOccupied && ! teams.Contains(team)){
				teams.Add(team);
			}
        }


        if(slotnum < 2 || teams.Count < 2){
            everyoneIsReady = false;
            return;
        }

        everyoneIsReady = (lobbyPlayers.Count() > 0);
    }

	/// <summary>
	/// Duplicates are allowed. The ban applies only to later connections, and the list lasts until
	/// the next LaunchServer.
	/// </summary>
	public void AddBannedIp(string ip){
		bannedIps.Add (ip);
	}

}
