using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Breakable map object (crate, bin): its Health is scaled by GameState.boxHpRatio, and the player
/// whose hit breaks it gains scoreValue scaled by GameState.boxScoreRatio (20 = 100 %). On breaking
/// it leaves spawnOnDead behind (the explosive crate's charge), if any, and is removed.
/// </summary>
[RequireComponent(typeof(Health))]
public class Destructible : NetworkBehaviour
{
	public float scoreValue = 10f;

	public GameObject spawnOnDead;

	[SyncVar]
	public bool isDead;

	private Health health;

	/// <summary>
	/// Holds the modifiers put on the object, such as burning; null when it has none.
	/// </summary>
	public ModifierSystem ModifierSystem
	{
		get { return GetComponent<ModifierSystem>(); }
	}

	void Start()
	{
		health = GetComponent<Health>();
		if (NetworkServer.active)
		{
			health.maximum = Mathf.CeilToInt(health.maximum * (GameState.INSTANCE.boxHpRatio / 20f));
			health.current = health.maximum;
		}
	}

	/// <summary>
	/// Server only. Returns the damage the object took.
	/// </summary>
	public float Hurt(PlayerData attacker, GameObject used, float damage)
	{
		if (isDead)
			return 0f;

		if (health == null)
			health = GetComponent<Health>();

		float dealt = health.Hit(attacker != null ? attacker.gameObject : null, damage);

		if (health.current <= 0f)
		{
			Break(attacker);
		}

		return dealt;
	}

	private void Break(PlayerData breaker)
	{
		isDead = true;

		if (breaker != null)
		{
			breaker.score += Mathf.Round(scoreValue * (GameState.INSTANCE.boxScoreRatio / 20f));
		}

		if (spawnOnDead != null)
		{
			GameObject go = Instantiate(spawnOnDead, transform.position.Duplicate(), Quaternion.identity) as GameObject;
			ExplodeInTime explodeInTime = go.GetComponent<ExplodeInTime>();
			if (explodeInTime != null)
				explodeInTime.Author = breaker;
			NetworkServer.Spawn(go);
		}

		NetworkServer.Destroy(gameObject);
	}
}
