// The match's prefabs: the gladiator (with its corpse and blood), the basic bot player, the bullet, and the effect
// prefabs GameData names (explosion, respawn, smoke, floating text, burning, kamikaze charge).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public static class GamePrefabs
{
	/// <summary>S_GameManager's inspector references (MatchSetup hands them over).</summary>
	public static GameObject Gladiator, Bot;
	static Bullet bullet;
	static GameObject explosionOnDeath, explosion, respawn, floatingText, fumee, burning;

	public static void Register()
	{
		Gladiator = GladiatorPrefab();
		Bot = BotPrefab.Build();
		bullet = BulletPrefab();
		explosion = Engine.BuildPrefab("Explosion", go =>
		{
			Visual(go, 1f);
			Child("Light", go).AddComponent<Light>().range = 1f;
			Child("Aura", go).AddComponent<SpriteRenderer>();
		});
		respawn = Engine.BuildPrefab("Respawn", go => Visual(go, 1f));
		fumee = Engine.BuildPrefab("FumeeApparition", go => Visual(go, 1f));
		floatingText = Engine.BuildPrefab("FloatingText", go =>
		{
			go.AddComponent<TextMesh>();
			go.AddComponent<FloatingText>();
		});
		// Burning lasts the 4 s of the "Burn" damage over time.
		burning = Particles("BurningEffect", 3.5f, 0.5f);
		explosionOnDeath = Engine.BuildPrefab("ExplosionOnDeath", go =>
		{
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<SpriteRenderer>();
			ExplodeInTime charge = go.AddComponent<ExplodeInTime>();
			charge.explosionLevel = 1.5f;
			charge.delay = 1f;
			charge.targetLayerMask = ~LayerMask.GetMask("Wall");
			charge.collisionLayerMask = LayerMask.GetMask("Wall");
		});
	}

	public static void Assign(GameData data)
	{
		data.bulletPrefab = bullet;
		data.ExplosionPrefab = explosion;
		data.ExplosionOnDeathPrefab = explosionOnDeath;
		data.RespawnPrefab = respawn;
		data.FumeeApparitionPrefab = fumee;
		data.FloattingTextPrefab = floatingText;
		data.BurningEffectPrefab = burning;
		data.PowerUpLootPrefab = Resources.Load<GameObject>(MapPrefabs.Content + "PowerUpLoot");
	}

	/// <summary>The gladiator: body, motor, dash force, health (onDead -> Dead, onHeal -> OnHeal), weapon, the sprite body,
	/// the muzzle, and the children "AIView" (a bot's sight, off for humans), "MovementCollision", "SpecialCollision".</summary>
	static GameObject GladiatorPrefab()
	{
		GameObject corpse = Engine.BuildPrefab("Cadavre", go =>
		{
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<Force2DSimulation>();
			Body(Child("Sprite", go), false);
		});
		ParticleSystem blood = Particles("BloodSplash", 0.5f, 1f).GetComponent<ParticleSystem>();

		return Engine.BuildPrefab("Gladiator", go =>
		{
			go.tag = "Gladiator";
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<CircleCollider2D>().radius = 0.3f;
			MovementMotor2DOrtho motor = go.AddComponent<MovementMotor2DOrtho>();
			motor.movementType = MovementMotor_Type.WITHOUT_FORCE;
			motor.speedMax = 5f;
			motor.accelerationMod = 40f;
			motor.decelerationMod = 40f;
			go.AddComponent<Force2DSimulation>();
			go.AddComponent<WeaponHolder>();
			go.AddComponent<NetworkTransform2D>();

			Gladiator gladiator = go.AddComponent<Gladiator>();
			Health health = go.AddComponent<Health>();
			health.maximum = 100;
			health.onDead = new HealtOnDeadEvent();
			health.onDead.AddPersistentListener(gladiator, "Dead");
			health.onHeal = new UnityEvent();
			health.onHeal.AddPersistentListener(gladiator, "OnHeal");

			// A dash moves the gladiator 3 units in its 0.45 s; the corpse slides up to 2.
			gladiator.jumpForce = 3f;
			gladiator.shootOut = Child("ShootOut", go).transform;
			gladiator.shootOutDecal = 0.45f;
			gladiator.cadavrePrefab = corpse;
			gladiator.bloodSplash = blood;
			gladiator.spriteManager = Body(Child("Sprite", go), true);
			gladiator.spriteManager.effetDashSprite.gladiator = gladiator;
			gladiator.bloodProjection = Child("BloodProjection", go).AddComponent<ParticleSystem>();
			gladiator.bloodProjection.playOnAwake = false;

			// The sight reaches through everything but walls.
			GameObject view = Child("AIView", go);
			Sight2DListener sight = view.AddComponent<Sight2DListener>();
			sight.layersMask = ~LayerMask.GetMask("Wall");
			sight.collisionLayerMask = LayerMask.GetMask("Wall");
			sight.fieldOfViewAngle = 360f;
			view.SetActive(false);

			// The feet, inside the body's circle: own shots (which ignore the circle) never reach them.
			PolygonCollider2D feet = Child("MovementCollision", go).AddComponent<PolygonCollider2D>();
			feet.points = new[] { new Vector2(-0.2f, -0.2f), new Vector2(0.2f, -0.2f), new Vector2(0.2f, 0.1f), new Vector2(-0.2f, 0.1f) };

			GameObject special = Child("SpecialCollision", go);
			CircleCollider2D touch = special.AddComponent<CircleCollider2D>();
			touch.radius = 0.35f;
			touch.isTrigger = true;
			special.AddComponent<GladiatorSpecialCollision>();
		});
	}

	/// <summary>The parts GladiatorSpriteManager dresses and animates. The living gladiator also holds its arm, weapon,
	/// muzzle light, shot and smoke particles, dash trail, shadow, dash mark, back weapon, bubble, ultimate and heal.</summary>
	static GladiatorSpriteManager Body(GameObject go, bool living)
	{
		GladiatorSpriteManager body = go.AddComponent<GladiatorSpriteManager>();
		Func<string, GameObject, SpriteTileset> part = (name, parent) =>
		{
			GameObject p = Child(name, parent);
			p.AddComponent<SpriteRenderer>();
			p.AddComponent<Animator>();
			return p.AddComponent<SpriteTileset>();
		};
		body.tete = part("Tete", go);
		body.firetete = part("FireTete", go);
		body.torse = part("Torse", go);
		body.epaule = part("Epaule", go);
		body.tshirt = part("TShirt", go);
		body.chemise = part("Chemise", go);
		body.bandana = part("Bandana", go);
		body.pantalon = part("Pantalon", go);
		body.fumeeParticles = Child("Fumee", go).AddComponent<ParticleSystem>();
		body.fumeeParticles.playOnAwake = false;
		if (!living) return body;

		body.brasMouvement = Child("BrasMouvement", go).transform;
		GameObject arm = body.brasMouvement.gameObject;
		body.bras = part("Bras", arm);
		body.weaponSprite = Child("Arme", arm).AddComponent<SpriteRenderer>();
		body.bulletOut = Child("BulletOut", arm).transform;
		body.bulletOut.gameObject.AddComponent<Light>().intensity = 0f;
		body.bulletShot = Child("BulletShot", arm).AddComponent<ParticleSystem>();
		body.bulletShot.playOnAwake = false;
		body.bulletShot.loop = false;
		body.bulletShot.duration = 0.1f;
		body.bulletShot.startLifetime = 0.2f;
		// Kept while the gladiator lives; Dead lets it finish and go.
		body.bulletShot.gameObject.AddComponent<ParticleSystemExtension>().DestroyWhenFinish = false;
		body.trailRenderer = Child("Trail", go).AddComponent<TrailRenderer>();
		body.ombreSprite = Child("Ombre", go).AddComponent<SpriteRenderer>();
		body.effetDashSprite = Child("EffetDash", go).AddComponent<SpriteRenderer>().gameObject.AddComponent<PlayerInterfaceDashColor>();
		body.effetDashSprite.spriteIdBase = new[] { 100, 101, 102, 103, 104, 105 };
		body.secondaryWeaponHolderSprite = Child("ArmeSecondaire", go).AddComponent<SpriteRenderer>();
		body.bulleAnimator = Child("Bulle", go).AddComponent<SpriteRenderer>().gameObject.AddComponent<Animator>();
		body.ultimateAnimator = Child("Ultimate", go).AddComponent<SpriteRenderer>().gameObject.AddComponent<Animator>();
		body.healParticles = Child("Heal", go).AddComponent<ParticleSystem>();
		body.healParticles.playOnAwake = false;
		body.healParticles.loop = false;
		body.healParticles.duration = 0.5f;
		body.healParticles.startLifetime = 0.5f;
		return body;
	}

	/// <summary>The shot: a small solid round body that bounces off walls (the game decides whether it lives on), its
	/// synced state, and the "Trail" child.</summary>
	static Bullet BulletPrefab()
	{
		ParticleSystem impact = Particles("BulletImpact", 0.2f, 0.3f).GetComponent<ParticleSystem>();
		GameObject prefab = Engine.BuildPrefab("Bullet", go =>
		{
			go.layer = LayerMask.NameToLayer("Bullet");
			go.AddComponent<NetworkIdentity>();
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.mass = 0.01f;
			CircleCollider2D round = go.AddComponent<CircleCollider2D>();
			round.radius = 0.1f;
			round.sharedMaterial = new PhysicsMaterial2D { bounciness = 1f };
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			go.AddComponent<NetworkTransform2D>();
			go.AddComponent<BulletNetwork>();
			Bullet shot = go.AddComponent<Bullet>();
			shot.network = go.GetComponent<BulletNetwork>();
			shot.destroyEffect = impact;
			shot.explosionLayerMask = ~LayerMask.GetMask("Wall");
			shot.explosionCollisionLayerMask = LayerMask.GetMask("Wall");
			shot.hitOnWall = Resources.Load<AudioClip>("Sounds/Game/bullet_hit_wall");
			typeof(Bullet).GetField("rb", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(shot, body);
			Child("Trail", go).AddComponent<TrailRenderer>();
		});
		return prefab.GetComponent<Bullet>();
	}

	/// <summary>A sprite effect that plays its animation and goes after the given seconds.</summary>
	static void Visual(GameObject go, float seconds)
	{
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		go.AddComponent<DestroyAuto>().delay = seconds;
	}

	/// <summary>Particles that play once and remove themselves when done.</summary>
	static GameObject Particles(string name, float duration, float lifetime)
	{
		return Engine.BuildPrefab(name, go =>
		{
			ParticleSystem particles = go.AddComponent<ParticleSystem>();
			particles.loop = false;
			particles.duration = duration;
			particles.startLifetime = lifetime;
			go.AddComponent<ParticleSystemExtension>();
		});
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
