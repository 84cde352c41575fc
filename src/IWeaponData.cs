/*
 * Generic read-only weapon description in which T is the weapon type. It gives numeric tuning
 * values such as damage per second, shoot delay, inaccuracy, burn rates and knockback, plus a
 * bullet prefab. It also holds four callbacks: the two bullet update callbacks take a GameObject,
 * a WeaponHolder and an IBulletComponent, while the shoot callbacks take only the first two.
 */
using UnityEngine;
using System;

public interface IWeaponData<T>
{
	T WeaponType { get; }
  float DamagePerSecond { get; } //Damage per second !
	float ShootDelay { get; }
  float Inaccuracy { get; }
  float BulletSize { get; }
  float MultipleShotInaccuracy { get; }
  float BurnAddPerSecond { get; }
  float BurnRemovePerSecond { get; }
  float BurnCooldownDelay { get; }
  float BurningPenaltyMult { get; }
  float DistanceRatio { get; }
  float SpeedRatio { get; }
  float KnockbackPower { get; }

	IBulletComponent BulletPrefab { get; }
	Action<GameObject, WeaponHolder, IBulletComponent> UpdateBullet { get; }
	Action<GameObject, WeaponHolder, IBulletComponent> LateUpdateBullet { get; }
	Action<GameObject, WeaponHolder> BeforeShoot { get; }
	Action<GameObject, WeaponHolder> AfterShoot { get; }
}
