using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A match hosted by "Ana" against one bot (RIFLE for all), started from the lobby as MatchTests starts it. The bots stand
/// still (their AI and legs off), so that they neither move, shoot nor pick up loot unless a test moves them.
/// </summary>
static class InMatch
{
	public static void Start(params string[] settings)
	{
		UnityEngine.Random.InitState(9);
		Play.Start();
		Play.Do("type PlayerNameInput Ana", "click PlayButton", "wait 1", "click HostButton", "wait 3", "click Slot2BotPrev", "click Slot2BotPrev",
			"click Slot3BotPrev", "click Slot3BotPrev",
			"click ConfigButton", "set DurationSlider 30", "click ForcedWeaponNext");
		Play.Do(settings);
		Play.Do("click ConfigClose", "click Ready");
		Until(() => GameState.INSTANCE != null && GameState.INSTANCE.State == GameStateEnum.PLAYING, 20);
		Play.Do("wait 0.1");
		foreach (PlayerData bot in Players.Where(p => !p.IsPlayer))
		{
			bot.GetComponent<ArtificialIntelligence>().enabled = false;
			bot.CurrentGladiator.GetComponent<MovementMotor2DOrtho>().enabled = false;
		}
	}

	public static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.02f) Play.Do("wait 0.02");
		Assert.True(done());
	}

	public static PlayerData[] Players { get { return GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerData>()).OrderBy(p => p.playerId).ToArray(); } }
	public static PlayerData Me { get { return PlayerData.LOCAL_PLAYERDATA; } }
	public static PlayerData Bot { get { return Players.First(p => !p.IsPlayer); } }
	public static Gladiator Mine { get { return Me.CurrentGladiator.GetComponent<Gladiator>(); } }
	public static Gladiator Foe { get { return Bot.CurrentGladiator.GetComponent<Gladiator>(); } }

	/// <summary>Puts gladiators at places of the open floor, then waits out the respawn shield (2 s once off the spawn point).</summary>
	public static void Place(params object[] gladiatorThenPosition)
	{
		for (int i = 0; i < gladiatorThenPosition.Length; i += 2)
			((Gladiator)gladiatorThenPosition[i]).transform.position = (Vector3)gladiatorThenPosition[i + 1];
		Play.Do("wait 2.1");
	}

	/// <summary>A loot as the game drops one (PowerUp.DropPower), at a place; one frame lets whoever stands there pick it up.</summary>
	public static PowerUpLoot Loot(PowerUpEnum power, Vector3 at)
	{
		GameObject loot = (GameObject)UnityEngine.Object.Instantiate(GameData.SINGLETON.PowerUpLootPrefab, at, Quaternion.identity);
		loot.GetComponent<PowerUpLoot>().Power = power;
		NetworkServer.Spawn(loot);
		Play.Do("wait 0.02");
		return loot.GetComponent<PowerUpLoot>();
	}

	/// <summary>Dies, is offered the skill (on the left, super or not) when the death screen opens, and clicks it; returns once respawned.</summary>
	public static void Take(string skill, bool super = false)
	{
		int branch = Array.FindIndex(GameData.SKILL_LIST, b => b.Any(s => s.Name == skill));
		int id = GameData.SKILL_LIST[branch].FindIndex(s => s.Name == skill);
		Me.CurrentGladiator.GetComponent<Health>().ForceKillAndDead(null);
		Play.Do("wait 0.1");
		Me.PlayerMode = PlayerMode.CHOOSING_SKILLS;
		Me.NetworknextSkillContener1 = branch + "_" + id;
		Me.NetworknextSkillContener2 = branch + "_" + (id + 1) % GameData.SKILL_LIST[branch].Count;
		Me.NetworknextSkillMasterMode = super;
		Play.Do("wait 1.6", "click LeftPart");
		Until(() => Me.CurrentGladiator != null, 5);
		Play.Do("wait 0.1");
	}

	/// <summary>The mouse over a point of the world; the camera leans towards the mouse, so the hand follows till it settles.</summary>
	public static void Aim(Vector3 world)
	{
		for (int i = 0; i < 3; i++)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			Play.Do(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", p.x, p.y), "wait 0.5");
		}
	}
}

/// <summary>Power-ups in a match: loot made by the map's spawners, picked up by walking over it, held for its time.</summary>
public class PowerUpTests
{
	[Fact]
	public void WalkingOverLootGivesItsPowerShownOnTheHudTillItsTimeIsUpAndASpawnerMakesTheNext()
	{
		InMatch.Start();
		PowerUpLoot loot = UnityEngine.Object.FindObjectsOfType<PowerUpLoot>().First(l => l.Power.GetPowerUpType() == PowerUpTypeEnum.BONUS);
		PowerUpEnum power = loot.Power;
		InMatch.Place(InMatch.Mine, loot.transform.position - new Vector3(1.5f, 0, 0));
		Play.Do("key Horizontal 1");
		InMatch.Until(() => loot == null, 0.5f);
		float picked = Time.time;
		Play.Do("key Horizontal 0");
		Assert.Equal(power, InMatch.Mine.PowerUps.Single().power);
		Image icon = GameObject.Find("Powerup").transform.FindChild("Icon").GetComponent<Image>();
		Assert.True(icon.enabled);
		Assert.Same(GameData.SINGLETON.powerupGameDatas.Single(d => d.powerType == power).icon, icon.sprite);

		// Another spawner takes the bonus over and makes one after its 10 s.
		InMatch.Until(() => UnityEngine.Object.FindObjectsOfType<PowerUpLoot>().Any(l => l.Power.GetPowerUpType() == PowerUpTypeEnum.BONUS), 11);
		Assert.InRange(Time.time - picked, 9.9f, 10.2f);
		// A bonus lasts 32 s.
		InMatch.Until(() => InMatch.Mine.PowerUps.Count == 0, 23);
		Assert.InRange(Time.time - picked, 31.9f, 32.2f);
		Play.Do("wait 0.02");
		Assert.False(icon.enabled);
	}

	[Fact]
	public void APickupReplacesTheHeldPowerOfItsTypeOnly()
	{
		InMatch.Start();
		Gladiator mine = InMatch.Mine;
		InMatch.Place(mine, new Vector3(11, 8, 0));
		InMatch.Loot(PowerUpEnum.HEAL, mine.transform.position);
		InMatch.Loot(PowerUpEnum.ROGUE, mine.transform.position);
		InMatch.Loot(PowerUpEnum.LANCE_ROQUETTE, mine.transform.position);
		Assert.True(mine.RegenTimer.GetDelay() < 6f);
		InMatch.Loot(PowerUpEnum.SPEED, mine.transform.position);
		InMatch.Loot(PowerUpEnum.LANCE_FLAMME, mine.transform.position);
		Play.Do("wait 0.1");

		Assert.Equal(new[] { PowerUpEnum.ROGUE, PowerUpEnum.SPEED, PowerUpEnum.LANCE_FLAMME }, mine.PowerUps.Select(p => p.power));
		// The medpack's quicker regeneration is gone; the shoes and the rogue's third dash hold.
		Assert.Equal(10f, mine.RegenTimer.GetDelay(), 3);
		Assert.Equal(1.25f, mine.currentMovementSpeedPower, 3);
		Assert.Equal(3, mine.realJumpMaxCharges);
		Assert.Equal((int)WeaponEnum.FLAME, mine.secondaryWeaponId);
	}

	[Fact]
	public void ADeathDropsTheHeldBonusWithItsTimeLeftForAnotherToPickUp()
	{
		InMatch.Start();
		Gladiator mine = InMatch.Mine, foe = InMatch.Foe;
		InMatch.Place(mine, new Vector3(11, 8, 0), foe, new Vector3(14, 8, 0));
		InMatch.Loot(PowerUpEnum.SPEED, mine.transform.position);
		Play.Do("wait 8");
		GameCoreFunction.Damage(mine.gameObject, 200, InMatch.Bot, null, false, false);
		Play.Do("wait 0.02");

		PowerUpLoot dropped = UnityEngine.Object.FindObjectsOfType<PowerUpLoot>().Single(l => l.Power == PowerUpEnum.SPEED);
		Assert.Equal(new Vector2(11, 8), (Vector2)dropped.transform.position);
		Assert.InRange(dropped.delayRatio, 0.74f, 0.75f);
		Assert.False(dropped.transform.FindChild("Light").GetComponent<Light>().enabled);
		foe.transform.position = dropped.transform.position;
		Play.Do("wait 0.1");
		Assert.InRange(foe.PowerUps.Single().timeLeftRatio, 0.73f, 0.75f);
		Assert.Equal(1.25f, foe.currentMovementSpeedPower, 3);
		// Time added to it can bring it back to full.
		foe.PowerUps.Single().AddTime(0.5f);
		Play.Do("wait 0.02");
		Assert.InRange(foe.PowerUps.Single().timeLeftRatio, 0.99f, 1f);
	}
}
