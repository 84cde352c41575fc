/*
 * Fixed rifle weapon data with constant stats and a do-nothing UpdateBullet hook. With these
 * numbers WeaponHolder gives each bullet 100 × 0.125 = 12.5 damage. Each shot adds 0.25 × 0.125 =
 * 0.03125 burn, so 32 back-to-back shots reach the burning threshold of 1.
 */
using UnityEngine;

public class WeaponDataTest : IWeaponData<WeaponEnum>
{

	public WeaponDataTest(IBulletComponent bulletPrefab)
	{
		this.BulletPrefab = bulletPrefab;
		
		// UpdateBullet is an empty delegate, so WeaponHolder.MakeBullet can invoke it and nothing
		// changes.
		this.UpdateBullet = delegate(GameObject author, WeaponHolder weaponHolder, IBulletComponent bullet) {};
	}
	
	public float DamagePerSecond { get { return 100; } }

	public float ShootDelay { get { return 0.125f; } }

	/// <summary>
	/// In degrees; MakeBullet randomises each bullet within ±6 of the aim.
	/// </summary>
	public float Inaccuracy { get { return 6; } }

	/// <summary>
	/// Extra bullets of a volley fan out in steps of 10 degrees.
	/// </summary>
	public float MultipleShotInaccuracy { get { return 10; } }
	
	public float BulletSize { get { return 1; } }

	public float BurnAddPerSecond { get { return 0.25f; } }

	public float BurnRemovePerSecond { get { return 0.5f; } }

	public float BurnCooldownDelay { get { return 1.5f; } }

	/// <summary>
	/// While burning, cooling runs at 0.5 / 1.5 ≈ 0.333 per second instead of 0.5.
	/// </summary>
	public float BurningPenaltyMult { get { return 1.5f; } }

	public float DistanceRatio { get { return 1f; } }

	public float SpeedRatio { get { return 1f; } }

	public float KnockbackPower { get { return 1f; } }

	public int BulletSoundId { get { return 0; } }


	public IBulletComponent BulletPrefab { get; set; }

	public System.Action<GameObject, WeaponHolder, IBulletComponent> UpdateBullet { get; private set; }

	public System.Action<GameObject, WeaponHolder, IBulletComponent> LateUpdateBullet { get; private set; }

	public System.Action<GameObject, WeaponHolder> BeforeShoot { get; private set; }

	public System.Action<GameObject, WeaponHolder> AfterShoot { get; private set; }

	public WeaponEnum WeaponType { get { return WeaponEnum.RIFLE; } }
}
