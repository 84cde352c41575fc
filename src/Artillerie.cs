using System;
using UnityEngine;

[Serializable]
public class Weapon_Revolver : WeaponBase{
	public Weapon_Revolver(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem){
	}
	
	public override float ShootDelay { //how long does it take to shoot in second
		get{
			// Replaces the base delay instead of scaling it, so skill modifiers on BULLET_DELAY
			// start from this weapon's own 0.25 s, which is 4 shots a second before modifiers.
			return(skillSystem.UpdateValue(
				ModifierStatType.BULLET_DELAY,
				0.25f
			));
		}
	} 
	
	public override float Inaccuracy { //how much the aim is inaccureate
		get{
			// Dividing by 1.5 keeps two thirds of the base spread.
			return(base.Inaccuracy / 1.5f);
		}
	}
	
	public override float DamagePerSecond { //the damage per second the bullet at maximum burn do
		get{
			return(base.DamagePerSecond * 1.6f);
		}
	}
	
	public override float BurnAddPerSecond { //the burn per seconde add to bullet
		get{
			return(base.BurnAddPerSecond * 1.85f);
		}
	}

	public override float BulletSize {
		get {
			return(base.BulletSize * 1.75f);
		}
	} //the max size of an indivudual bullet

	public override float BurnRemovePerSecond { //the burn per second a bullet loose befor it explose
		get{
			return(base.BurnRemovePerSecond / 1.5f);
		}
	}
	
	public override bool DeuxMains { //does the gun needs to hold in both hands
		get{
			return(false);
		}
	}

	public override WeaponEnum WeaponType{ //gun model 
		get{ return WeaponEnum.REVOLVER;}
	}
}
[Serializable]
public class Weapon_Rifle : WeaponBase{
	public Weapon_Rifle(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem){
	}
		
	public override float BurnCooldownDelay { //How long the add burn does not burn in seconde after being it being added
		get{
			// Dividing by 1.25 keeps 80% of the base cooldown. Every other rifle stat is inherited
			// unchanged.
			return(base.BurnCooldownDelay / 1.25f);
		}
	}
	public override WeaponEnum WeaponType{
		get{ return WeaponEnum.RIFLE;}
	}
}
[Serializable]
public class Weapon_SubMachineGun : WeaponBase{
	public Weapon_SubMachineGun(IBulletComponent bulletPrefab, ModifierSystem skillSystem) : base(bulletPrefab, skillSystem){
	}
	
	public override float ShootDelay {
		get{
			// Same pattern as the revolver: 0.09 s before skill modifiers, about 11 shots a
			// second.
			return(skillSystem.UpdateValue(
				ModifierStatType.BULLET_DELAY,
				0.09f
			));
		}
	}
	public override float Inaccuracy {
		get{
			return(base.Inaccuracy * 2f);
		}
	}
	
	public override float BurnAddPerSecond {
		get{
			return(base.BurnAddPerSecond / 1.75f);
		}
	}
	
	public override float BulletSize {
		get {
			return(base.BulletSize / 2f);
		}
	}
	public override float DamagePerSecond {
		get{
			return(base.DamagePerSecond * 1.5f);
		}
	}
	
	public override float BurnRemovePerSecond { 
		get{
			// Burn drains 1.5 times faster than the base, the opposite of the revolver's divide by
			// 1.5.
			return(base.BurnRemovePerSecond * 1.5f);
		}
	}
	public override WeaponEnum WeaponType{
		get{ return WeaponEnum.SMG;}
	}
}
