/*
 * Applies an explosion's effects to nearby objects and spawns its visual and sound effects. Apply
 * finds colliders on passLayerMask inside RadiusTotal and drops any that RaycastTools.isOnRayCast
 * rejects. It hands each remaining object to caller callbacks for damage, push and contact.
 * InstantiateGraphicsAndSounds is separate and only uses RadiusDamage to scale the effect.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Explosion
{
	private float forcePower;
	private LayerMask passLayerMask;
	private LayerMask collisionLayerMask;
	
	public Explosion(float radiusDamage, float radiusTotal, float forcePower, LayerMask passLayerMask, LayerMask collisionLayerMask)
	{
		this.RadiusDamage = radiusDamage;
		this.RadiusTotal = radiusTotal;
		this.forcePower = forcePower;
		this.passLayerMask = passLayerMask;
		this.collisionLayerMask = collisionLayerMask;
	}
	
	public float RadiusDamage { get; set; }
	
	public float RadiusTotal { get; set; }
	
	/// <summary>
	/// Callback order per object is onHit, if it is within RadiusDamage, then onPush, if it has a
	/// Rigidbody2D and positive force, then onContact for every object that passes the raycast
	/// check.
	/// </summary>
	public void Apply(Vector2 position, Action<GameObject> onHit, Action<GameObject, Vector2> onPush, Action<GameObject> onContact)
	{
		Collider2D[] cols = Physics2D.OverlapCircleAll(position, this.RadiusTotal, this.passLayerMask);
		foreach (Collider2D col in cols)
		{
			if (!RaycastTools.isOnRayCast(position, col.gameObject, RadiusTotal, this.passLayerMask, this.collisionLayerMask)) continue;
			if (Vector2.Distance(position, col.gameObject.transform.position.ToVector2()) <= this.RadiusDamage)
			{
				onHit(col.gameObject);
			}
			Rigidbody2D enemyRigi = col.gameObject.GetComponent<Rigidbody2D>();
			if (enemyRigi != null)
			{
				// Force fades linearly with the distance of the object's transform, not its
				// collider: RadiusTotal 4 at distance 1 gives 0.75 × forcePower.
				float forcePor = 1 - Vector2.Distance(position, col.gameObject.transform.position.ToVector2()) / this.RadiusTotal;
				// The overlap test uses collider bounds, so a collider can touch the circle while
				// its transform lies beyond RadiusTotal; forcePor is then zero or negative and no
				// push is sent.
				if (forcePor > 0)
				{
					Vector2 forceDirection = (col.gameObject.transform.position.ToVector2() - position).normalized * forcePor * this.forcePower;
				
					onPush(col.gameObject, forceDirection);
				}
			}

			onContact(col.gameObject);
		}
		
	}
	
	public void InstantiateGraphicsAndSounds(Vector3 position)
	{
		GameObject exp = Object.Instantiate(GameData.SINGLETON.ExplosionPrefab, position, Quaternion.identity) as GameObject;
		
		float sizeFactor = (this.RadiusDamage - 0.5f) * 2f;
		sizeFactor *= UnityEngine.Random.Range(0.95f, 1.05f);

		Color col = exp.GetComponent<SpriteRenderer>().color;
		exp.GetComponent<SpriteRenderer>().color = new Color(col.r, col.g, col.b, UnityEngine.Random.Range(0.5f, 0.75f));
	
		exp.GetComponent<Animator>().SetFloat("size", Mathf.Round(this.RadiusDamage));
		// In low quality the light range is multiplied by 0; otherwise it scales with
		// RadiusDamage.
		exp.transform.FindChild("Light").GetComponent<Light>().range *= (!GameOptions.IsGraphicHighQuality ? 0f : this.RadiusDamage);
	
		GameObject wallLayer = GameObject.FindGameObjectWithTag("WallLayer");
		// The aura takes the wall layer's z and is nudged 0.001 along +z.
		Vector3 auraPosition = position.Duplicate(wallLayer.transform.position.z) + Vector3.forward * 0.001f;
		exp.transform.FindChild("Aura").transform.position = auraPosition;

		SoundsData.INSTANCE.PlayGameSound(SoundsGame_Enum.WEAPONS_EXPLOSION, position.ToVector2(), 0.75f, UnityEngine.Random.Range(0.95f, 1.05f));
	}

}
