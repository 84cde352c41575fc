/*
 * Returns the player to the multiplayer menu: it kills the scene transition, disconnects the lobby
 * network manager if one exists, then loads MultiplayerInterface.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

public class DisconnectButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Disconnect() {
		SceneTransition.Instance.KillTransition ();
		ExtendedNetworkLobbyManager myManager = (ExtendedNetworkLobbyManager)ExtendedNetworkLobbyManager.FindObjectOfType (typeof(ExtendedNetworkLobbyManager));
		if (myManager != null) {
			myManager.Disconnect ();
		}
		SceneManager.LoadScene ("MultiplayerInterface");
	}

}
