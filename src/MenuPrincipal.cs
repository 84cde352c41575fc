using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuPrincipal : MonoBehaviour {

	[Header("Global")]
	public GameObject	popup;
	public GameObject 	playernamePopup;
	public Button		playButton;

	void Start() {
	}

	void Update() {
	}

	/// <summary>
	/// The name is stored on every edit, so an empty name is also saved and blocks GoToMultiplayer.
	/// </summary>
	public void UpdatePlayButton(string text) {
		this.playButton.interactable = !string.IsNullOrEmpty(text);
		GameData.SINGLETON.CurrentSave.playerName = text;
	}

	// Play only if the player name is registred
	public void GoToMultiplayer (bool saveData) {
		string targetScene = "MultiplayerInterface";

		if (string.IsNullOrEmpty(GameData.SINGLETON.CurrentSave.playerName)) {
			// Player name is not registred, can't go to the play list

			SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);

			this.popup.SetActive(true);
			this.playernamePopup.SetActive(true);
			
			return;
		}

		SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.FORWARD);

		// Saving happens before the scene load, so the name lasts even if the next scene fails.
		if (saveData == true)
			GameData.SINGLETON.Save();
		
		SceneManager.LoadScene(targetScene);
	}

	// Change the scene to the given one
	public void DirectChangeScene(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}

	// Quit Application
	public void QuitApplication() {
		SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.BACK);

		Application.Quit();
	}
}
