/*
 * Abstract MonoBehaviour base holding a bullet's shooter, direction, range, damage, speed and
 * weapon type; all but DamagePower are overridable.
 */
using UnityEngine;

public abstract class IBulletComponent : MonoBehaviour
{
	public virtual GameObject Author { get; set; }
	
	public virtual Vector2 Direction { get; set; }
	
	public virtual float DistanceMax { get; set; }
	
	public float DamagePower { get; set; }
	
	public virtual float Speed { get; set; }
	
	public virtual int WeaponType { get; set; }
}
