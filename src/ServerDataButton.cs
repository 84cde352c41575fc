using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the server list in the multiplayer menu; a click joins that server through the
/// ConnectionInterface that created the row.
/// </summary>
public class ServerDataButton : MonoBehaviour {

	public int serverId;				// Master server id (banned on a connection timeout)
	public string serverName;
	public string ip;
	public int port;
	public ConnectionInterface ConnectionInterface { get; set; }

	[Header("UI")]
	public Text serverNameText;
	public Text playersText;
	public Text pingText;

	/// <summary>
	/// The row wires its own Button, so the prefab needs no click listener.
	/// </summary>
	void Start () {
		Button button = GetComponent<Button> ();
		if (button != null) {
			button.onClick.AddListener (Join);
		}
	}

	public void UpdateButtonContent(HostInfo data, int ping) {
		serverNameText.text = data.gameName;
		playersText.text = data.connectedPlayers + "/" + data.playerLimit;
		pingText.text = ping + " ms";
	}

	public void Join() {
		if (ConnectionInterface != null) {
			ConnectionInterface.LaunchClient (this);
		}
	}

}
