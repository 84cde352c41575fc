/*
 * Each test starts a match through InMatch, gives the player a skill by a forced death and a
 * click, places the gladiators, drives input through Play.Do, then reads health, scale, speed,
 * bullets or objects the skill leaves. Each Take gives the player a new gladiator, re-read through
 * Mine.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Skills offered after a death, taken by a click, and what they act through; the objects skills make.</summary>
public class SkillTests
{
	/// <summary>
	/// Read afresh on each call, since CurrentGladiator changes at every respawn.
	/// </summary>
	static Gladiator Mine { get { return InMatch.Mine; } }
	static Gladiator Foe { get { return InMatch.Foe; } }
	static float Hp(Gladiator g) { return g.GetComponent<Health>().current; }

	[Fact]
	public void ADeathOffersTwoSkillsAndTheOneClickedIsTheOwnersAndShowsInTheSkillBar()
	{
		// Skills twice as often: one every 14 s, 10.5 s for a player with no specialization.
		InMatch.Start("set SkillSlider 40");
		Play.Do("wait 10.5");
		Mine.GetComponent<Health>().ForceKillAndDead(null);
		// The 1.6 s lets the death screen open; "show" returns the screen's text as lines such as
		// "text Name: value".
		string shown = Play.Do("wait 1.6", "show");
		Assert.Contains("text DeadText: Choose a new skill!", shown);
		// Substring(12) drops the 12-character prefix "text Title: ", leaving each offered skill's
		// name.
		string[] titles = shown.Split('\n').Where(l => l.StartsWith("text Title: ")).Select(l => l.Substring(12).Trim()).ToArray();
		Assert.Equal(2, titles.Distinct().Count());

		Play.Do("click LeftPart");
		// Single over every branch's values asserts that the click took exactly one skill in all.
		DTCModifierContainer taken = InMatch.Me.ChosenSkillsList.SelectMany(b => b.Values).Single();
		Assert.Equal(titles[0], taken.Name);
		Assert.Contains(taken.Modifier, InMatch.Me.GetComponent<ModifierSystem>().Modifiers);
		Assert.Empty(InMatch.Bot.ChosenSkillsList.SelectMany(b => b.Values));
		Assert.DoesNotContain(taken.Modifier, InMatch.Bot.GetComponent<ModifierSystem>().Modifiers);

		Assert.Contains("Respawn in", Play.Do("wait 1", "show"));
		InMatch.Until(() => InMatch.Me.CurrentGladiator != null, 4);
		Transform bar = GameObject.Find("SkillList").transform;
		Assert.Equal(1, bar.childCount);
		Assert.Same(taken.Sprite, bar.GetChild(0).GetComponent<Image>().sprite);
	}

	[Fact]
	public void ASuperOfferOfAHeldSkillSwitchesItToItsSuperValue()
	{
		InMatch.Start();
		InMatch.Take("Power");
		InMatch.Place(Mine, new Vector3(11, 8, 0));
		Play.Do("key Fire1 1", "key Fire1 0");
		// Bullets with isArchived set are skipped, so exactly one live shot must exist: the one
		// just fired.
		Bullet shot = Object.FindObjectsOfType<Bullet>().Single(b => !b.isArchived);
		// 12.5 is the rifle's base damage; Power raises it by a quarter, to 15.625 here, and its
		// super value by half, to 18.75 below.
		Assert.Equal(12.5f * 1.25f, shot.DamagePower, 3);

		InMatch.Take("Power", true);
		InMatch.Place(Mine, new Vector3(11, 8, 0));
		Play.Do("wait 1", "key Fire1 1", "key Fire1 0");
		shot = Object.FindObjectsOfType<Bullet>().Single(b => !b.isArchived);
		Assert.Equal(12.5f * 1.5f, shot.DamagePower, 3);
		Assert.Equal(1, GameObject.Find("SkillList").transform.childCount);
	}

	[Fact]
	public void APlayerFarBehindWithThreeSkillsIsOfferedASuperOne()
	{
		InMatch.Start("set SkillSlider 40");
		InMatch.Take("Power");
		InMatch.Take("Dwarf");
		InMatch.Take("Celerity");
		// With the bot 400 points ahead and three skills held, the next death's offer must include
		// a super.
		InMatch.Bot.score = 400;
		Play.Do("wait 10.5");
		Mine.GetComponent<Health>().ForceKillAndDead(null);
		Assert.Contains("text Title: SUPER ", Play.Do("wait 1.6", "show"));
	}

	[Fact]
	public void ASkillStaysWithItsOwnerFromLifeToLife()
	{
		InMatch.Start();
		InMatch.Take("Dwarf");
		// Dwarf shrinks only its owner to two thirds; the bot keeps scale 1.
		Assert.Equal(2f / 3f, Mine.transform.localScale.x, 3);
		Assert.Equal(1f, Foe.transform.localScale.x);
		InMatch.Take("Recovery");
		Assert.Equal(2f / 3f, Mine.transform.localScale.x, 3);
		Assert.Equal(1f, Foe.transform.localScale.x);
	}

	[Fact]
	public void ADashDropsATotemThatShieldsItsAuthorNearItTillItIsShotDown()
	{
		InMatch.Start();
		InMatch.Take("Totem");
		InMatch.Place(Mine, new Vector3(12, 8, 0), Foe, new Vector3(12, 11, 0));
		Play.Do("key Horizontal 1", "key Dash 1", "key Dash 0", "key Horizontal 0", "wait 0.5");
		Totem totem = Object.FindObjectOfType<Totem>();
		// The dash runs right from x 12, yet the totem lies left of that start, and the author
		// counts as near it.
		Assert.True(totem.transform.position.x < 12f && totem.IsAuthorNear());
		GameCoreFunction.Damage(Mine.gameObject, 30, InMatch.Bot, null, false, false);
		// Shielded, 30 damage costs only 15: 100 down to 85.
		Assert.Equal(85f, Hp(Mine), 3);

		// The bot shoots it down: the author goes unshielded.
		InMatch.Bot.CurrentAim = (totem.transform.position - Foe.transform.position).normalized;
		Foe.SetShootMode(true, false);
		// Unity's overloaded == makes a destroyed totem compare equal to null, which ends the
		// wait.
		InMatch.Until(() => totem == null, 3);
		Foe.SetShootMode(false, false);
		Play.Do("wait 1");
		GameCoreFunction.Damage(Mine.gameObject, 30, InMatch.Bot, null, false, false);
		Assert.Equal(55f, Hp(Mine), 3);
	}

	[Fact]
	public void ADashLeavesAMineThatBlowsUpHalfASecondLaterHurtingAndPushingWhoIsNextToIt()
	{
		InMatch.Start();
		InMatch.Take("Bomb");
		InMatch.Place(Mine, new Vector3(12, 8, 0), Foe, new Vector3(12, 8.8f, 0));
		Play.Do("key Horizontal 1", "key Dash 1", "key Dash 0", "key Horizontal 0");
		ExplodeInTime mine = Object.FindObjectOfType<ExplodeInTime>();
		Assert.True(mine.isMine);
		Assert.Equal(new Vector2(12, 8), (Vector2)mine.transform.position);
		Play.Do("wait 0.3");
		Assert.Equal(100f, Hp(Foe));
		// The mine must blow within 0.3 s more, taking 62.5 of the bot's 100.
		InMatch.Until(() => mine == null, 0.3f);
		Assert.Equal(100f - 62.5f, Hp(Foe), 3);
		Play.Do("wait 0.3");
		Assert.True(Foe.transform.position.y > 9f);
	}

	[Fact]
	public void ColdFeetLeavesIcePathsThatSlowOthersButNotTheAuthor()
	{
		InMatch.Start();
		InMatch.Take("Cold feet");
		InMatch.Place(Mine, new Vector3(12, 8, 0), Foe, new Vector3(12, 11, 0));
		InMatch.Until(() => Object.FindObjectOfType<IcePath>() != null, 1.1f);
		IcePath path = Object.FindObjectOfType<IcePath>();
		Foe.transform.position = path.transform.position;
		Play.Do("wait 0.1");
		// On the path the bot moves at a quarter speed, while the path's author stays at 1.
		Assert.Equal(0.25f, Foe.currentMovementSpeedPower, 3);
		Assert.Equal(1f, Mine.currentMovementSpeedPower);
		// A path melts after 4 s, the slowness a second after leaving it.
		Foe.transform.position = new Vector3(12, 11, 0);
		Play.Do("wait 1");
		Assert.Equal(1f, Foe.currentMovementSpeedPower);
		Play.Do("wait 3");
		// 4.1 s after it was found, the path has melted and compares equal to null.
		Assert.True(path == null);
	}

	[Fact]
	public void ResponseShootsBackAtTheAttackerForHalfTheHurt()
	{
		InMatch.Start();
		InMatch.Take("Response");
		InMatch.Place(Mine, new Vector3(11, 8, 0), Foe, new Vector3(14, 8, 0));
		Foe.ForceShoot(Vector2.left, false);
		InMatch.Until(() => Hp(Mine) < 100f, 1);
		Assert.Equal(87.5f, Hp(Mine), 3);
		InMatch.Until(() => Hp(Foe) < 100f, 1);
		// HitAuthors keys damage by attacker: the player, answering, dealt half of 12.5, which is
		// 6.25.
		Assert.Equal(12.5f / 2, Foe.GetComponent<Health>().HitAuthors[InMatch.Me.gameObject], 3);
	}

	[Fact]
	public void KickMakesADashHurtWhomItPassesThroughHalfMore()
	{
		InMatch.Start();
		InMatch.Take("Kick");
		InMatch.Place(Mine, new Vector3(11, 8, 0), Foe, new Vector3(12.5f, 8, 0));
		Play.Do("key Horizontal 1", "key Dash 1", "key Dash 0", "wait 0.5", "key Horizontal 0");
		Assert.True(Mine.transform.position.x > 13f);
		// Dash damage 10 times 1.5 is 15, leaving 85.
		Assert.Equal(100f - 10f * 1.5f, Hp(Foe), 3);
	}

	[Fact]
	public void InsuranceTurnsOnesOwnBlastIntoAHeal()
	{
		InMatch.Start();
		InMatch.Take("Insurance");
		// A step right of a wall.
		InMatch.Place(Mine, new Vector3(7.8f, 8, 0));
		GameCoreFunction.Damage(Mine.gameObject, 50, InMatch.Bot, null, false, false);
		InMatch.Loot(PowerUpEnum.LANCE_ROQUETTE, Mine.transform.position);
		// Aiming left at x 0 sends the rocket into the wall just beside the player, catching them
		// in their own blast.
		InMatch.Aim(new Vector3(0, 8, 0));
		Play.Do("key Fire2 1", "key Fire2 0", "wait 0.5");
		Assert.True(Hp(Mine) > 50f);
	}

	[Fact]
	public void WallhackEndsWellThoughACrateItLetThroughWasBrokenMeanwhile()
	{
		InMatch.Start();
		GameObject crate = Object.FindObjectsOfType<GameObject>().First(g => g.layer == LayerMask.NameToLayer("Caisse"));
		SkillTemp_Wallhack wallhack = new SkillTemp_Wallhack(1f);
		Mine.SkillSystem.AddModifier(wallhack);
		// The crate goes while the wallhack made with 1f is active; 1.1 s on, it must still have
		// ended and left the list.
		Object.Destroy(crate);
		Play.Do("wait 1.1");
		Assert.DoesNotContain(wallhack, Mine.SkillSystem.Modifiers);
	}
}
