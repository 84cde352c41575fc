/*
 * Runs one power-up held by a Gladiator, from activation to its end or its drop, and tracks how
 * much of it remains as a ratio from 0 to 1. ExecutePower must run first: it either hands the
 * author a weapon or builds temporary modifiers sized from the starting ratio and adds them to the
 * author's SkillSystem. Update then works the ratio out again on each call, from the weapon's burn
 * or from the first modifier's clock. IsFinish reports when the ratio reaches zero, AddTime
 * extends it, and EndPower takes back what ExecutePower gave. DropPower turns the time that is
 * left into a networked pickup.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

public class PowerUp {

	public static readonly float MAX_DELAY_WEAPON = 3F;
	/// <summary>
	/// Full length in seconds of a modifier power at ratio 1. Each modifier's duration is this
	/// value times the ratio, and Update divides the remaining seconds by it.
	/// </summary>
	public static readonly float MAX_DELAY_MODIFIER = 32F;

	public Gladiator author;
	public PowerUpEnum power;
	/// <summary>
	/// Fraction of the full power left. It starts at the pickup's value and is later overwritten by
	/// Update and AddTime.
	/// </summary>
	public float timeLeftRatio;

	// Weapon
	private IWeaponData<WeaponEnum> weaponUsing;
	// Modifier
	private List<IModifier> modifiersUsing;

	public PowerUp(Gladiator author, PowerUpEnum power, float delayRatio) {
		this.power = power;
		this.timeLeftRatio = delayRatio;
		this.author = author;
	}
		
	public void Update() {
		PowerUpTypeEnum powerType = power.GetPowerUpType ();

		// Update time left
		switch (powerType) {
			// Weapon
		case PowerUpTypeEnum.WEAPON:
			// A weapon power's remaining time is the unburnt share of the secondary weapon. A burn
			// of 0.3 gives 0.7, and a burn of 1 gives 0, which ends the power.
			timeLeftRatio = 1 - author.WeaponSecondary.CurrentBurnPourc;

			break;
			// Modifier
		case PowerUpTypeEnum.BONUS:
		case PowerUpTypeEnum.ULTIMATE:
			// Until ExecutePower has built the modifiers, the ratio stays as it was given. Only
			// the first modifier is read; every modifier in a list is built with the same
			// duration. Example: a Delay of 16 s started 4 s ago gives (16 - 4) / 32 = 0.375.
			if (modifiersUsing != null && modifiersUsing.Count > 0) {
				IModifier modifier = modifiersUsing [0];
				timeLeftRatio = (modifier.Delay - (Time.realtimeSinceStartup - modifier.TimeStarted)) / MAX_DELAY_MODIFIER;
			}

			break;
		}
	}

	public bool IsFinish() {
		return this.timeLeftRatio <= 0;
	}

	/// <summary>
	/// Weapon powers replace the secondary weapon. Bonus and ultimate powers build a fresh modifier
	/// list whose durations are 32 s times the current ratio, so a pickup at ratio 0.5 lasts 16 s.
	/// A power value with no case leaves both fields null and gives nothing.
	/// </summary>
	public void ExecutePower() {
		switch (this.power) {
			// Weapon
			case PowerUpEnum.LANCE_ROQUETTE: {
				weaponUsing = WeaponEnum.ROCKET.GiveWeaponTo(this.author, true);
				break;
			}
			case PowerUpEnum.LANCE_FLAMME: {
				weaponUsing = WeaponEnum.FLAME.GiveWeaponTo(this.author, true);
				break;
			}
			case PowerUpEnum.GOLDEN_GUN: {
				weaponUsing = WeaponEnum.GOLDENGUN.GiveWeaponTo(this.author, true);
				break;
			}
            case PowerUpEnum.HEAVY_MACHINE_GUN: {
                weaponUsing = WeaponEnum.HMG.GiveWeaponTo(this.author, true);
                break;
            }

			// Bonus
			case PowerUpEnum.HEAL: {
				modifiersUsing = new List<IModifier> ();

				modifiersUsing.Add (new SkillStat_Temporary ("PowerUpRegenMain", ModifierStatType.REGENERATION_DELAY, -0.75F, MAX_DELAY_MODIFIER * timeLeftRatio));
				modifiersUsing.Add (new SkillStat_Temporary ("PowerUpRegen1", ModifierStatType.REGENERATION_GAIN, 0.5F, MAX_DELAY_MODIFIER * timeLeftRatio));

				break;
			}
			case PowerUpEnum.SPEED: {
					modifiersUsing = new List<IModifier> ();

					modifiersUsing.Add(new SkillStat_Temporary("PowerUpSpeedMain", ModifierStatType.MOVEMENT_SPEED, 0.25F, MAX_DELAY_MODIFIER * timeLeftRatio));
					modifiersUsing.Add(new SkillStat_Temporary("PowerUpSpeed1", ModifierStatType.DASH_FORCE, 0.25F, MAX_DELAY_MODIFIER * timeLeftRatio));

					modifiersUsing.Add(new SkillStat_Temporary("PowerUpSpeed2", ModifierStatType.HITSLOW_RESISTANCE, 0.5F, MAX_DELAY_MODIFIER * timeLeftRatio));
					modifiersUsing.Add(new SkillStat_Temporary("PowerUpSpeed3", ModifierStatType.HITSLOW_DELAY, 0.5F, MAX_DELAY_MODIFIER * timeLeftRatio));

					break;
				}
			case PowerUpEnum.AMMO: {
					modifiersUsing = new List<IModifier> ();

					modifiersUsing.Add(new SkillStat_Temporary("PowerUpAmmoMain", ModifierStatType.BULLET_DELAY, -0.25F, MAX_DELAY_MODIFIER * timeLeftRatio));
					modifiersUsing.Add(new SkillStat_Temporary("PowerUpAmmo1", ModifierStatType.BULLET_BURN, -0.25F, MAX_DELAY_MODIFIER * timeLeftRatio));
					modifiersUsing.Add(new SkillStat_Temporary("PowerUpAmmo2", ModifierStatType.BURN_REMOVE, 0.5F, MAX_DELAY_MODIFIER * timeLeftRatio));

					break;
				}
			case PowerUpEnum.VISION: {
					modifiersUsing = new List<IModifier> ();

					// On each update of the modifier, every other Gladiator-tagged object that is
					// not invisible is reported through the holder's RpcNotifyGladiator. The
					// holder itself and objects without a Gladiator component are skipped.
					modifiersUsing.Add (new SkillEvent_Temporary ("PowerUpVisionMain", ModifierEventType.ON_UPDATE, MAX_DELAY_MODIFIER * timeLeftRatio, (GameObject auth, ModifierEvent modifier, ModifierHandlerArgs args) => {
						GameObject[] players = GameObject.FindGameObjectsWithTag("Gladiator");
						for (int i = 0; i < players.Length; i++) {
							Gladiator otherPlayer = players[i].GetComponent<Gladiator>();
							// Error
							if(otherPlayer == null || otherPlayer.gameObject == auth) {
								continue;
							}
							// Invi
							if(otherPlayer.IsInvisible()) {
								continue;
							}
							// Notify
							auth.GetComponent<Gladiator>().PlayerData.PlayerNetwork.RpcNotifyGladiator(otherPlayer.gameObject, 4, true);
						}
					}));

					break;
				}

			// Ultimate
			case PowerUpEnum.BERSERKER: {
				modifiersUsing = new List<IModifier> ();

				modifiersUsing.Add (new SkillUltimate_Berserker(MAX_DELAY_MODIFIER * timeLeftRatio));

				break;
			}
			case PowerUpEnum.TANK: {
				modifiersUsing = new List<IModifier> ();

				modifiersUsing.Add (new SkillUltimate_Tank(MAX_DELAY_MODIFIER * timeLeftRatio));

				break;
			}
			case PowerUpEnum.ROGUE: {
				modifiersUsing = new List<IModifier> ();

				modifiersUsing.Add (new SkillUltimate_Rogue(MAX_DELAY_MODIFIER * timeLeftRatio));

				break;
			}
			case PowerUpEnum.GHOST: {
				modifiersUsing = new List<IModifier> ();

				modifiersUsing.Add (new SkillUltimate_Ghost(MAX_DELAY_MODIFIER * timeLeftRatio));

				break;
			}
		}

		// Set weapon delay to original (inverse of timeLeftRatio)
		if (weaponUsing != null) {
			// Burns the new weapon down to match the ratio. A weapon picked up at 0.7 starts at
			// burn 0.3, and Update then reads 0.7 back.
			author.WeaponSecondary.CurrentBurnPourc = 1 - timeLeftRatio;
		}

		// Add IModifier to player
		if (modifiersUsing != null) {
			foreach (IModifier modifier in modifiersUsing) {
				this.author.SkillSystem.AddModifier(modifier);
			}
		}
	}

	public void AddTime(float ratio) {
		float ratioFinal = this.timeLeftRatio + ratio;
		// Only the upper end is clamped: 0.4 plus 0.8 gives 1, while a negative ratio can bring
		// the result below zero.
		ratioFinal = ratioFinal > 1 ? 1 : ratioFinal;

		// Time Left
		PowerUpTypeEnum powerType = power.GetPowerUpType ();
		switch (powerType) {
			// Weapon
		case PowerUpTypeEnum.WEAPON:
			this.author.WeaponSecondary.CurrentBurnPourc = 1 - ratioFinal;

			break;
			// Modifier
		case PowerUpTypeEnum.BONUS:
		case PowerUpTypeEnum.ULTIMATE:
			if (modifiersUsing != null) {
				foreach (IModifier modifier in modifiersUsing) {
					// Moves the start so remaining time is ratioFinal * 32 s, as Update reads it; for
					// Delay 24 and ratioFinal 1 the start is 8 s ahead.
					modifier.TimeStarted = Time.realtimeSinceStartup - (modifier.Delay - ratioFinal * MAX_DELAY_MODIFIER);
				}
			}

			break;
		}

		this.timeLeftRatio = ratioFinal;
	}

	public void EndPower() {
		// Reset weapon if it is the one used
		if (weaponUsing != null && author.WeaponSecondary.CurrentWeaponData != null && weaponUsing.GetType().Equals(author.WeaponSecondary.CurrentWeaponData.GetType())) {
			author.WeaponSecondary.SetWeaponData (null);
		}
		// Delete IModifier from player
		if (modifiersUsing != null) {
			foreach (IModifier modifier in modifiersUsing) {
				this.author.SkillSystem.RemoveModifier(modifier);
			}
		}
	}

	public void DropPower(Vector3 position) {
		// Less than 50% of power duration
		if (timeLeftRatio <= 0.5) {
			return;
		}

		// Ultimate powerup can't be shared
		if (power.GetPowerUpType() == PowerUpTypeEnum.ULTIMATE) {
			return;
		}

		GameObject powerup = MonoBehaviour.Instantiate (GameData.SINGLETON.PowerUpLootPrefab, position, Quaternion.identity) as GameObject;
		PowerUpLoot powerupLoot = powerup.GetComponent<PowerUpLoot>();
		powerupLoot.Power = power;
		powerupLoot.delayRatio = this.timeLeftRatio;
		NetworkServer.Spawn(powerup);
	}

}
