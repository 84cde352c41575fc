/*
 * Each test sets up one skill, specialization or component, mostly in a match started through
 * InMatch, and checks a single outcome by waiting simulated time and reading health, position,
 * timers, modifiers or exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mended slips (GAPS.md F) that skills and specializations rest on, seen in a match.</summary>
public class SlipTests
{
	static Gladiator Mine { get { return InMatch.Mine; } }
	static float Hp(Gladiator g) { return g.GetComponent<Health>().current; }

	[Fact]
	public void KamikazesBombHurtsAndPushesWhoIsInSightOfWhereItsOwnerDiedButNotBehindAWall()
	{
		// Slot 2's bot back.
		InMatch.Start("click Slot2BotNext", "click Slot2BotNext");
		InMatch.Take("Kamikaze");
		Gladiator[] bots = InMatch.Players.Where(p => !p.IsPlayer).Select(p => p.CurrentGladiator.GetComponent<Gladiator>()).ToArray();
		Assert.Equal(2, bots.Length);
		// The wall at x 15.5 to 16.5 stands between the bomb and the second bot.
		InMatch.Place(Mine, new Vector3(14.6f, 8.5f, 0), bots[0], new Vector3(14.6f, 10.5f, 0), bots[1], new Vector3(17.4f, 8.5f, 0));
		Mine.GetComponent<Health>().ForceKillAndDead(null);
		// Nothing has happened yet 0.9 s after the death; by 1.1 s the bomb has gone off, taking
		// 75 from the bot 2 above the spot.
		Play.Do("wait 0.9");
		Assert.Equal(100f, Hp(bots[0]));
		Play.Do("wait 0.2");
		Assert.Equal(100f - 75f, Hp(bots[0]), 3);
		// Behind the wall, the second bot loses nothing and is not moved.
		Assert.Equal(100f, Hp(bots[1]));
		Play.Do("wait 0.3");
		Assert.True(bots[0].transform.position.y > 11f);
		Assert.Equal(new Vector3(17.4f, 8.5f, 0), bots[1].transform.position);
	}

	[Fact]
	public void WarmBloodLeavesSecondaryShotsAloneAndLetsThePrimaryFireOnWhenHot()
	{
		InMatch.Start();
		InMatch.Take("Warm blood");
		InMatch.Place(Mine, new Vector3(11, 8, 0));
		ModifierSystem skills = InMatch.Me.GetComponent<ModifierSystem>();
		// Fire2 with no secondary weapon held fires the primary as a secondary shot: it overheats and stops.
		Play.Do("key Fire2 1", "wait 6");
		Assert.True(Mine.weaponIsBurning);
		// Overheating through a secondary shot must not add the slower-shoot modifier.
		Assert.Null(skills.GetModifierByName("Skill_WarmBlood_SlowerShoot"));
		InMatch.Loot(PowerUpEnum.HEAVY_MACHINE_GUN, Mine.transform.position);
		Play.Do("wait 0.5", "key Fire2 0");
		// The heavy machine gun now heats as the secondary weapon, still without the modifier.
		Assert.True(Mine.secondaryWeaponBurnPourc > 0f);
		Assert.Null(skills.GetModifierByName("Skill_WarmBlood_SlowerShoot"));

		// The hot primary fires on, slower.
		float lastShot = Mine.lastTimeShooting;
		Play.Do("key Fire1 1", "wait 0.5", "key Fire1 0");
		// lastTimeShooting advancing while the weapon burns shows that the primary still fired;
		// the modifier then appears.
		Assert.True(Mine.weaponIsBurning && Mine.lastTimeShooting > lastShot);
		Assert.NotNull(skills.GetModifierByName("Skill_WarmBlood_SlowerShoot"));
	}

	[Fact]
	public void TheDefensiveSpecialisationStartsRegeneratingSooner()
	{
		InMatch.Start("click SpecialisationNext", "click SpecialisationNext");
		InMatch.Place(Mine, new Vector3(11, 8, 0));
		GameCoreFunction.Damage(Mine.gameObject, 30, InMatch.Bot, null, false, false);
		float hurt = Time.time;
		// 30 damage leaves 70, so health rising above 70 marks the first regeneration tick.
		InMatch.Until(() => Hp(Mine) > 70f, 9);
		// 10 s without the specialization.
		Assert.InRange(Time.time - hurt, 8f, 8.1f);
	}

	[Fact]
	public void LastWordsGraceSecondSlowsTheDashRecharge()
	{
		InMatch.Start();
		InMatch.Take("Last Word");
		InMatch.Place(Mine, new Vector3(11, 8, 0));
		// Kept apart from Mine, which would move on to the next gladiator.
		Gladiator doomed = Mine;
		// Dash recharge takes 2 s normally and 3 s during the grace second.
		Assert.Equal(2f, doomed.JumpTimer.GetDelay());
		GameCoreFunction.Damage(doomed.gameObject, 200, InMatch.Bot, null, false, false);
		Play.Do("wait 0.5");
		// The fatal hit leaves the body in place for now, at 0 health or less.
		Assert.True(doomed != null && Hp(doomed) <= 0f);
		Assert.Equal(3f, doomed.JumpTimer.GetDelay(), 3);
		InMatch.Until(() => doomed == null, 0.6f);
	}

	[Fact]
	public void ABotsMotorFacesTheTargetItLerpsTo()
	{
		InMatch.Start();
		MovementMotor2DOrtho motor = InMatch.Foe.GetComponent<MovementMotor2DOrtho>();
		// InMatch.Start turned the motor off; it is turned back on, with a target 3 units to the
		// left.
		motor.enabled = true;
		motor.movementType = MovementMotor_Type.LERP;
		motor.TargetPosition = (Vector2)InMatch.Foe.transform.position + Vector2.left * 3;
		Play.Do("wait 0.02");
		Assert.Equal(DirectionState.LEFT, motor.CurrentDirectionState);
	}

	[Fact]
	public void ABodyWithNoGladiatorAboveItDrawsItsWeaponAndShadow()
	{
		Play.Start();
		GameObject body = new GameObject("Body");
		body.transform.SetParent(new GameObject("Stand").transform);
		GladiatorSpriteManager sprites = Ui.Avatar(body, false);
		sprites.weaponSprite = new GameObject("Arme").AddComponent<SpriteRenderer>();
		sprites.ombreSprite = new GameObject("Ombre").AddComponent<SpriteRenderer>();
		Play.Do("wait 0.1");
		// A tenth of a second of frames must pass with no exception counted by the engine.
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
