using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>Hurting a gladiator and crediting the score of a kill, on player and gladiator objects joined as the match joins them.</summary>
public class PlayerRulesTests
{
	/// <summary>
	/// A fresh engine with one "Player" object per team given (ids 0, 1, ...), as the host's game player prefab has it;
	/// one frame runs their ModifierSystem's Start.
	/// </summary>
	static PlayerData[] Players(params int[] teams)
	{
		NetworkManager.Shutdown();
		Engine.Reset();
		PlayerData[] players = new PlayerData[teams.Length];
		Engine.Build(() =>
		{
			for (int i = 0; i < teams.Length; i++)
			{
				GameObject go = new GameObject("Player" + i);
				PlayerPrefabs.AddPlayerParts(go);
				players[i] = go.GetComponent<PlayerData>();
			}
		});
		for (int i = 0; i < teams.Length; i++)
		{
			players[i].playerId = i;
			players[i].playerTeam = teams[i];
		}
		Engine.Frame();
		return players;
	}

	/// <summary>The match settings, with the kill score setting (20 = 100 %).</summary>
	static void ScoreRatio(float ratio)
	{
		GameState state = null;
		Engine.Build(() => state = new GameObject("GameState").AddComponent<GameState>());
		state.gladiatorScoreRatio = ratio;
	}

	/// <summary>
	/// A gladiator joined to its player as Gladiator.Start joins it (no frame runs, so its Start does not). A victim's
	/// player is not pointed back at it: the hurt feedback then skips the sprites, which have their own job.
	/// </summary>
	static Gladiator NewGladiator(PlayerData owner, bool victim = false)
	{
		Gladiator gladiator = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Gladiator" + owner.playerId);
			go.AddComponent<Health>();
			gladiator = go.AddComponent<Gladiator>();
			GameObject sprites = new GameObject("Sprites");
			sprites.transform.SetParent(go.transform);
			gladiator.spriteManager = sprites.AddComponent<GladiatorSpriteManager>();
		});
		gladiator.IdPlayer = owner.playerId;
		gladiator.PlayerData = owner;
		if (!victim)
			owner.CurrentGladiator = gladiator.gameObject;
		gladiator.SkillSystem = owner.GetComponent<ModifierSystem>();
		gladiator.SkillSystem.Author = gladiator.gameObject;
		gladiator.GetComponent<Health>().FullHeal();
		gladiator.RegenTimer = new GameTimer(gladiator.regenDelay, true);
		gladiator.RegenTimer.SetDone();
		return gladiator;
	}

	[Fact]
	public void TeammateIsSparedUnlessForced()
	{
		PlayerData[] p = Players(1, 1);
		Gladiator victim = NewGladiator(p[0], true);
		NewGladiator(p[1]);
		Health health = victim.GetComponent<Health>();

		Assert.Equal(0f, victim.OnHurt(p[1], null, 30f, false));
		Assert.Equal(100f, health.current);
		Assert.Equal(30f, victim.OnHurt(p[1], null, 30f, true));
		Assert.Equal(70f, health.current);
	}

	[Fact]
	public void HurtReturnsTheDamageDealtAfterEndurance()
	{
		PlayerData[] p = Players(1, 2);
		p[0].GetComponent<ModifierSystem>().AddModifier(new BasicModifierStat("tough", "", ModifierStatType.ENDURANCE, BasicModifierStat_UpdateType.ADD, 1f, 1));
		Gladiator victim = NewGladiator(p[0], true);
		NewGladiator(p[1]);

		// Endurance 2 halves the hit; the second one is held to the 50 left.
		Assert.Equal(50f, victim.OnHurt(p[1], null, 100f, false));
		Assert.False(victim.RegenTimer.IsDone());
		Assert.Equal(50f, victim.OnHurt(p[1], null, 160f, false));
		// The hit is credited to the attacker's player object, which the kill score reads.
		Assert.Equal(100f, victim.GetComponent<Health>().HitAuthors[p[1].gameObject]);
	}

	[Fact]
	public void AddScoreScalesByTheKillRatioAndSkipsTeammates()
	{
		PlayerData[] p = Players(1, 2, 1);
		ScoreRatio(10);

		Assert.Equal(15f, p[0].AddScore(p[1], 30f));
		Assert.Equal(0f, p[0].AddScore(p[2], 30f));
		Assert.Equal(0f, p[0].AddScore(p[0], 30f));
		Assert.Equal(15f, p[0].score);
	}

	[Fact]
	public void KillSharesTheScoreByDamageAndSplitsTheVictimsTeammateShare()
	{
		// victim, a, b, and the victim's teammate
		PlayerData[] p = Players(2, 1, 1, 2);
		ScoreRatio(20);
		Gladiator victim = NewGladiator(p[0], true);
		NewGladiator(p[1]);
		NewGladiator(p[2]);
		NewGladiator(p[3]);

		victim.OnHurt(p[1], null, 45f, false);
		victim.OnHurt(p[3], null, 20f, true);
		victim.OnHurt(p[2], null, 35f, false);
		victim.Dead(victim.GetComponent<Health>().LastHitAuthor);

		// The teammate's 20 is shared out between a and b.
		Assert.Equal(55f, p[1].score);
		Assert.Equal(45f, p[2].score);
		Assert.Equal(0f, p[3].score);
	}
}
