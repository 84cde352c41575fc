/*
 * Shows the background content and the black overlay only while a menu scene is active. In those
 * scenes it keeps the menu music playing at the master volume; in any other scene it fades the
 * music out and stops it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackgroundUI : MonoBehaviour {

	public GameObject content;
	public GameObject black;

	public AudioSource menuMusic;

	void Start () {
	}
	
	void Update () {
		bool sceneIsMenu = SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name == "MultiplayerInterface" || SceneManager.GetActiveScene().name == "Lobby";
		content.SetActive(sceneIsMenu);
		black.SetActive(sceneIsMenu);

		if (sceneIsMenu)
		{
			if (!menuMusic.isPlaying)
				menuMusic.Play();

			menuMusic.volume = MusicData.INSTANCE.musicMasterVolume;
		}
		else
		{
			// Outside the menus the volume falls by 2 per second, so a volume of 1 reaches zero in
			// half a second. It is then clamped at zero and the music is stopped.
			menuMusic.volume -= Time.deltaTime * 2;
			menuMusic.volume = menuMusic.volume < 0f ? 0f : menuMusic.volume;

			if (menuMusic.volume <= 0f)
				menuMusic.Stop();
		}
	}
}
