using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// HTTP client of the master server that lists public lobbies. Lives on the object tagged
/// "PHPMasterServer" and is kept across scenes.
///
/// Protocol (masterServerUrl ends with '/'; every answer is plain text, HTTP 200 on success):
///   POST {url}register   form: gameName, port, connectedPlayers, playerLimit[, serverId]
///                        -> the server id as a decimal integer. Without serverId a new entry is
///                        made; with a known serverId that entry is refreshed. The address stored
///                        is the request's source address. The host re-posts every refreshDelay
///                        seconds, so the master may drop entries not refreshed for a while.
///   POST {url}unregister form: serverId  -> "OK" (the entry is removed)
///   GET  {url}list       -> one server a line: serverId|ip|port|connectedPlayers|playerLimit|gameName
///                        (gameName last, so it may itself hold '|'); an empty body is no server.
/// </summary>
public class PHPMasterServerConnect : MonoBehaviour {

	private static PHPMasterServerConnect instance;

	public string masterServerUrl = "http://masterserver.example/";
	public int maxRegisterAttempts = 3;			// Failed attempts in a row before giving up
	public float retryDelay = 5f;				// Seconds between failed registration attempts
	public float refreshDelay = 30f;			// Seconds between two refreshes of a registered entry

	public string GameName { get; set; }		// Lobby name sent to the master server
	public bool PrivateMode { get; set; }		// A private lobby is never registered
	public int LastConnectedServerId { get; set; }	// -1 for a typed address
	public List<int> bannedServerIds = new List<int>();	// Hidden from the server list

	public bool IsRegistered { get; private set; }
	public bool RegistrationLooping { get; private set; }

	private int serverId = -1;
	private Coroutine registration;

	void Awake () {
		// The first connector survives scene loads; a copy from a later scene removes itself.
		if (instance != null && instance != this) {
			Destroy (this.gameObject);
			return;
		}
		instance = this;
		GameName = string.Empty;
		LastConnectedServerId = -1;
		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// Starts (or restarts) the registration loop, unless the lobby is private.
	/// </summary>
	public void Register () {
		if (PrivateMode) {
			return;
		}
		if (registration != null) {
			StopCoroutine (registration);
		}
		RegistrationLooping = true;
		registration = StartCoroutine (RegistrationLoop ());
	}

	/// <summary>
	/// Stops the loop and removes the entry from the master server if it was registered.
	/// </summary>
	public void Unregister () {
		if (registration != null) {
			StopCoroutine (registration);
			registration = null;
		}
		RegistrationLooping = false;

		if (IsRegistered) {
			IsRegistered = false;
			StartCoroutine (UnregisterCoroutine (serverId));
		}
		serverId = -1;
	}

	/// <summary>
	/// Registers, then refreshes the entry every refreshDelay seconds. After maxRegisterAttempts
	/// failures in a row the loop ends and the lobby shows the failure.
	/// </summary>
	private IEnumerator RegistrationLoop () {
		// Lets GameState set the lobby name first.
		yield return new WaitForEndOfFrame ();
		int failures = 0;
		while (RegistrationLooping) {
			ExtendedNetworkLobbyManager networkManager = (ExtendedNetworkLobbyManager)ExtendedNetworkLobbyManager.FindObjectOfType (typeof(ExtendedNetworkLobbyManager));
			int playerLimit = (GameState.INSTANCE != null && GameState.INSTANCE.AreSlotsAccessible ()) ? GameState.INSTANCE.GetMaxPlayers () : (networkManager != null ? networkManager.maxPlayers : 4);

			WWWForm form = new WWWForm ();
			form.AddField ("gameName", GameName ?? string.Empty);
			form.AddField ("port", (networkManager != null ? networkManager.port : 7777).ToString ());
			form.AddField ("connectedPlayers", GameObject.FindGameObjectsWithTag ("LobbyPlayer").Length.ToString ());
			form.AddField ("playerLimit", playerLimit.ToString ());
			if (serverId >= 0) {
				form.AddField ("serverId", serverId.ToString ());
			}

			using (UnityWebRequest uwr = UnityWebRequest.Post (masterServerUrl + "register", form)) {
				uwr.useHttpContinue = false;
				yield return uwr.Send ();

				int id;
				if (!uwr.isError && uwr.responseCode == 200 && int.TryParse (uwr.downloadHandler.text.Trim (), out id)) {
					serverId = id;
					IsRegistered = true;
					failures = 0;
				} else {
					failures++;
					Debug.LogWarning ("Master server registration failed: " + (uwr.isError ? uwr.error : uwr.responseCode.ToString ()));
					if (failures >= maxRegisterAttempts) {
						IsRegistered = false;
						RegistrationLooping = false;
						registration = null;
						yield break;
					}
				}
			}

			yield return new WaitForSeconds (IsRegistered ? refreshDelay : retryDelay);
		}
	}

	private IEnumerator UnregisterCoroutine (int id) {
		WWWForm form = new WWWForm ();
		form.AddField ("serverId", id.ToString ());
		using (UnityWebRequest uwr = UnityWebRequest.Post (masterServerUrl + "unregister", form)) {
			uwr.useHttpContinue = false;
			yield return uwr.Send ();
			if (uwr.isError || uwr.responseCode != 200) {
				Debug.LogWarning ("Master server unregistration failed: " + (uwr.isError ? uwr.error : uwr.responseCode.ToString ()));
			}
		}
	}

	/// <summary>
	/// Asks the master server for the lobbies and gives them to the callback, banned ids left out;
	/// on a failure the callback gets an empty list.
	/// </summary>
	public void RefreshServerList (Action<List<HostInfo>> callback) {
		StartCoroutine (RefreshServerListCoroutine (callback));
	}

	private IEnumerator RefreshServerListCoroutine (Action<List<HostInfo>> callback) {
		List<HostInfo> hosts = new List<HostInfo> ();
		using (UnityWebRequest uwr = new UnityWebRequest (masterServerUrl + "list")) {
			uwr.useHttpContinue = false;
			uwr.downloadHandler = new DownloadHandlerBuffer ();
			yield return uwr.Send ();

			if (uwr.isError || uwr.responseCode != 200) {
				Debug.LogWarning ("Master server list failed: " + (uwr.isError ? uwr.error : uwr.responseCode.ToString ()));
			} else {
				foreach (string line in uwr.downloadHandler.text.Split ('\n')) {
					HostInfo host = ParseHost (line.Trim ('\r'));
					if (host != null && !bannedServerIds.Contains (host.serverId)) {
						hosts.Add (host);
					}
				}
			}
		}
		callback (hosts);
	}

	/// <summary>
	/// Null for an empty or malformed line.
	/// </summary>
	private static HostInfo ParseHost (string line) {
		string[] fields = line.Split (new char[] { '|' }, 6);
		HostInfo host = new HostInfo ();
		if (fields.Length < 6
			|| !int.TryParse (fields[0], out host.serverId)
			|| !int.TryParse (fields[2], out host.port)
			|| !int.TryParse (fields[3], out host.connectedPlayers)
			|| !int.TryParse (fields[4], out host.playerLimit)) {
			return null;
		}
		host.ip = fields[1].Trim ();
		host.gameName = fields[5];
		return host;
	}

}
