// The "Game" scene's match objects (the map is MapSetup's): the server's S_GameManager "Server_GameManager", the camera
// that follows the gladiator, and C_GameManager with the HUD it drives and the widgets that read the local player
// (radar, blood screen, heat cursor, messages, HP, dashes, power-ups, ping, time left, death, end and Esc screens).
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MatchSetup
{
	/// <summary>The sliced sheet of the HUD's digits and colours (placeholder art; ids as the widgets count them).</summary>
	const string UiSheet = "Sprites/UI/interface";

	public static void Build()
	{
		Camera camera = BootScene.MainCamera();
		CameraPlayer follow = camera.gameObject.AddComponent<CameraPlayer>();
		follow.useBounds = true;

		Transform canvas = Ui.Node("Canvas", null, typeof(Canvas)).transform;
		C_GameManager game = Ui.Node("C_GameManager", canvas).AddComponent<C_GameManager>();
		game.gameObject.AddComponent<AudioSource>().playOnAwake = false;
		game.uiTileset = UiSheet;
		game.cam = follow;
		game.cursorCrosshair = new Texture2D(32, 32);
		game.cursorSuperCrosshair = new Texture2D(32, 32);
		game.cursorOverloadCrosshair = new Texture2D(32, 32);
		game.winSound = new AudioClip();
		game.loseSound = new AudioClip();
		GameUI skills = Ui.Node("GameUI", canvas).AddComponent<GameUI>();

		PlayerInterface(game, canvas);
		game.ennemyHP = Ui.Node("EnnemyHP", canvas);
		game.pingText = Ui.Node("Ping", canvas);
		foreach (string digit in new[] { "100", "10", "1" }) Digit(digit, game.pingText.transform);
		Ui.Node("!", game.pingText.transform, typeof(Image));
		game.startTimer = Ui.Label("StartTimer", canvas);
		game.LastSeconds = Ui.Label("LastSeconds", canvas);

		RadarUI radar = Ui.Node("Radar", canvas, typeof(Image)).AddComponent<RadarUI>();
		((RectTransform)radar.transform).sizeDelta = new Vector2(200, 200);
		radar.direction = Ui.Node("RadarDirection", radar.transform).AddComponent<Image>();
		radar.enemySprite = BootScene.Art("radar_enemy");
		radar.powerupSprite = BootScene.Art("radar_powerup");
		radar.prefab = Engine.BuildPrefab("RadarElement", go => go.AddComponent<Image>()).AddComponent<RadarElement>();

		GameMessage messages = Ui.Node("GameMessage", canvas).AddComponent<GameMessage>();
		messages.systemMessage = Ui.Label("SystemMessage", messages.transform);
		messages.scoreMessages = new GameMessage.ScoreMessage[4];
		for (int i = 0; i < 4; i++) messages.scoreMessages[i] = new GameMessage.ScoreMessage { label = Ui.Label("KillFeed" + i, messages.transform) };

		ArmeChauffeUI heat = Ui.Node("HeatCursor", canvas, typeof(Image)).AddComponent<ArmeChauffeUI>();
		heat.sprites = Sheet("chauffe_", 8);
		heat.spritesCooldown = Sheet("chauffe_cooldown_", 8);
		heat.freqs = new[] { 0f, 0f, 0f, 0f, 0.5f, 0.25f, 0.125f };
		heat.hit = Ui.Node("HitMarker", heat.transform).AddComponent<Image>();

		DeadScreens(game, canvas, skills);
		EndScreen(game, canvas);

		game.ModalTutorial = Ui.Node("ModalTutorial", canvas);
		Ui.Label("Text", game.ModalTutorial.transform);
		Ui.Node("OK", game.ModalTutorial.transform, typeof(Image));

		game.menuScreen = Ui.Node("MenuScreen", canvas);
		Ui.Button("MenuResume", game.menuScreen.transform, game, "MenuPopup", false);
		Ui.Button("MenuDisconnect", game.menuScreen.transform, game, "Disconnect");
		game.menuScreen.SetActive(false);

		// The hurt flash fades faster while the death screen shows.
		BloodScreen blood = Ui.Node("BloodScreen", canvas).AddComponent<BloodScreen>();
		blood.gameObject.AddComponent<Image>().color = new Color(1, 0, 0, 0);
		blood.deadScreen = game.deadScreen;

		// Last, so the HUD reads a gladiator it spawns from the next frame on, once the gladiator has started.
		S_GameManager server = new GameObject("Server_GameManager").AddComponent<S_GameManager>();
		server.gladiatorPrefab = GamePrefabs.Gladiator;
		server.botPrefab = GamePrefabs.Bot;
	}

	/// <summary>The widgets shown while the local gladiator plays: HP, dashes, avatar, colour, power-ups, time left,
	/// secondary weapon, invincibility border.</summary>
	static void PlayerInterface(C_GameManager game, Transform canvas)
	{
		game.playerInterface = Ui.Node("PlayerInterface", canvas);
		Transform hud = game.playerInterface.transform;

		PlayerInterfaceHP hp = Ui.Node("HP", hud, typeof(Image)).AddComponent<PlayerInterfaceHP>();
		hp.freqs = new[] { 0f, 0f, 0.5f, 0.25f };
		hp.white = BootScene.Art("hp_white");

		// One bar per maximum: the bar for n charges is child n - 2, with "Dash1".."Dashn".
		PlayerInterfaceDash dash = Ui.Node("Dash", hud).AddComponent<PlayerInterfaceDash>();
		for (int max = 2; max <= 6; max++)
		{
			Transform bar = Ui.Node("DashBar" + max, dash.transform).transform;
			for (int i = 1; i <= max; i++)
			{
				Transform charge = Ui.Node("Dash" + i, bar).transform;
				Ui.Node("On", charge, typeof(Image));
				Ui.Node("Effect", charge, typeof(Image));
			}
		}

		Ui.Node("Avatar", hud, typeof(Image)).AddComponent<PlayerInterfaceAvatar>();
		Ui.Node("Color", hud, typeof(Image)).AddComponent<PlayerInterfaceColor>().spriteIdBase = 60;
		PowerUp("Powerup", hud, false);
		PowerUp("Ultimate", hud, true);

		game.TimeLeft = Ui.Node("TimeLeft", hud);
		foreach (string digit in new[] { "Minute", "Seconde10", "Seconde1" }) Digit(digit, game.TimeLeft.transform);

		game.SecondaryWeapon = Ui.Node("SecondaryWeapon", hud);
		Digit("10", game.SecondaryWeapon.transform);
		Digit("1", game.SecondaryWeapon.transform);
		Ui.Node("Value", game.SecondaryWeapon.transform, typeof(Image));
		Ui.Node("Weapon", game.SecondaryWeapon.transform, typeof(Image));

		game.InviBorder = Ui.Node("InviBorder", hud);
		foreach (string side in new[] { "Top", "Bottom", "Left", "Right" }) Ui.Node("InviBorder" + side, game.InviBorder.transform, typeof(Image));
	}

	static void PowerUp(string name, Transform parent, bool ultimate)
	{
		PlayerInterfacePowerup widget = Ui.Node(name, parent).AddComponent<PlayerInterfacePowerup>();
		widget.isUltimateType = ultimate;
		widget.background = Ui.Node("Background", widget.transform).AddComponent<Image>();
		widget.fill = Ui.Node("Fill", widget.transform).AddComponent<Image>();
		widget.icon = Ui.Node("Icon", widget.transform).AddComponent<Image>();
	}

	/// <summary>A digit drawn from the HUD sheet in the local team's colour.</summary>
	static void Digit(string name, Transform parent)
	{
		PlayerInterfaceNumberColor digit = Ui.Node(name, parent, typeof(Image)).AddComponent<PlayerInterfaceNumberColor>();
		digit.spriteIdBaseByDigit = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		digit.spriteIdDecal = 10;
	}

	static Sprite[] Sheet(string prefix, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) sprites[i] = BootScene.Art(prefix + i);
		return sprites;
	}

	/// <summary>Death: the screen, its text, the skill choice (left or right, GameUI.SelectSkill), the respawn
	/// countdown, the spectating note; the list of skills taken.</summary>
	static void DeadScreens(C_GameManager game, Transform canvas, GameUI skills)
	{
		game.deadScreen = Ui.Node("DeadScreen", canvas, typeof(Image));
		game.deadScreen.SetActive(false);
		game.deadText = Ui.Node("DeadTextPanel", canvas);
		Ui.Label("DeadText", game.deadText.transform);
		game.deadText.SetActive(false);

		game.skillPopup = Ui.Node("SkillPopup", canvas);
		Transform content = Ui.Node("Content", game.skillPopup.transform).transform;
		SkillChoice("LeftPart", content, skills, 1);
		SkillChoice("RightPart", content, skills, 2);
		game.skillPopup.SetActive(false);

		game.waitingPopup = Ui.Node("WaitingPopup", canvas);
		Ui.Label("TextRespawn", Ui.Node("Content", game.waitingPopup.transform).transform);
		game.waitingPopup.SetActive(false);
		game.spectatingText = Ui.Label("SpectatingText", canvas, "Spectating").gameObject;
		game.spectatingText.SetActive(false);

		game.frame = BootScene.Art("skill_frame");
		game.masterFrame = BootScene.Art("skill_frame_master");
		game.skillFrames = new[] { game.frame, game.masterFrame };
		game.skillList = Ui.Node("SkillList", canvas);
		game.skillListElement = Engine.BuildPrefab("SkillListElement", go =>
		{
			go.AddComponent<Image>();
			Ui.Node("Frame", go.transform, typeof(Image));
		});
	}

	/// <summary>One offered skill: clicking the part takes it.</summary>
	static void SkillChoice(string name, Transform content, GameUI skills, int choice)
	{
		Transform part = Ui.Button(name, content, skills, "SelectSkill", choice).transform;
		Ui.Node("Frame", Ui.Node("Skill", part, typeof(Image)).transform, typeof(Image));
		Ui.Label("Title", part);
		Ui.Label("Description", part);
	}

	/// <summary>The end: "time up", then the winner (their avatar and its shadow), the four score rows and the
	/// countdown back to the lobby.</summary>
	static void EndScreen(C_GameManager game, Transform canvas)
	{
		game.endScreen = Ui.Node("EndScreen", canvas);
		Transform end = game.endScreen.transform;
		game.timeUp = Ui.Label("TimeUp", end, "TIME UP!").gameObject;
		game.endText = Ui.Label("EndText", end);

		game.scorePopup = Ui.Node("ScorePopup", end);
		Transform panel = Ui.Node("Panel", game.scorePopup.transform).transform;
		Ui.Label("WinText", panel);
		GameObject other = Ui.Node("Other", panel);
		Transform rows = Ui.Node("Score", other.transform).transform;
		for (int i = 1; i <= 4; i++)
		{
			Transform row = Ui.Node("Joueur" + i, rows).transform;
			Ui.Label("Nom", row);
			Ui.Label("Score", row);
			Ui.Label("Level", row);
		}
		other.SetActive(false);
		Transform winner = Ui.Node("Gagnant", game.scorePopup.transform).transform;
		Ui.Avatar(Ui.Node("True", winner), true);
		Ui.Avatar(Ui.Node("Shadow", winner), true).shadowMask = true;
		game.scorePopup.SetActive(false);
		game.endScreen.SetActive(false);
	}
}
