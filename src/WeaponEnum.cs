/// <summary>
/// 0 is no weapon ("All" where a weapon is forced); 1 to 6 can be chosen in the lobby
/// (MaxWeaponEquipedId), the others come from power-ups.
/// </summary>
public enum WeaponEnum
{
	RIFLE = 1,
	REVOLVER,
	SMG,
	SHOTGUN,
	TACTICAL,
	SNIPER,
	ROCKET,
	FLAME,
	HMG,
	GOLDENGUN
}
