// The "Boot" scene: the data objects that live across scenes, then SceneLoader on to "MainMenu".
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds the boot scene's objects and exposes MainCamera and Art, which the lobby and main menu
/// builders reuse.
/// </summary>
public static class BootScene
{
	/// <summary>
	/// Creates the objects in a fixed order: camera, GameData, the sounds object, the music object,
	/// the master-server object, and last the SceneLoader, so every other boot object exists before
	/// the loader is added.
	/// </summary>
	public static void Build()
	{
		MainCamera();

		GameData data = new GameObject("GameData").AddComponent<GameData>();
		// One WeaponGameData per WeaponEnum value, in the enum's declared order; each value's name
		// picks its sprites, so a value X looks up "Art/holding_X" and "Art/icon_X".
		data.weaponGameDatas = Enum.GetValues(typeof(WeaponEnum)).Cast<WeaponEnum>()
			.Select(w => new WeaponGameData { name = w.ToString(), weaponType = w, clip = new AudioClip(), holding = Art("holding_" + w), icon = Art("icon_" + w) }).ToArray();
		data.powerupGameDatas = Enum.GetValues(typeof(PowerUpEnum)).Cast<PowerUpEnum>()
			.Select(p => new PowerupGameData { powerType = p, icon = Art("powerup_" + p) }).ToArray();
		// Cast<object> lets string concatenation turn each value into its name; index i of the
		// array follows the enum's declared order.
		data.specialisationSprites = Enum.GetValues(typeof(SpecializationEnum)).Cast<object>().Select(s => Art("specialisation_" + s)).ToArray();
		data.mapNames = new[] { "Entrepot" };
		data.cursorMain = new Texture2D(32, 32);
		Prefabs.Assign(data);

		GameObject sounds = new GameObject("SoundsData");
		sounds.AddComponent<SoundsData>();
		// Eight AudioSources named Source0 to Source7, parented under the sounds object so they
		// move with it.
		for (int i = 0; i < 8; i++) new GameObject("Source" + i).AddComponent<AudioSource>().transform.SetParent(sounds.transform);
		sounds.AddComponent<DontDestroyOnLoad>();

		MusicData music = new GameObject("MusicData").AddComponent<MusicData>();
		music.mixer = new AudioMixer();
		// Five AudioSources on the music object; music1 and music2 get one clip per source, so all
		// three arrays have length 5 and index i of a clip array lines up with source i.
		music.sources = Enumerable.Range(0, 5).Select(i => music.gameObject.AddComponent<AudioSource>()).ToArray();
		music.music1 = music.sources.Select(s => new AudioClip()).ToArray();
		music.music2 = music.sources.Select(s => new AudioClip()).ToArray();
		music.scratchAmbientSource = music.gameObject.AddComponent<AudioSource>();
		music.scratchMusicSource = music.gameObject.AddComponent<AudioSource>();
		music.realAmbientSource = music.gameObject.AddComponent<AudioSource>();
		music.ambientMusicSource = new[] { music.gameObject.AddComponent<AudioSource>() };
		music.winningScratch = new[] { new AudioClip() };
		music.losingScratch = new[] { new AudioClip() };
		music.randomScratch = new[] { new AudioClip() };
		music.gameObject.AddComponent<DontDestroyOnLoad>();

		GameObject master = new GameObject("PHPMasterServer");
		master.tag = "PHPMasterServer";
		master.AddComponent<PHPMasterServerConnect>();

		new GameObject("SceneLoader").AddComponent<SceneLoader>().loadSceneNameAtStart = "MainMenu";
	}

	/// <summary>The scene's camera, tagged "MainCamera", with the image effects the graphics option switches.</summary>
	public static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		// At z -10 the camera sits in front of objects at z 0; an orthographicSize of 6 is half
		// the view height, so 12 units show when it renders orthographically.
		go.transform.position = new Vector3(0, 0, -10);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographicSize = 6;
		go.AddComponent<BloomOptimized>();
		go.AddComponent<ContrastEnhance>();
		go.AddComponent<Tonemapping>();
		go.AddComponent<ColorCorrectionCurves>();
		go.AddComponent<VignetteAndChromaticAberration>();
		return camera;
	}

	/// <summary>
	/// Every sprite lookup of the scene builders goes through this "Art/" prefix.
	/// </summary>
	public static Sprite Art(string name) { return Resources.Load<Sprite>("Art/" + name); }
}
