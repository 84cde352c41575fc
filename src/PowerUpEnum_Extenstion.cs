/*
 * Maps each PowerUpEnum value to its category, its display name and its description lines. The
 * category from GetPowerUpType decides which branch PowerUp and PowerUpLoot take. A value added to
 * the enum therefore needs a case in each of the three methods, or it falls back to the default at
 * the end of each one.
 */
using UnityEngine;

public static class PowerUpEnum_Extenstion {

	/// <summary>
	/// Four values map to each of WEAPON, BONUS and ULTIMATE.
	/// </summary>
	public static PowerUpTypeEnum GetPowerUpType(this PowerUpEnum e) {
		switch (e) {
		// Weapon
		case PowerUpEnum.LANCE_ROQUETTE:
		case PowerUpEnum.LANCE_FLAMME:
		case PowerUpEnum.GOLDEN_GUN:
		case PowerUpEnum.HEAVY_MACHINE_GUN:
			return PowerUpTypeEnum.WEAPON;
			// Bonus
		case PowerUpEnum.HEAL:
		case PowerUpEnum.SPEED:
		case PowerUpEnum.AMMO:
		case PowerUpEnum.VISION:
			return PowerUpTypeEnum.BONUS;
			// Ultimate
		case PowerUpEnum.BERSERKER:
		case PowerUpEnum.TANK:
		case PowerUpEnum.ROGUE:
		case PowerUpEnum.GHOST:
			return PowerUpTypeEnum.ULTIMATE;
		}

		// Values with no case count as BONUS, so PowerUp treats them as modifier powers.
		return PowerUpTypeEnum.BONUS;
	}

	/// <summary>
	/// Returns a fixed display string for each listed value.
	/// </summary>
	public static string GetName(this PowerUpEnum e) {
		switch (e) {
			// Weapon
			case PowerUpEnum.LANCE_ROQUETTE: {
				return "Rocket launcher";
			}
			case PowerUpEnum.LANCE_FLAMME: {
				return "Flamethrower";
			}
			case PowerUpEnum.GOLDEN_GUN: {
				return "Death gun";
			}
			case PowerUpEnum.HEAVY_MACHINE_GUN: {
				return "HEAVY MACHINE GUN";
			}

			// Bonus
			case PowerUpEnum.HEAL: {
				return "Medpack";
			}
			case PowerUpEnum.SPEED: {
				return "Shoes";
			}
			case PowerUpEnum.AMMO: {
				return "Ammunition";
			}
			case PowerUpEnum.VISION: {
				return "Vision";
			}

			// Ultimate
			case PowerUpEnum.BERSERKER: {
				return "Berserker";
			}
			case PowerUpEnum.TANK: {
				return "Tank";
			}
			case PowerUpEnum.ROGUE: {
				return "Rogue";
			}
			case PowerUpEnum.GHOST: {
				return "Ghost";
			}
		}

		// Unlisted values get string.Empty rather than null, so callers can use the result without
		// a null check.
		return string.Empty;
	}

	/// <summary>
	/// Each call builds a new array of text lines, each paired with a color: light grey (0.75,
	/// 0.75, 0.75) for benefits and red for drawbacks. Ultimates list three lines, ending with
	/// their drawback; every other listed value has one line.
	/// </summary>
	public static Tuple<string, Color>[] GetDescriptions(this PowerUpEnum e) {
		Color colorWhite = new Color(0.75F, 0.75F, 0.75F);
		Color colorMalus = new Color(1F, 0.25F, 0.25F);

		switch (e) {
		// Weapon
		case PowerUpEnum.LANCE_ROQUETTE: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Destruction", colorWhite)
			};
		}
		case PowerUpEnum.LANCE_FLAMME: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Burn everything", colorWhite)
			};
		}
		case PowerUpEnum.GOLDEN_GUN: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("One shot, one kill", colorWhite)
			};
		}
		case PowerUpEnum.HEAVY_MACHINE_GUN: {
			return new Tuple<string, Color>[] {
                new Tuple<string, Color>("Bigger gun", colorWhite)
            };
		}

			// Bonus
		case PowerUpEnum.HEAL: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Better regeneration", colorWhite)
			};
		}
		case PowerUpEnum.SPEED: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Move faster", colorWhite),
			};
		}
		case PowerUpEnum.AMMO: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Reload quickly", colorWhite),
			};
		}
		case PowerUpEnum.VISION: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Follow the radar", colorWhite)
			};
		}
			// Ultimate
		case PowerUpEnum.BERSERKER: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Stronger on low life", colorWhite),
				new Tuple<string, Color>("Heal on kill", colorWhite),
				new Tuple<string, Color>("Slow regeneration", colorMalus),
			};
		}
		case PowerUpEnum.TANK: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Resistance", colorWhite),
				new Tuple<string, Color>("MORE resistance", colorWhite),
				new Tuple<string, Color>("But worst dash", colorMalus)
			};
		}
		case PowerUpEnum.ROGUE: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Third dash", colorWhite),
				new Tuple<string, Color>("Dash regenerate on hurt", colorWhite),
				new Tuple<string, Color>("Bad accuracy", colorMalus)
			};
		}
		case PowerUpEnum.GHOST: {
			return new Tuple<string, Color>[] {
				new Tuple<string, Color>("Undetectable on radar", colorWhite),
				new Tuple<string, Color>("Discreet", colorWhite),
				new Tuple<string, Color>("Slow on hurt", colorMalus)
			};
		}
		}

		// Unlisted values return an empty array, never null, so a loop over the result simply does
		// nothing.
		return new Tuple<string, Color>[] {};
	}

}
