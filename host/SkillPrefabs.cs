// The prefabs the skills make that GameData names: the totem (the Totem skill's, dropped on a dash).
using UnityEngine;
using UnityEngine.Networking;

public static class SkillPrefabs
{
	static GameObject totem;

	public static void Register()
	{
		// A small breakable post: shots and explosions wear its health down (its author's own spare it), and at zero
		// Health calls Totem.OnDead. Its first child is the sprite the author's colour tints, whose first child is the light.
		totem = Engine.BuildPrefab("Totem", go =>
		{
			go.AddComponent<NetworkIdentity>();
			Totem post = go.AddComponent<Totem>();
			Health health = go.AddComponent<Health>();
			health.maximum = 50;
			health.onDead = new HealtOnDeadEvent();
			health.onDead.AddPersistentListener(post, "OnDead");
			go.AddComponent<Destructible>().scoreValue = 0;
			go.AddComponent<ModifierSystem>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
			GameObject sprite = Child("Sprite", go);
			sprite.AddComponent<SpriteRenderer>();
			Child("Light", sprite).AddComponent<Light>();
		});
	}

	public static void Assign(GameData data)
	{
		data.TotemPrefab = totem;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
