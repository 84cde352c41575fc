/*
 * Shows a persistent error popup after a lost connection and sends the player back to the
 * multiplayer scene. Awake publishes the instance and keeps it across scene loads; while isOpen is
 * set, Update keeps hiding any lobby interface, and BackToConnectionPage disconnects, loads the
 * scene, clears SINGLETON and destroys the object.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ConnectionErrorPopup : MonoBehaviour {
	public			static ConnectionErrorPopup	SINGLETON;

	public			GameObject			background;
	public			GameObject			popup;
	public			Text				titre;
	public			Text				message;

	private			bool				isOpen;
		
	private void Awake () {
		ConnectionErrorPopup.SINGLETON = this;
		DontDestroyOnLoad (this.gameObject);
	}

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		if (this.isOpen && GameObject.FindObjectOfType<LobbyInterface>() != null) {
			GameObject.FindObjectOfType<LobbyInterface>().gameObject.SetActive(false);
		}
	}

	public void Open(string titre, string message) {
		// A second Open while the popup is shown is ignored, so the first title and message stay.
		if (this.isOpen) {
			return;
		}

		this.isOpen = true;

		if (SceneTransition.Instance != null) {
			// Reading Instance creates the transition object if none exists; the tiny delay makes
			// the slide-out finish in about one fixed step.
			SceneTransition.Instance.StopTransition(0.001f);
		}
		if (this.GetComponent<NetworkLobbyPlayer>() != null) {
			this.GetComponent<NetworkLobbyPlayer>().SendNotReadyToBeginMessage();
		}

		this.background.SetActive(true);
		this.popup.SetActive(true);
		
		this.titre.text = titre.ToUpper();
		this.message.text = message;
	}

	public void BackToConnectionPage() {
		this.isOpen = false;
		ExtendedNetworkLobbyManager networkLobby = GameObject.FindObjectOfType<ExtendedNetworkLobbyManager>();
		if (networkLobby != null) {
			networkLobby.Disconnect();
		}
		
		UnityEngine.SceneManagement.SceneManager.LoadScene("MultiplayerInterface");

		ConnectionErrorPopup.SINGLETON = null;
		Destroy(this.gameObject);
	}
}
