/*
 * Runs one pooled projectile whose tuning values live on the attached BulletNetwork, read from its
 * underscore fields and written through its Network_ setters. Dead parks the bullet in a static
 * pool, GetBufferedBullet hands it out again, and Reset places, aims, sounds and animates it;
 * Reset is run directly or retried from Update while needToReset is set. While live, the server or
 * any peer outside lockstep mode drives its velocity, ends it past DistanceMax and resolves hits,
 * bouncing off walls or calling Explode, which ends in Dead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class Bullet : IBulletComponent
{
	public BulletNetwork network;

	public ParticleSystem destroyEffect;

	[SerializeField]
	private Vector3 startPosition;

	[SerializeField]
	private Rigidbody2D rb;

	/// <summary>
	/// Last contact handled; OnCollisionEnter2D skips a new contact that comes within 0.1 s and 0.9
	/// units of it.
	/// </summary>
	private BulletContact previousContact;

	public bool canBurn;

	public LayerMask explosionLayerMask;

	public LayerMask explosionCollisionLayerMask;

	public AudioClip hitOnWall;

	/// <summary>
	/// Set at the start of Reset and cleared only at its end; if Reset returns early, Update calls
	/// it again every frame until it completes.
	/// </summary>
	public bool needToReset;

	private bool started;

	public bool isPositionPredicted = true;

	public float pitchBurnEffect = 0.1f;

	public float pitchBurnLimit = 0.75f;

	/// <summary>
	/// Pool shared by all bullets: Dead appends, GetBufferedBullet takes from the front. Entries
	/// whose object was destroyed compare equal to null and are pruned by CleanBufferedBullets.
	/// </summary>
	private static List<GameObject> bufferedBullets = new List<GameObject>();

	/// <summary>
	/// Player id whose collider this bullet currently ignores, or -1 when none, so Reset can
	/// restore that collision before applying the new author's.
	/// </summary>
	private int appliedPhysicsIdAuthor = -1;

	/// <summary>
	/// While true the bullet is pooled or awaiting reset: FixedUpdate holds it still, and Update,
	/// collisions and Explode skip it.
	/// </summary>
	public bool isArchived = true;

	public bool IsSpriteRotating
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._isSpriteRotating;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_isSpriteRotating = value;
		}
	}

	public float NextBurn
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._nextBurn;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_nextBurn = value;
		}
	}

	public bool NoTrail
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._noTrail;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_noTrail = value;
		}
	}

	public float TrailSizeMult
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._trailSizeMult;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_trailSizeMult = value;
		}
	}

	public override float Speed
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._speed;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_speed = value;
		}
	}

	public override float DistanceMax
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._distanceMax;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_distanceMax = value;
		}
	}

	public int BouncinessLevel
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._bouncinessLevel;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_bouncinessLevel = value;
		}
	}

	public float ExplosionLevel
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._explosionLevel;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_explosionLevel = value;
		}
	}

	public override int WeaponType
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._weaponType;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_weaponType = value;
		}
	}

	public int AnimationID
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._animationId;
		}
		set
		{
			this.GetComponent<BulletNetwork>().Network_animationId = value;
		}
	}

	public int PlayerIdAuthor
	{
		get
		{
			return this.GetComponent<BulletNetwork>()._playerIdAuthor;
		}
	}

	/// <summary>
	/// On a lockstep client each read copies the synced direction into the local value; the setter
	/// writes the synced field only on the server, so elsewhere a set changes only the local copy.
	/// </summary>
	public override Vector2 Direction
	{
		get
		{
			if (!NetworkServer.active && GameData.SINGLETON.lockstepMode)
			{
				base.Direction = this.GetComponent<BulletNetwork>()._currentDirection;
			}
			return base.Direction;
		}
		set
		{
			base.Direction = value;
			if (NetworkServer.active)
			{
				this.GetComponent<BulletNetwork>().Network_currentDirection = base.Direction;
			}
		}
	}

	public override GameObject Author
	{
		get
		{
			return base.Author;
		}
		set
		{
			base.Author = value;
			// Only a null author or one with a Gladiator updates the synced id, null becoming -1;
			// any other author leaves the previous id in place.
			if (value == null || value.GetComponent<Gladiator>() != null)
			{
				if (NetworkServer.active)
				{
					this.GetComponent<BulletNetwork>().Network_playerIdAuthor = ((value == null) ? (-1) : value.GetComponent<Gladiator>().IdPlayer);
				}
			}
		}
	}

	public static void CleanBufferedBullets()
	{
		for (int i = Bullet.bufferedBullets.Count - 1; i >= 0; i--)
		{
			if (Bullet.bufferedBullets[i] == null)
			{
				Bullet.bufferedBullets.RemoveAt(i);
			}
		}
	}

	public static void FullCleanBufferedBullets()
	{
		Bullet.bufferedBullets = new List<GameObject>();
	}

	public static Bullet GetBufferedBullet()
	{
		CleanBufferedBullets();
		if (Bullet.bufferedBullets.Count() > 0)
		{
			Bullet bullet = Bullet.bufferedBullets[0].GetComponent<Bullet>();
			Bullet.bufferedBullets.RemoveAt(0);
			return bullet;
		}
		return null;
	}

	/// <summary>
	/// Brings a pooled bullet back into play, optionally moving it first. Sprite and trail are
	/// hidden and the bullet marked pending before any check, so one not yet started or without a
	/// synced direction stays hidden and archived while Update retries.
	/// </summary>
	public void Reset(Vector3? newPosition)
	{
		if (newPosition.HasValue)
		{
			transform.position = newPosition.Value;
		}
		GetComponent<SpriteRenderer>().enabled = false;
		transform.FindChild("Trail").GetComponent<TrailRenderer>().Clear();
		transform.FindChild("Trail").gameObject.SetActive(false);
		this.needToReset = true;
		this.isArchived = true;
		if (!this.started || this.GetComponent<BulletNetwork>()._currentDirection == Vector2.zero)
		{
			return;
		}
		this.startPosition = transform.position.Duplicate();
		if (this.IsSpriteRotating)
		{
			transform.rotation = Tools.GetQuaternion2DFromDirection(this.Direction, 360f);
		}
		else
		{
			transform.rotation = Quaternion.Euler(Vector3.zero);
		}
		if (!NetworkServer.active)
		{
			base.Direction = this.GetComponent<BulletNetwork>()._currentDirection;
		}
		this.rb = this.GetComponent<Rigidbody2D>();
		this.previousContact = null;
		// Re-enables collision with the gladiator a reused bullet ignored for its previous author,
		// then ignores the current author so a shot cannot hit its shooter.
		if (this.appliedPhysicsIdAuthor >= 0)
		{
			GameObject previousAuthorObject = GameObject.FindGameObjectsWithTag("Gladiator").Where((GameObject g) => g.GetComponent<Gladiator>() != null && g.GetComponent<Gladiator>().IdPlayer == this.appliedPhysicsIdAuthor).FirstOrDefault();
			if (previousAuthorObject != null)
			{
				Physics2D.IgnoreCollision(GetComponent<Collider2D>(), previousAuthorObject.GetComponent<Collider2D>(), false);
			}
		}
		GameObject authorObject = GameObject.FindGameObjectsWithTag("Gladiator").Where((GameObject g) => g.GetComponent<Gladiator>() != null && g.GetComponent<Gladiator>().IdPlayer == this.PlayerIdAuthor).FirstOrDefault();
		if (authorObject != null)
		{
			Physics2D.IgnoreCollision(GetComponent<Collider2D>(), authorObject.GetComponent<Collider2D>(), true);
			this.appliedPhysicsIdAuthor = this.PlayerIdAuthor;
		}
		else
		{
			this.appliedPhysicsIdAuthor = -1;
		}
		// Only the shooter's own non-server client moves the bullet to its local gladiator's
		// shoot-out point, computed from the synced direction and the bullet's x scale.
		if (this.isPositionPredicted && !NetworkServer.active && PlayerData.LOCAL_PLAYERDATA.CurrentGladiator != null && PlayerData.LOCAL_PLAYERDATA.playerId == this.PlayerIdAuthor)
		{
			Gladiator localGladiator = PlayerData.LOCAL_PLAYERDATA.CurrentGladiator.GetComponent<Gladiator>();
			Vector3 shootOutPosition = localGladiator.GetShootOutPosition(this.GetComponent<BulletNetwork>()._currentDirection, transform.localScale.x);
			transform.position = shootOutPosition.Duplicate(transform.position.z);
		}
		if (this.WeaponType > -1)
		{
			WeaponEnum weaponEnum = (WeaponEnum)this.WeaponType;
			float volume = 0.5f;
			if (weaponEnum == WeaponEnum.SNIPER || weaponEnum == WeaponEnum.GOLDENGUN)
			{
				volume = 0.75f;
			}
			GameObject shooterObject = GameObject.FindGameObjectsWithTag("Gladiator").Where((GameObject g) => g.GetComponent<Gladiator>() != null && g.GetComponent<Gladiator>().IdPlayer == this.PlayerIdAuthor).FirstOrDefault();
			// Base volume is 0.5, or 0.75 for sniper and golden gun, halved when the shooter is a
			// ghost; a ghost sniper plays at 0.375.
			volume *= ((shooterObject == null || shooterObject.GetComponent<Gladiator>() == null || !shooterObject.GetComponent<Gladiator>().isGhost) ? 1f : 0.5f);
			bool isEquipable = this.WeaponType <= WeaponEnum_Extension.MaxWeaponEquipedId();
			// Pitch rises only for the local shooter's equipable weapon once NextBurn reaches
			// pitchBurnLimit: with the defaults, NextBurn 0.875 gives (0.875 - 0.75) / 0.25 * 0.1
			// = 0.05, so pitch 1.05, reaching 1.1 at NextBurn 1.
			float pitchOffset = (this.NextBurn < this.pitchBurnLimit || !isEquipable || this.PlayerIdAuthor != PlayerData.LOCAL_PLAYERDATA.playerId) ? 0f : ((this.NextBurn - this.pitchBurnLimit) / (1f - this.pitchBurnLimit) * this.pitchBurnEffect);
			SoundsData.INSTANCE.PlayBulletSound(weaponEnum.GetWeaponGameData(), transform.position.ToVector2(), volume, 1f + pitchOffset);
		}
		if (this.ExplosionLevel > 0f)
		{
			this.AnimationID = 2;
		}
		GetComponent<Animator>().SetInteger("IdAnimation", this.AnimationID);
		GetComponent<Animator>().SetInteger("AnimationRandom", Random.Range(0, 3));
		// Animation speed scales with Speed over DistanceMax, e.g. speed 12 over 6 units gives 2.
		GetComponent<Animator>().SetFloat("SpeedMod", this.Speed / this.DistanceMax);
		GetComponent<Animator>().SetTrigger("Update");
		GetComponent<SpriteRenderer>().enabled = true;
		GetComponent<SpriteRenderer>().flipY = false;
		if (this.NoTrail)
		{
			transform.FindChild("Trail").gameObject.SetActive(false);
		}
		else
		{
			// Trail width is 0.19 times TrailSizeMult, tapering to a third: a multiplier of 2
			// gives 0.38 down to about 0.127.
			transform.FindChild("Trail").GetComponent<TrailRenderer>().startWidth = 0.19f * this.TrailSizeMult;
			transform.FindChild("Trail").GetComponent<TrailRenderer>().endWidth = transform.FindChild("Trail").GetComponent<TrailRenderer>().startWidth / 3f;
			transform.FindChild("Trail").gameObject.SetActive(true);
			transform.FindChild("Trail").GetComponent<TrailRenderer>().Clear();
		}
		this.isArchived = false;
		this.needToReset = false;
	}

	private void Start()
	{
		if (!NetworkServer.active && !GameData.SINGLETON.lockstepMode)
		{
			GetComponent<NetworkTransform2D>().predictionMode = false;
			GetComponent<NetworkTransform2D>().interpolationMode = false;
		}
		this.started = true;
	}

	private void FixedUpdate()
	{
		// Velocity is set only here; on lockstep clients a live bullet's velocity is left as it
		// is.
		if (this.isArchived)
		{
			this.rb.velocity = Vector2.zero;
		}
		else if (NetworkServer.active || !GameData.SINGLETON.lockstepMode)
		{
			this.rb.velocity = this.Direction * this.Speed;
		}
	}

	private void Update()
	{
		if (this.needToReset)
		{
			this.Reset(null);
		}
		if (!this.isArchived)
		{
			if (NetworkServer.active || !GameData.SINGLETON.lockstepMode)
			{
				// Distance is from startPosition; e.g. DistanceMax 8 ends the bullet on the first
				// frame it is more than 8 units from where Reset placed it.
				if (Vector3.Distance(this.startPosition, transform.position) > this.DistanceMax)
				{
					this.Dead();
					return;
				}
				// Adopts the direction physics gave the body after a bounce; a zero velocity is
				// skipped so a stalled bullet keeps its last direction.
				if (!this.Direction.Equals(this.rb.velocity.normalized) && this.rb.velocity.normalized != Vector2.zero)
				{
					this.Direction = this.rb.velocity.normalized;
				}
			}
			this.UpdateBushCollision();
			if (this.IsSpriteRotating)
			{
				transform.rotation = Tools.GetQuaternion2DFromDirection(this.Direction, 360f);
				GetComponent<SpriteRenderer>().flipY = (this.Direction.x > 0f);
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D coll)
	{
		// Only live bullets on the server or a non-lockstep peer react, and never to their author
		// object or any gladiator with the author's player id.
		if (!this.isArchived && (NetworkServer.active || !GameData.SINGLETON.lockstepMode) && !coll.gameObject.Equals(this.Author) && (coll.gameObject.GetComponent<Gladiator>() == null || coll.gameObject.GetComponent<Gladiator>().IdPlayer != this.PlayerIdAuthor))
		{
			bool hitTarget = false;
			// A contact is processed unless the previous one's object still exists, is under 0.1 s
			// old and lay within 0.9 units: a hit 0.05 s and 0.5 units after the last is ignored.
			if (this.previousContact == null || this.previousContact.obj == null || coll == null || coll.gameObject == null || !(this.previousContact.time + 0.1f > Time.timeSinceLevelLoad) || !(Vector2.Distance(this.previousContact.position, transform.position.ToVector2()) < 0.9f))
			{
				Gladiator gladiator = coll.gameObject.GetComponent<Gladiator>();
				Destructible destructible = coll.gameObject.GetComponent<Destructible>();
				if (gladiator != null || destructible != null)
				{
					hitTarget = true;
					// Non-explosive bullets deal direct damage on the server; explosive ones deal
					// theirs through Explode.
					if (NetworkServer.active && this.ExplosionLevel <= 0f)
					{
						GameCoreFunction.Damage(coll.gameObject, this.DamagePower, this.Author.GetComponent<PlayerData>(), gameObject, this.canBurn, false);
					}
				}
				// Gladiators and destructibles always end the bullet; walls consume a bounce
				// level, so BouncinessLevel 2 survives two wall hits and explodes on the third.
				if (hitTarget || this.BouncinessLevel <= 0)
				{
					this.Explode();
				}
				else
				{
					Object.Instantiate(this.destroyEffect, transform.position, Quaternion.identity);
					this.BouncinessLevel--;
					if (this.hitOnWall != null)
					{
						SoundsData.INSTANCE.PlayClip(this.hitOnWall, transform.position.ToVector2(), 0.25f, Random.Range(0.95f, 1.05f));
					}
				}
				this.previousContact = new BulletContact
				{
					obj = coll.gameObject,
					time = Time.timeSinceLevelLoad,
					position = transform.position.ToVector2()
				};
			}
		}
	}

	/// <summary>
	/// Ends a live bullet: on the server an explosive one damages, pushes and screen-shakes
	/// gladiators in range; a plain one plays the wall sound; either way Dead pools it.
	/// </summary>
	private void Explode()
	{
		if (!this.isArchived)
		{
			if (NetworkServer.active && this.ExplosionLevel > 0f)
			{
				Explosion explosion = GameCoreFunction.BuildExplosion(this.ExplosionLevel, this.explosionLayerMask, this.explosionCollisionLayerMask);
				explosion.Apply(transform.position.ToVector2(), delegate(GameObject go)
				{
					GameCoreFunction.Damage(go, this.DamagePower, this.Author.GetComponent<PlayerData>(), gameObject, this.canBurn, true);
				}, delegate(GameObject go, Vector2 push)
				{
					if (go.GetComponent<Gladiator>() != null)
					{
						go.GetComponent<Gladiator>().PushPlayer(push);
					}
				}, delegate(GameObject go)
				{
					if (go.GetComponent<Gladiator>() != null)
					{
						Vector2 origin = transform.position.ToVector2();
						// Shake falls off linearly with distance: radius 4 and a gladiator 1 unit
						// away give ratio 0.75 and a shake of length 1.5 pointing away from the
						// blast.
						float ratio = 1f - Vector2.Distance(origin, go.transform.position.ToVector2()) / explosion.RadiusTotal;
						if (ratio > 0f)
						{
							Vector2 shake = (go.transform.position.ToVector2() - origin).normalized * ratio * 2f;
							PlayerData playerData = go.GetComponent<Gladiator>().PlayerData;
							if (playerData.IsPlayer)
							{
								playerData.PlayerNetwork.RpcScreenShake(shake, 0f);
							}
						}
					}
				});
			}
			if (this.ExplosionLevel <= 0f)
			{
				SoundsData.INSTANCE.PlayClip(this.hitOnWall, transform.position.ToVector2(), 0.25f, Random.Range(0.95f, 1.05f));
			}
			this.Dead();
		}
	}

	/// <summary>
	/// Returns the bullet to the pool and archives it; the direction is saved first because both
	/// local and synced values are zeroed right after.
	/// </summary>
	public void Dead()
	{
		Bullet.bufferedBullets.Add(gameObject);
		Vector2 direction = this.Direction;
		this.Direction = Vector2.zero;
		GetComponent<BulletNetwork>().Network_currentDirection = Vector2.zero;
		this.isArchived = true;
		transform.FindChild("Trail").GetComponent<TrailRenderer>().Clear();
		transform.FindChild("Trail").gameObject.SetActive(false);
		GetComponent<SpriteRenderer>().enabled = false;
		Vector3 lastPosition = transform.position.Duplicate();
		transform.position = new Vector3(-10000f, -10000f, 10000f);
		if (!(GameState.INSTANCE.State == GameStateEnum.FINISH))
		{
			Vector3 effectPosition = lastPosition;
			float offset = Random.Range(0.1f, 0.5f);
			// The effect goes a little further along the path, by the direction kept before zeroing.
			effectPosition += direction.ToVector3(0f) * offset;
			// Plain bullets spawn destroyEffect; explosive ones only spawn the explosion's
			// graphics and sound, offset 0.1 toward negative z, as their damage was applied in
			// Explode.
			if (this.ExplosionLevel <= 0f)
			{
				Object.Instantiate(this.destroyEffect, effectPosition, Quaternion.identity);
			}
			else
			{
				Explosion explosion = GameCoreFunction.BuildExplosion(this.ExplosionLevel, this.explosionLayerMask, this.explosionCollisionLayerMask);
				explosion.InstantiateGraphicsAndSounds(effectPosition + Vector3.back * 0.1f);
			}
		}
	}

	private void OnDestroy()
	{
		if (GameState.INSTANCE != null && GameState.INSTANCE.State != GameStateEnum.FINISH)
		{
		}
	}

	/// <summary>
	/// For each gladiator hidden in a bush, other than the author, collision is ignored while it is
	/// bush-invisible to the author and the bullet cannot burn, and restored otherwise; this runs
	/// every live frame on every peer.
	/// </summary>
	public void UpdateBushCollision()
	{
		GameObject authorObject = GameObject.FindGameObjectsWithTag("Gladiator").Where((GameObject g) => g.GetComponent<Gladiator>() != null && g.GetComponent<Gladiator>().IdPlayer == this.PlayerIdAuthor).FirstOrDefault();
		if (Bush.hiddenGladiators != null)
		{
			foreach (int bushId in Bush.hiddenGladiators.Keys)
			{
				foreach (GladiatorBushData gbd in Bush.hiddenGladiators[bushId])
				{
					if (gbd.gladiator != null && gbd.gladiator.IdPlayer != this.PlayerIdAuthor)
					{
						bool ignore = gbd.gladiator.IsBushInvisible((authorObject == null) ? null : authorObject.GetComponent<Gladiator>()) && !this.canBurn;
						Physics2D.IgnoreCollision(GetComponent<Collider2D>(), gbd.gladiator.GetComponent<Collider2D>(), ignore);
					}
				}
			}
		}
	}

	/// <summary>
	/// Multiplies the current x scale, so repeated calls compound: two calls with 2 give four times
	/// the width.
	/// </summary>
	public void UpdateXSize(float xSize)
	{
		transform.localScale = new Vector3(transform.localScale.x * xSize, transform.localScale.y, transform.localScale.z);
	}

	internal class BulletContact
	{
		public GameObject obj;

		public float time;

		public Vector2 position;
	}
}
