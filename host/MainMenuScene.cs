// The "MainMenu" scene: the name field and Play, the options (volumes, graphics), Quit.
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene
{
	public static void Build()
	{
		BootScene.MainCamera();
		Transform canvas = Ui.Node("Canvas", null, typeof(Canvas)).transform;

		MenuPrincipal menu = Ui.Node("MenuPrincipal", canvas).AddComponent<MenuPrincipal>();
		// Every edit of the name field calls UpdatePlayButton.
		Ui.Input("PlayerNameInput", canvas, menu, "UpdatePlayButton");
		// Play calls GoToMultiplayer with true.
		menu.playButton = Ui.Button("PlayButton", canvas, menu, "GoToMultiplayer", true);
		Ui.Button("QuitButton", canvas, menu, "QuitApplication");
		menu.popup = Ui.Node("Popup", canvas);
		menu.playernamePopup = Ui.Node("PlayerNamePopup", menu.popup.transform);
		Ui.Label("PlayerNamePopupText", menu.playernamePopup.transform, "Enter a player name first");
		// Close calls SetActive(false) directly on the popup object, with no menu method involved.
		Ui.Button("PopupClose", menu.popup.transform, menu.popup, "SetActive", false);
		// Both popups start hidden; the player-name popup is a child of the general popup.
		menu.popup.SetActive(false);
		menu.playernamePopup.SetActive(false);

		MenuOption options = Ui.Node("Options", canvas).AddComponent<MenuOption>();
		options.sfxSlider = Ui.Slider("SFXSlider", options.transform, options, "SetSFXVolume");
		options.sfxHandle = Ui.Node("SFXHandle", options.sfxSlider.transform).AddComponent<Image>();
		// For both sprite pairs, index 0 is the "on" sprite and index 1 the "off" sprite.
		options.sfxSprites = new[] { BootScene.Art("sound_on"), BootScene.Art("sound_off") };
		options.musicSlider = Ui.Slider("MusicSlider", options.transform, options, "SetMusicVolume");
		options.musicHandle = Ui.Node("MusicHandle", options.musicSlider.transform).AddComponent<Image>();
		options.musicSprites = new[] { BootScene.Art("music_on"), BootScene.Art("music_off") };
		options.graphicButton = Ui.Button("GraphicButton", options.transform, null, null);
		// The button passes itself as the argument to SwitchGraphicQuality.
		options.graphicButton.onClick.AddPersistentListener(options, "SwitchGraphicQuality", options.graphicButton);
		Ui.Node("Off", options.graphicButton.transform).AddComponent<Image>();
		Text graphicLabel = Ui.Label("GraphicText", options.transform);
		graphicLabel.gameObject.AddComponent<Outline>();
		options.graphicText = graphicLabel.gameObject.AddComponent<DelayedDataText>();
		// The graphics label uses dataType 0 to pick the value it shows.
		options.graphicText.dataType = 0;
	}
}
