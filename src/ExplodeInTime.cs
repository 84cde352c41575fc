/*
 * Counts down a placed explosive. After delay seconds the server builds an explosion that damages,
 * pushes and screen-shakes gladiators in range, then destroys the object, and OnDestroy on each
 * peer spawns the explosion's graphics and sound unless the game has finished. Every peer flashes
 * the sprite between a red default shader and a white text shader, swapping to the mine sprite
 * when isMine is set. explosionLevel and isMine are sync vars written and read by hand through the
 * dirty-bit serializer on channel 2.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 2)]
public class ExplodeInTime : NetworkBehaviour
{
	[SyncVar]
	public float explosionLevel;

	[SyncVar]
	public bool isMine;

	public float delay;

	public float damage;

	public LayerMask targetLayerMask;

	public LayerMask collisionLayerMask;

	private GameTimer timer;

	private GameTimer timerTilt;

	private Shader shaderGUItext;

	private Shader shaderGUIclassic;

	public Sprite mine;


	public PlayerData Author
	{
		get;
		set;
	}

	private void Start()
	{
		// The 0.125 s timer paces the sprite flashing below; delay sets the explosion countdown.
		this.timer = new GameTimer(this.delay, true);
		this.timerTilt = new GameTimer(0.125f, true);
		this.shaderGUIclassic = Shader.Find("Sprites/Default");
		this.shaderGUItext = Shader.Find("GUI/Text Shader");
	}

	private void Update()
	{
		if (this.isMine)
		{
			GetComponent<SpriteRenderer>().sprite = this.mine;
		}
		if (NetworkServer.active)
		{
			this.timer.SetDelay(this.delay);
			if (this.timer.IsDone())
			{
				Explosion explosion = GameCoreFunction.BuildExplosion(this.explosionLevel, this.targetLayerMask, this.collisionLayerMask);
				explosion.Apply(transform.position.ToVector2(), delegate(GameObject go)
				{
					// Author is not a sync var; damage is credited to the server's value of it.
					GameCoreFunction.Damage(go, this.damage, this.Author, gameObject, false, true);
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
						// Shake falls off linearly: radius 4 and distance 2 give ratio 0.5, a
						// shake of length 1 pointing away from the blast.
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
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		if (this.timerTilt.IsDone())
		{
			this.timerTilt.ResetSynchro();
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			// Toggles every 0.125 s, so a full red-white cycle takes 0.25 s.
			if (spriteRenderer.material.shader.Equals(this.shaderGUItext))
			{
				spriteRenderer.material.shader = this.shaderGUIclassic;
				spriteRenderer.color = Color.red;
			}
			else
			{
				spriteRenderer.material.shader = this.shaderGUItext;
				spriteRenderer.color = Color.white;
			}
		}
	}

	private void OnDestroy()
	{
		if (GameState.INSTANCE != null && GameState.INSTANCE.State != GameStateEnum.FINISH)
		{
			Explosion explosion = GameCoreFunction.BuildExplosion(this.explosionLevel, this.targetLayerMask, this.collisionLayerMask);
			explosion.InstantiateGraphicsAndSounds(transform.position + Vector3.back * 0.1f);
		}
	}

	private void UNetVersion()
	{
	}

	/// <summary>
	/// Dirty bit 1 is explosionLevel and 2 is isMine; OnSerialize and OnDeserialize test the same
	/// bits.
	/// </summary>
	public float NetworkexplosionLevel
	{
		get
		{
			return this.explosionLevel;
		}
		set
		{
			base.SetSyncVar<float>(value, ref this.explosionLevel, 1u);
		}
	}

	public bool NetworkisMine
	{
		get
		{
			return this.isMine;
		}
		set
		{
			base.SetSyncVar<bool>(value, ref this.isMine, 2u);
		}
	}

	public override int GetNetworkChannel()
	{
		return 2;
	}

	/// <summary>
	/// A full write sends both values with no mask. Otherwise the mask goes first once, then each
	/// changed value in bit order; with nothing changed only the mask is written and false is
	/// returned.
	/// </summary>
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool wroteDirtyBits;
		if (forceAll)
		{
			writer.Write(this.explosionLevel);
			writer.Write(this.isMine);
			wroteDirtyBits = true;
		}
		else
		{
			wroteDirtyBits = false;
			if ((this.syncVarDirtyBits & 1u) != 0u)
			{
				if (!wroteDirtyBits)
				{
					writer.WritePackedUInt32(this.syncVarDirtyBits);
					wroteDirtyBits = true;
				}
				writer.Write(this.explosionLevel);
			}
			if ((this.syncVarDirtyBits & 2u) != 0u)
			{
				if (!wroteDirtyBits)
				{
					writer.WritePackedUInt32(this.syncVarDirtyBits);
					wroteDirtyBits = true;
				}
				writer.Write(this.isMine);
			}
			if (!wroteDirtyBits)
			{
				writer.WritePackedUInt32(this.syncVarDirtyBits);
			}
		}
		return wroteDirtyBits;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		if (initialState)
		{
			this.explosionLevel = reader.ReadSingle();
			this.isMine = reader.ReadBoolean();
		}
		else
		{
			// Reads must follow the writer's order, explosionLevel before isMine, or later fields
			// misalign.
			int dirtyBits = (int)reader.ReadPackedUInt32();
			if ((dirtyBits & 1) != 0)
			{
				this.explosionLevel = reader.ReadSingle();
			}
			if ((dirtyBits & 2) != 0)
			{
				this.isMine = reader.ReadBoolean();
			}
		}
	}
}
