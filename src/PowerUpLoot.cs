/*
 * A networked pickup that turns into a PowerUp when a Gladiator touches it on the server. Start
 * sets its visuals from the synced fields, and Update keeps it on the radar. OnTriggerEnter2D
 * builds and runs the power, replaces any power of the same category, and sends sounds and text.
 * It then grants an extra effect for a full pickup, and finally removes and destroys the object.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Power and delayRatio SyncVars: animator type and pickup light are set from them, so client
/// visuals follow the server's values.
/// </summary>
[NetworkSettings(channel = 2)]
public class PowerUpLoot : NetworkBehaviour {

	[SyncVar]
	public int _power;
	/// <summary>
	/// The setter ignores writes when no server is running, so only the server changes the synced
	/// value.
	/// </summary>
	public PowerUpEnum Power {
		get {
			return (PowerUpEnum) _power;
		}
		set {
			if(NetworkServer.active) {
				_power = (int) value;
			}
		}
	}
	public PowerUpSpawner spawnerAuthor;
	[SyncVar]
	public float delayRatio = 1;

	void Start() {
		Animator animator = this.GetComponent<Animator> ();
		animator.SetInteger ("type", this._power);

		// Set light color
		Light light = this.transform.FindChild ("Light").GetComponent<Light> ();
		// Only pickups with more than 99% of their time left get a light colored by category.
		// Partial ones, such as a dropped power whose time was partly used, have the light turned
		// off.
		if (delayRatio > 0.99) {
			switch (this.Power.GetPowerUpType ()) {
			case PowerUpTypeEnum.WEAPON:
				light.color = new Color (1.0F, 101F / 255F, 0.0F);
				break;
			case PowerUpTypeEnum.BONUS:
				light.color = new Color (112F / 255F, 184F / 255F, 64F / 255F);
				break;
			case PowerUpTypeEnum.ULTIMATE:
				light.color = new Color (184F / 255F, 65F / 255F, 116F / 255F);
				break;
			}
		} else {
			light.enabled = false;
		}
	}

	void Update() {
		RadarUI.INSTANCE.NotifyOther (this.gameObject, 1F, false);
	}

	public void OnTriggerEnter2D(Collider2D other) {
		if(!NetworkServer.active) {
			return;
		}

		// Player colliding
		Gladiator player = null;
		if((player = other.gameObject.GetComponent<Gladiator>()) == null) {
			return;
		}

		// Create power
		PowerUp powerUp = new PowerUp(player, this.Power, this.delayRatio);
		PowerUpTypeEnum powerTypeUp = this.Power.GetPowerUpType();

		// Remove conflict powers
		for(int i = player.PowerUps.Count - 1; i >= 0; i--) {
			PowerUp powerOld = player.PowerUps[i];
			// Same type
			if(powerOld.power.GetPowerUpType() == powerUp.power.GetPowerUpType()) {
				powerOld.EndPower();
				player.PowerUps.RemoveAt(i);
			}
		}

		// Give power to player
		powerUp.ExecutePower();
		player.PowerUps.Add(powerUp);
		// Tell player
		if (player.PlayerData.IsPlayer) {
			// Special sound
			if (powerTypeUp == PowerUpTypeEnum.ULTIMATE) {
				player.PlayerData.PlayerNetwork.RpcPlayGlobalGameSound ((int)SoundsGame_Enum.POWERUP_ULTIMATE, 1f);
			} else {
				player.PlayerData.PlayerNetwork.RpcPlayGlobalGameSound ((int)SoundsGame_Enum.POWERUP_GAIN, 1f);
			}
			player.PlayerData.PlayerNetwork.RpcPowerupFloatingText ((int) this.Power, this.transform.position);
		}
		// Tell other
		GameObject[] players = GameObject.FindGameObjectsWithTag("Gladiator");
		for (int i = 0; i < players.Length; i++) {
			Gladiator otherPlayer = players[i].GetComponent<Gladiator>();
			// Error
			if(otherPlayer == null || otherPlayer == player) {
				continue;
			}
			// Local player
			if(otherPlayer.PlayerData.IsPlayer && otherPlayer.PlayerData.PlayerNetwork != null) {
				otherPlayer.PlayerData.PlayerNetwork.RpcPlayGameSound(SoundsGame_Enum.POWERUP_GAIN, gameObject.transform.position.Duplicate(0), 1F);
			}
		}

		// Ultimate power up effect
		if (delayRatio > 0.99F) {
			switch (powerTypeUp) {
			case PowerUpTypeEnum.WEAPON:
				player.IncrementCharges (player.realJumpMaxCharges);
				break;
			case PowerUpTypeEnum.BONUS:
				player.RegenTimer.SetDone ();
				break;
			case PowerUpTypeEnum.ULTIMATE:
				player.RegenTimer.SetDone ();
				player.GetComponent<Health> ().FullHeal ();
				break;
			}
		}

		// Remove
		RadarUI.INSTANCE.Remove (gameObject);
		if (spawnerAuthor != null) {
			spawnerAuthor.UpdateSpawners ();
		}
		Destroy(this.gameObject);
	}

	public void OnSpawn(GameObject powerup) {
	}

}
