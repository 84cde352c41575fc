/*
 * Drives the options menu: sound sliders write straight into the shared volume settings, Update
 * refreshes the quality button and the sound handle icons each frame, and the graphics button
 * toggles quality and hands a label to a DelayedDataText to flash.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOption : MonoBehaviour {

	[Header("Sound")]
	public Slider sfxSlider;
	public Image sfxHandle;
	public Sprite[] sfxSprites;
	public Slider musicSlider;
	public Image musicHandle;
	public Sprite[] musicSprites;

	[Header("Graphic")]
	public Button graphicButton;
	public DelayedDataText graphicText;


	// Game panel

	[Header("Game")]
	public GameObject disconnectPanel;

	void Start() {
		this.sfxSlider.value = SoundsData.INSTANCE.soundMasterVolume;
		this.musicSlider.value = MusicData.INSTANCE.musicMasterVolume;
	}

	void Update() {
		this.RefreshOptionsButton();

		// Volumes at or below 0.01 show the second sprite, so each sprite array needs at least two
		// entries.
		this.sfxHandle.sprite = (SoundsData.INSTANCE.soundMasterVolume > 0.01f) ? sfxSprites[0] : sfxSprites[1];
		this.musicHandle.sprite = (MusicData.INSTANCE.musicMasterVolume > 0.01f) ? musicSprites[0] : musicSprites[1];
	}

	public void SetSFXVolume(float value) {
		SoundsData.INSTANCE.soundMasterVolume = value;
	}

	public void SetMusicVolume(float value) {
		MusicData.INSTANCE.musicMasterVolume = value;
	}

	public void SwitchGraphicQuality(Button button) {
		// Passing false lets UpdateLights apply its range and ambient shift, unlike a level load
		// on high quality.
		GameOptions.SetGraphicQuality(!GameOptions.IsGraphicHighQuality, false);

		if (this.graphicText != null)
			this.graphicText.Text = GameOptions.IsGraphicHighQuality ? "HIGH\nQUALITY\n" : "LOW\nQUALITY\n";
	}

	public void RefreshOptionsButton() {
		this.graphicButton.transform.FindChild("Off").GetComponent<Image>().enabled = !GameOptions.IsGraphicHighQuality;
	}

	public void MenuDisconnectPopup(bool open) {
		if (this.disconnectPanel == null) {
			return;
		}

		SoundsData.INSTANCE.PlayMenuSound(SoundsMenu_Enum.SWITCH);

		this.disconnectPanel.SetActive(open);
	}
}
