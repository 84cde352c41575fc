using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A match started from the lobby by the host "Ana" with one bot: start, control, combat, HUD, end.</summary>
public class MatchTests
{
	/// <summary>Hosts, leaves one bot (slots 2 and 3 emptied), sets the match length and the lobby choices, clicks Ready,
	/// and waits for the given state.</summary>
	static void Match(int seconds, GameStateEnum until, params string[] choices)
	{
		UnityEngine.Random.InitState(9);
		Play.Start();
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 1", "click HostButton", "wait 3", "click Slot2BotPrev", "click Slot2BotPrev",
			"click Slot3BotPrev", "click Slot3BotPrev", "click ConfigButton", "set DurationSlider " + seconds / 10, "click ForcedWeaponNext");
		Play.Do(choices);
		Play.Do("click ConfigClose", "click Ready");
		Until(() => GameState.INSTANCE != null && GameState.INSTANCE.State == until, 20);
	}

	static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.1f) Play.Do("wait 0.1");
		Assert.True(done());
	}

	static PlayerData[] Players { get { return GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerData>()).ToArray(); } }
	static PlayerData Bot { get { return Players.Single(p => !p.IsPlayer); } }
	static Gladiator Mine { get { return PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>(); } }
	static bool NearSpawn(Vector3 p) { return UnityEngine.Object.FindObjectOfType<S_GameManager>().SpawnPositions.Any(s => Vector2.Distance(s, p) < 0.5f); }

	/// <summary>The mouse over a point of the world.</summary>
	static string Mouse(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y);
	}

	/// <summary>Runs at the bot till 1.5 units off, aiming at it and firing, until a shot has hurt it.</summary>
	static void ShootTheBot()
	{
		Play.Do("key Fire1 1");
		for (int i = 0; i < 1000 && Bot.CurrentGladiator.GetComponent<Health>().current == 100; i++)
		{
			Vector3 bot = Bot.CurrentGladiator.transform.position;
			Vector3 to = PlayerData.LOCAL_PLAYERDATA.CurrentGladiator == null ? Vector3.zero : bot - Mine.transform.position;
			Play.Do("key Horizontal " + (to.x > 1.5f ? 1 : to.x < -1.5f ? -1 : 0), "key Vertical " + (to.y > 1.5f ? 1 : to.y < -1.5f ? -1 : 0), Mouse(bot));
		}
		Play.Do("key Fire1 0", "key Horizontal 0", "key Vertical 0");
	}

	/// <summary>Takes the bot out for its 5 s of respawn delay (once it has left the spawn point that shields it), so
	/// that it neither pushes nor shoots the host meanwhile.</summary>
	static void Down()
	{
		Until(() => Bot.CurrentGladiator != null && !Bot.CurrentGladiator.GetComponent<Gladiator>().isInvincible, 15);
		GameCoreFunction.Damage(Bot.CurrentGladiator, 200, PlayerData.LOCAL_PLAYERDATA, null, false, false);
	}

	[Fact]
	public void ReadyPlayersWarmUpThenEachGladiatorSpawnsAsChosenInTheLobby()
	{
		Match(60, GameStateEnum.WARMUP, "click SpecialisationNext");
		float warmUp = Time.time;
		Until(() => GameState.INSTANCE.State == GameStateEnum.PLAYING, 6);
		Assert.InRange(Time.time - warmUp, 4.9f, 5.2f);

		Play.Do("wait 0.1");
		Assert.Equal(2, Players.Length);
		foreach (PlayerData p in Players)
		{
			Gladiator g = p.CurrentGladiator.GetComponent<Gladiator>();
			Assert.True(NearSpawn(g.transform.position));
			Assert.Equal(p.Avatar, g.spriteManager.avatar);
			Assert.Equal(p.playerTeam, g.spriteManager.color);
			Assert.Equal(WeaponEnum.RIFLE, g.WeaponPrimary.CurrentWeaponData.WeaponType);
		}
		Assert.NotEqual(Bot.playerTeam, PlayerData.LOCAL_PLAYERDATA.playerTeam);
		// The attack specialization chosen in the lobby heats the weapon less.
		Assert.True(Mine.burnAddPerSecondsSkills < 1f);
	}

	[Fact]
	public void KeysMoveMouseAimsFireShootsTillOverheatAndDashSpendsACharge()
	{
		Match(60, GameStateEnum.PLAYING);
		Down();
		Gladiator g = Mine;
		Vector3 start = g.transform.position;
		// Spawn points stand by the side walls, whose columns are free: up or down towards the middle.
		string towardsMiddle = "key Vertical " + (start.y < 7.5f ? "1" : "-1");
		Play.Do(towardsMiddle, "wait 0.5", "key Vertical 0");
		float walked = Mathf.Abs(g.transform.position.y - start.y);
		Assert.InRange(walked, 1.5f, 2.6f);

		// The mouse towards the middle and up a little; the shot goes where the gladiator aims, give or take its spread.
		Play.Do(Mouse(g.transform.position + new Vector3(start.x < 12 ? 3 : -3, 2, 0)), "wait 0.2", "key Fire1 1", "key Fire1 0");
		Vector2 aim = (Camera.main.ScreenToWorldPoint(Input.mousePosition).ToVector2() - g.transform.position.ToVector2()).normalized;
		Assert.True(Vector2.Angle(aim, PlayerData.LOCAL_PLAYERDATA.CurrentAim) < 3f);
		Bullet shot = UnityEngine.Object.FindObjectsOfType<Bullet>().Single(b => !b.isArchived && b.PlayerIdAuthor == PlayerData.LOCAL_PLAYERDATA.playerId);
		Assert.True(Vector2.Angle(aim, shot.Direction) < 8f);

		// In as long as the walk took, a dash takes the gladiator further, for one of its two charges.
		Vector3 before = g.transform.position;
		Play.Do(towardsMiddle, "key Dash 1", "key Dash 0", "wait 0.44", "key Vertical 0");
		Assert.Equal(1, g.JumpCharges);
		Assert.True(Mathf.Abs(g.transform.position.y - before.y) > walked + 0.5f);

		// Fire2 with no secondary weapon fires the primary: about 7 shots a second heat it full in 4.5 s, then it cools.
		Down();
		Play.Do("key Fire2 1", "wait 3");
		Assert.False(g.weaponIsBurning);
		Play.Do("wait 2");
		Assert.True(g.weaponIsBurning);
		Play.Do("key Fire2 0", "wait 1.5");
		Assert.True(g.weaponIsBurning && g.currentBurnPourc < 1f);
	}

	[Fact]
	public void ShotsHurtTheBotAndAtZeroHealthItDiesThenRespawnsInvincible()
	{
		Match(60, GameStateEnum.PLAYING);
		PlayerData bot = Bot;
		GameObject first = bot.CurrentGladiator;
		ShootTheBot();
		Health health = first.GetComponent<Health>();
		Assert.True(health.current < 100);
		Assert.Equal(PlayerData.LOCAL_PLAYERDATA.gameObject, health.LastHitAuthor);

		// The rest of its health as a bullet takes it, by the host: the whole kill's 100 points, told in the kill feed.
		GameCoreFunction.Damage(first, health.current, PlayerData.LOCAL_PLAYERDATA, null, false, false);
		Play.Do("wait 0.1");
		float died = Time.time;
		Assert.True(first == null);
		Assert.Contains("Cadavre(Clone)", Engine.LiveObjects().Select(o => o.name));
		Assert.Contains("text KillFeed0: Kill " + bot.playerName + " +100", Play.Show());
		Assert.True(PlayerData.LOCAL_PLAYERDATA.score >= 100);

		Until(() => bot.CurrentGladiator != null, 8);
		Assert.InRange(Time.time - died, 4.9f, 5.2f);
		Gladiator again = bot.CurrentGladiator.GetComponent<Gladiator>();
		Play.Do("wait 0.1");
		Assert.True(NearSpawn(again.transform.position) && again.isInvincible);
	}

	[Fact]
	public void ATacticalShotBouncesOffTheWallItHitsAndComesBack()
	{
		// The weapon forced for everyone, four steps after the rifle: the tactical gun, whose shots bounce twice.
		Match(60, GameStateEnum.PLAYING, "click ForcedWeaponNext", "click ForcedWeaponNext", "click ForcedWeaponNext", "click ForcedWeaponNext");
		Down();
		Gladiator g = Mine;
		Assert.Equal(WeaponEnum.TACTICAL, g.WeaponPrimary.CurrentWeaponData.WeaponType);
		// A step away from the side wall by the spawn point, then a shot at it.
		float wall = g.transform.position.x < 12 ? -1 : 1;
		Play.Do("key Horizontal " + -wall, "wait 0.3", "key Horizontal 0", "wait 0.2");
		Play.Do(Mouse(g.transform.position + new Vector3(wall * 3, 0, 0)), "wait 0.2", "key Fire1 1", "key Fire1 0");
		Bullet shot = UnityEngine.Object.FindObjectsOfType<Bullet>().Single(b => !b.isArchived && b.PlayerIdAuthor == PlayerData.LOCAL_PLAYERDATA.playerId);
		Assert.Equal(2, shot.BouncinessLevel);
		Until(() => shot.BouncinessLevel < 2 || shot.isArchived, 1);
		Assert.False(shot.isArchived);
		Assert.Equal(1, shot.BouncinessLevel);
		Assert.True(shot.Direction.x * wall < 0);
	}

	[Fact]
	public void HudShowsTutorialMenuHurtDeathAndLastSeconds()
	{
		Match(30, GameStateEnum.PLAYING);
		// The bot keeps still: its sight would find the host before the hints are read.
		Bot.GetComponent<ArtificialIntelligence>().enabled = false;
		Assert.Contains("Press W,A,S,D", Play.Do("wait 3.5", "show"));
		Play.Do("key Horizontal 1", "wait 0.2", "key Horizontal -1", "wait 0.2", "key Horizontal 0", "key Vertical 1", "wait 0.2", "key Vertical -1", "wait 0.2", "key Vertical 0");
		// Then away from the spawn point, where the respawn invincibility holds.
		Play.Do("key Vertical " + (Mine.transform.position.y < 7.5f ? "1" : "-1"), "wait 0.6", "key Vertical 0");
		Assert.Contains("Press SPACE to dash", Play.Do("wait 5", "show"));
		Assert.Contains("button MenuResume", Play.Do("key Escape 1", "key Escape 0", "show"));
		Assert.DoesNotContain("button MenuResume", Play.Do("click MenuResume", "show"));

		// Hurt once the spawn's invincibility is over (2 s after leaving it), the bot out of the way.
		Down();
		PlayerData bot = Bot;
		Play.Do("wait 2");
		Image hp = GameObject.Find("HP").GetComponent<Image>();
		float health = Mine.GetComponent<Health>().current;
		GameCoreFunction.Damage(Mine.gameObject, health / 2, bot, null, false, false);
		Play.Do("wait 0.1");
		Assert.True(GameObject.Find("BloodScreen").GetComponent<Image>().color.a > 0.2f);
		Assert.InRange(hp.fillAmount, (health / 2 - 1) / 100f, (health / 2 + 1) / 100f);
		// The HUD ran before the server's countdown in the frame: it shows the time one frame earlier.
		Assert.Equal((int)(GameState.INSTANCE.gameTimeleft + Time.deltaTime) % 10, GameObject.Find("Seconde1").GetComponent<PlayerInterfaceNumberColor>().CurrentDigit);

		GameCoreFunction.Damage(Mine.gameObject, 100, bot, null, false, false);
		// Two seconds of "you died", then the countdown of the 5 s respawn delay.
		Assert.Matches("Respawn in \\| <color='#E6E6E6FF'>[23] seconds", Play.Do("wait 3", "show"));
		Until(() => GameState.INSTANCE.gameTimeleft < 9.5f, 20);
		Text last = GameObject.Find("LastSeconds").GetComponent<Text>();
		Assert.Equal(new Color(0.75f, 0f, 0f, 1f), last.color);
		Assert.Equal("9", last.text);

		Play.Do("key Escape 1", "key Escape 0", "click MenuDisconnect", "wait 0.5");
		Assert.Equal("MultiplayerInterface", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void HudPiecesShowAtFullHealthAndOnceTheUiSheetLoads()
	{
		InMatch.Start();
		int errors = Engine.ExceptionCount;
		// Three health bands (33.3 % each), the bar blinking in the lowest only.
		Image hp = GameObject.Find("HP").GetComponent<Image>();
		hp.GetComponent<PlayerInterfaceHP>().freqs = new[] { 0f, 0f, 0.5f };

		// A digit (as MatchSetup builds them) that starts before C_GameManager has loaded the UI sheet.
		C_GameManager game = UnityEngine.Object.FindObjectOfType<C_GameManager>();
		PlayerInterfaceNumberColor digit = Ui.Node("Digit", game.TimeLeft.transform, typeof(Image)).AddComponent<PlayerInterfaceNumberColor>();
		digit.spriteIdBaseByDigit = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		game.enabled = false;
		C_GameManager.loadedUISprites = null;
		// A sprite swapped from a sheet by its suffix, on an image whose sprite renderer has none.
		Image image = Ui.Node("Part", game.TimeLeft.transform, typeof(SpriteRenderer), typeof(Image)).GetComponent<Image>();
		image.sprite = new Sprite(new Texture2D(32, 32) { name = "hero" }) { name = "hero_3" };
		image.gameObject.AddComponent<SpriteTileset>().tileset = "knight";
		Play.Do("wait 0.1");
		game.enabled = true;
		Play.Do("wait 0.5");
		Assert.True(digit.GetComponent<Image>().enabled);
		Assert.Equal("knight_3", image.sprite.name);
		Assert.Equal(1f, hp.color.a);
		Assert.Equal(errors, Engine.ExceptionCount);
	}

	[Fact]
	public void TimeUpShowsTheWinnerSavesTheScoreAndGoesBackToTheLobby()
	{
		Match(30, GameStateEnum.PLAYING);
		Down();
		Until(() => GameState.INSTANCE.State == GameStateEnum.FINISH, 30);
		float end = Time.time;
		string shown = Play.Do("wait 8", "show");
		// Read once the shots still flying at the end have landed.
		PlayerData me = PlayerData.LOCAL_PLAYERDATA;
		bool draw = me.score == Bot.score, won = me.score > Bot.score;
		Assert.Contains(draw ? "text WinText: DRAW!" : "text WinText: " + (won ? me : Bot).playerName + " wins!", shown);
		Assert.Contains(">" + me.playerName + "</color>", shown);
		Assert.Contains(">" + me.score + "</color>", shown);
		Assert.Contains("Back to lobby in", shown);

		GameSave save = GameSaveSerializer.Load();
		Assert.Equal(new[] { (int)me.score, (int)me.score, won ? 1 : 0 }, new[] { save.hiScore, save.totalScore, save.totalVictory });
		Until(() => SceneManager.GetActiveScene().name == "Lobby", 12);
		Assert.InRange(Time.time - end, 17f, 17.5f);
		Assert.Contains("button Ready", Play.Show());
	}
}
