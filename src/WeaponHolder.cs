/*
 * Gates shooting for one weapon with a fire-rate timer and a burn gauge, and spawns networked
 * bullets. SetWeaponData must come first, because it creates both timers; CanShoot returns false
 * until a weapon is set. Shoot checks CanShoot, fires 1 + BonusBulletCount bullets through
 * MakeBullet, restarts the fire timer and adds burn. Update lowers CurrentBurnPourc once
 * burnCooldown has run out since the last shot.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WeaponHolder : MonoBehaviour
{
	public IWeaponData<WeaponEnum> CurrentWeaponData { get; private set; }

	/// <summary>
	/// Burn gauge. Reaching 1 starts burning, and burning only ends when the gauge falls back to 0,
	/// so the weapon stays blocked across the whole descent.
	/// </summary>
	public float CurrentBurnPourc { get; set; }

	public bool IsBurning { get; private set; }

	public int BonusBulletCount { get; set; }

	private GameTimer shootDelay;
	private GameTimer burnCooldown;
	/// <summary>
	/// When false, shots add no burn and IsBurning does not block CanShoot.
	/// </summary>
	public bool isBurnDependant = true;
	
	private void Awake()
	{
		this.BonusBulletCount = 0;
	}
	
	private void Update()
	{
		if(this.CurrentWeaponData == null) return;
		
		if(this.burnCooldown != null)
		{
			if(!this.IsBurning && this.CurrentBurnPourc >= 1)
			{
				this.IsBurning = true;
				this.burnCooldown.Reset();
			}
			if(this.burnCooldown.IsDone())
			{
				// Cooling starts only after ShootDelay + BurnCooldownDelay with no shot, and is
				// divided by BurningPenaltyMult while burning.
				this.CurrentBurnPourc -= this.CurrentWeaponData.BurnRemovePerSecond * Time.deltaTime * (!this.IsBurning ? 1f : 1f / this.CurrentWeaponData.BurningPenaltyMult);
				if(this.CurrentBurnPourc < 0) this.CurrentBurnPourc = 0;
			}
			if(this.IsBurning && this.CurrentBurnPourc <= 0)
			{
				this.IsBurning = false;
			}
		}
	}
	
	public void SetWeaponData(IWeaponData<WeaponEnum> weaponData)
	{
		this.CurrentWeaponData = weaponData;
		
		this.shootDelay = new GameTimer(this.CurrentWeaponData == null ? 0 : this.CurrentWeaponData.ShootDelay, true);
		// Both timers start done, so the first shot is not delayed.
		this.shootDelay.SetDone();
		
		this.burnCooldown = new GameTimer(this.CurrentWeaponData == null ? 0 : this.CurrentWeaponData.ShootDelay + this.CurrentWeaponData.BurnCooldownDelay, true);
		this.burnCooldown.SetDone();
		
		this.IsBurning = false;
	}

	public bool CanShoot()
	{
		if(this.CurrentWeaponData == null) return false;

		// The delay is re-read on each check, so a changed ShootDelay applies without calling
		// SetWeaponData again.
		this.shootDelay.SetDelay(this.CurrentWeaponData.ShootDelay);
		
		if(!this.shootDelay.IsDone()) return false;

		if(this.isBurnDependant)
		{
			if(this.IsBurning) return false;
		}
		
		return true;
	}
	
	public bool Shoot(Vector3 spawnPosition, Vector2 shootDirection, out int shootedBullets)
	{
		shootedBullets = 0;

		if(!this.CanShoot()) return false;
		
		this.CurrentWeaponData.BeforeShoot(this.gameObject, this);

		int rand = Random.Range(0, 2);

		// Bullet 0 follows the aim. Extra bullets alternate sides at MultipleShotInaccuracy ×
		// ((i-1)/2 + 1); rand picks which side comes first.
		for(int bulletIndex = 0; bulletIndex <= this.BonusBulletCount; bulletIndex++)
		{
			if(bulletIndex == 0)
			{
				this.MakeBullet(bulletIndex, spawnPosition, shootDirection);
			}
			else
			{
				// With rand 0 and a step of 10, bullets 1 to 4 get +10, -10, +20 and -20 degrees;
				// with rand 1 the signs flip.
				float angleShoot = shootDirection.ToAngle(false) + ((bulletIndex + rand) % 2 != 0 ? 1 : -1) * this.CurrentWeaponData.MultipleShotInaccuracy * ((bulletIndex - 1) / 2 + 1);
				Vector2 direction = Tools.GetVectorDirectionFromAngle(angleShoot); 
				this.MakeBullet(bulletIndex, spawnPosition, direction);
			}
		}
		shootedBullets = this.BonusBulletCount + 1;
        this.shootDelay.Reset();
        
        
        if (this.isBurnDependant)
        {
            // Burn grows by BurnAddPerSecond × delay, so continuous fire adds BurnAddPerSecond per
            // second.
            this.CurrentBurnPourc += this.CurrentWeaponData.BurnAddPerSecond * this.shootDelay.GetDelay();
		    this.burnCooldown.Reset();
        }

		this.CurrentWeaponData.AfterShoot(this.gameObject, this);
		
		return true;
	}
	
	public GameObject MakeBullet(int id, Vector3 spawnPosition, Vector2 shootDirection)
	{
		// Random offset in [-Inaccuracy, +Inaccuracy] degrees, applied to every bullet including
		// the fanned extras.
		float angleShoot = shootDirection.ToAngle(false) + (-1f * this.CurrentWeaponData.Inaccuracy + Random.Range(0f, this.CurrentWeaponData.Inaccuracy * 2f));
		Vector2 direction = Tools.GetVectorDirectionFromAngle(angleShoot); 
							
		bool launch = false;
							
		//Bullet update
		Vector3 bulletPosition = new Vector3(spawnPosition.x, spawnPosition.y, spawnPosition.z);
		Quaternion angle = Tools.GetQuaternion2DFromDirection(direction, 360f);
		// A buffered bullet is reused when one exists; only a new instance is network-initialised
		// and later spawned.
		Bullet bulletInstance = Bullet.GetBufferedBullet();
		if(bulletInstance == null)
		{
			launch = true;
			bulletInstance = Object.Instantiate(this.CurrentWeaponData.BulletPrefab, bulletPosition, angle) as Bullet;
			bulletInstance.GetComponent<BulletNetwork>().InitNetwork();
		}
		bulletInstance.GetComponent<BulletNetwork>().CleanNetwork();
		bulletInstance.Author = this.gameObject;
		bulletInstance.Direction = direction;
		// Damage per bullet is DPS × ShootDelay, so damage per second stays DamagePerSecond at any
		// fire rate.
		bulletInstance.DamagePower = this.CurrentWeaponData.DamagePerSecond * this.CurrentWeaponData.ShootDelay;
		
		bulletInstance.transform.localScale = new Vector3(bulletInstance.transform.localScale.x * this.CurrentWeaponData.BulletSize, bulletInstance.transform.localScale.y * this.CurrentWeaponData.BulletSize, bulletInstance.transform.localScale.z);
		// Distance and speed are multiplied into the prefab's values that CleanNetwork put back.
		bulletInstance.DistanceMax *= this.CurrentWeaponData.DistanceRatio;
		bulletInstance.Speed *= this.CurrentWeaponData.SpeedRatio;
		// Only the first bullet of a volley gets its weapon type set; the extra bullets keep the
		// prefab's.
		if(id == 0)
		{
			bulletInstance.WeaponType = (int)this.CurrentWeaponData.WeaponType;
		}
		
		// Stops the bullet from colliding with the shooter's own collider.
		Physics2D.IgnoreCollision(bulletInstance.GetComponent<Collider2D>(), this.gameObject.GetComponent<Collider2D>(), true);
		
		// The hooks run after the base setup, so they can override any value set above.
		this.CurrentWeaponData.UpdateBullet(this.gameObject, this, bulletInstance);
		this.CurrentWeaponData.LateUpdateBullet(this.gameObject, this, bulletInstance);
		
		if(launch)
		{
			// Spawning happens after all setup, so a new bullet reaches clients already
			// configured.
			NetworkServer.Spawn(bulletInstance.gameObject);
		}
		
		bulletInstance.GetComponent<BulletNetwork>().RpcReset(spawnPosition);

		return bulletInstance.gameObject;
	}
	
	public void ReloadShot(float reloadTime)
	{
		// This acts only when the remaining wait is under reloadTime. It marks the timer done and
		// then passes -reloadTime to AddTime.
		if(this.shootDelay != null && this.shootDelay.GetTimeleft() < reloadTime)
		{
			this.shootDelay.SetDone();
			this.shootDelay.AddTime(-reloadTime);
		}
	}
}
