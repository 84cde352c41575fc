// The map's prefabs: what MapRule and the skills load under "Prefabs/MapContent/..." (the power-up spawner and its
// loot, the bush, the crate spawners with their crates, the ice path), and the pieces MapSetup hands to MapRule's
// inspector (particle wall piece, grille, map lamps).
using UnityEngine;
using UnityEngine.Networking;

public static class MapPrefabs
{
	public const string Content = "Prefabs/MapContent/";

	/// <summary>MapRule's inspector references, made with the other prefabs.</summary>
	public static BoxCollider2D ParticleCollision;
	public static GameObject Grille, OrangeLight, RedLight, BlueRedLight;

	public static void Register()
	{
		Resources.Register(Content + "SpawnerPowerUp", Engine.BuildPrefab("SpawnerPowerUp", go => go.AddComponent<PowerUpSpawner>()));
		Resources.Register(Content + "PowerUpLoot", Engine.BuildPrefab("PowerUpLoot", go =>
		{
			go.tag = "Loot";
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<PowerUpLoot>();
			go.AddComponent<Animator>();
			CircleCollider2D pickup = go.AddComponent<CircleCollider2D>();
			pickup.isTrigger = true;
			pickup.radius = 0.4f;
			Child("Light", go).AddComponent<Light>();
		}));
		Resources.Register(Content + "Bush", Engine.BuildPrefab("Bush", go =>
		{
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<Bush>();
		}));
		Resources.Register(Content + "IcePath", Engine.BuildPrefab("IcePath", go =>
		{
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<IcePath>();
			go.AddComponent<Animator>();
			go.AddComponent<BoxCollider2D>().isTrigger = true;
			Child("Particles", go);
		}));

		GameObject wood = Crate("Caisse", 60, 10, null);
		GameObject explosive = Crate("CaisseExplosif", 40, 10, Charge());
		// "All" boxes (boxModes 0): a crate tile may give an explosive one; "Wood" mode keeps to plain crates.
		CrateSpawner("SpawnerCaisse", wood, wood, wood, explosive);
		CrateSpawner("SpawnerCaisseOnly", wood);
		CrateSpawner("SpawnerPoubelle", Crate("Poubelle", 40, 5, null));
		CrateSpawner("SpawnerCaisseMetal", Crate("CaisseMetal", 150, 20, null));
		CrateSpawner("SpawnerCaisseExplosif", explosive);

		ParticleCollision = WallPiece("ParticleCollision").GetComponent<BoxCollider2D>();
		Grille = WallPiece("Grille");
		OrangeLight = Engine.BuildPrefab("OrangeMapLight", go => go.AddComponent<Light>().color = new Color(1f, 0.6f, 0.2f));
		RedLight = Engine.BuildPrefab("RedMapLight", go => go.AddComponent<Light>().color = Color.red);
		BlueRedLight = Engine.BuildPrefab("BlueRedMapLight", go =>
		{
			BlueRedLight pulse = go.AddComponent<BlueRedLight>();
			pulse.red = Child("Red", go).AddComponent<Light>();
			pulse.red.color = Color.red;
			pulse.blue = Child("Blue", go).AddComponent<Light>();
			pulse.blue.color = Color.blue;
		});
	}

	/// <summary>A static box on the "Wall" layer, sized by MapRule per tile.</summary>
	static GameObject WallPiece(string name)
	{
		return Engine.BuildPrefab(name, go =>
		{
			go.layer = LayerMask.NameToLayer("Wall");
			go.AddComponent<BoxCollider2D>();
		});
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>A breakable box on the "Caisse" layer: Destructible over Health, and a ModifierSystem so it can burn.</summary>
	static GameObject Crate(string name, int health, float score, GameObject spawnOnDead)
	{
		return Engine.BuildPrefab(name, go =>
		{
			go.layer = LayerMask.NameToLayer("Caisse");
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<Health>().maximum = health;
			Destructible destructible = go.AddComponent<Destructible>();
			destructible.scoreValue = score;
			destructible.spawnOnDead = spawnOnDead;
			go.AddComponent<ModifierSystem>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
		});
	}

	/// <summary>The explosive crate's charge: it blows up a second after the crate breaks.</summary>
	static GameObject Charge()
	{
		return Engine.BuildPrefab("ChargeCaisseExplosif", go =>
		{
			go.AddComponent<NetworkIdentity>();
			go.AddComponent<SpriteRenderer>();
			ExplodeInTime charge = go.AddComponent<ExplodeInTime>();
			charge.explosionLevel = 1f;
			charge.delay = 1f;
			charge.damage = 50f;
			charge.targetLayerMask = ~LayerMask.GetMask("Wall");
			charge.collisionLayerMask = LayerMask.GetMask("Wall");
		});
	}

	/// <summary>A crate spawner: one of the crates at start, again some time after it is broken, put on the
	/// network by GameObjectSpawnerNetworking.OnSpawn.</summary>
	static void CrateSpawner(string name, params GameObject[] crates)
	{
		Resources.Register(Content + "Caisse/" + name, Engine.BuildPrefab(name, go =>
		{
			GameObjectSpawner spawner = go.AddComponent<GameObjectSpawner>();
			spawner.delay = 30f;
			spawner.prefabsToSpawn = crates;
			spawner.onSpawn.AddPersistentListener(go.AddComponent<GameObjectSpawnerNetworking>(), "OnSpawn");
		}));
	}
}
