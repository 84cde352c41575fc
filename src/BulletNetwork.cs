using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Synced state of a shot (read and written through Bullet's properties). The inspector values are
/// the prefab's: InitNetwork keeps them when the shot is made, and CleanNetwork puts a reused shot
/// back to them before it is fired again, so the weapon's multipliers do not pile up.
/// </summary>
public class BulletNetwork : NetworkBehaviour
{
	[SyncVar]
	public float _speed = 10f;
	[SyncVar]
	public float _distanceMax = 10f;
	[SyncVar]
	public int _bouncinessLevel;
	[SyncVar]
	public float _explosionLevel;
	[SyncVar]
	public int _weaponType = -1;
	[SyncVar]
	public int _animationId;
	[SyncVar]
	public int _playerIdAuthor = -1;
	[SyncVar]
	public Vector2 _currentDirection = Vector2.zero;
	[SyncVar]
	public bool _isSpriteRotating = true;
	[SyncVar]
	public float _nextBurn;
	[SyncVar]
	public bool _noTrail;
	[SyncVar]
	public float _trailSizeMult = 1f;

	// The prefab's values, kept by InitNetwork; serialized so that a shot copied from a live one
	// keeps the prefab's values rather than the live ones.
	[SerializeField]
	private bool initialized;
	[SerializeField]
	private float initSpeed, initDistanceMax, initExplosionLevel, initNextBurn, initTrailSizeMult;
	[SerializeField]
	private int initBouncinessLevel, initWeaponType, initAnimationId;
	[SerializeField]
	private bool initIsSpriteRotating, initNoTrail;
	[SerializeField]
	private Vector3 initScale;

	/// <summary>
	/// Called once on a newly made shot, before CleanNetwork.
	/// </summary>
	public void InitNetwork()
	{
		GetComponent<Bullet>().network = this;

		if (initialized)
			return;

		initialized = true;
		initSpeed = _speed;
		initDistanceMax = _distanceMax;
		initBouncinessLevel = _bouncinessLevel;
		initExplosionLevel = _explosionLevel;
		initWeaponType = _weaponType;
		initAnimationId = _animationId;
		initIsSpriteRotating = _isSpriteRotating;
		initNextBurn = _nextBurn;
		initNoTrail = _noTrail;
		initTrailSizeMult = _trailSizeMult;
		initScale = transform.localScale;
	}

	/// <summary>
	/// Puts the shot back to the prefab's values; the shooter then sets author and direction.
	/// </summary>
	public void CleanNetwork()
	{
		Network_speed = initSpeed;
		Network_distanceMax = initDistanceMax;
		Network_bouncinessLevel = initBouncinessLevel;
		Network_explosionLevel = initExplosionLevel;
		Network_weaponType = initWeaponType;
		Network_animationId = initAnimationId;
		Network_playerIdAuthor = -1;
		Network_currentDirection = Vector2.zero;
		Network_isSpriteRotating = initIsSpriteRotating;
		Network_nextBurn = initNextBurn;
		Network_noTrail = initNoTrail;
		Network_trailSizeMult = initTrailSizeMult;
		transform.localScale = initScale;
	}

	[ClientRpc]
	public void RpcReset(Vector3 position)
	{
		GetComponent<Bullet>().Reset(position);
	}

	public float Network_speed
	{
		get { return _speed; }
		set { SetSyncVar(value, ref _speed, 1U); }
	}

	public float Network_distanceMax
	{
		get { return _distanceMax; }
		set { SetSyncVar(value, ref _distanceMax, 2U); }
	}

	public int Network_bouncinessLevel
	{
		get { return _bouncinessLevel; }
		set { SetSyncVar(value, ref _bouncinessLevel, 4U); }
	}

	public float Network_explosionLevel
	{
		get { return _explosionLevel; }
		set { SetSyncVar(value, ref _explosionLevel, 8U); }
	}

	public int Network_weaponType
	{
		get { return _weaponType; }
		set { SetSyncVar(value, ref _weaponType, 16U); }
	}

	public int Network_animationId
	{
		get { return _animationId; }
		set { SetSyncVar(value, ref _animationId, 32U); }
	}

	public int Network_playerIdAuthor
	{
		get { return _playerIdAuthor; }
		set { SetSyncVar(value, ref _playerIdAuthor, 64U); }
	}

	public Vector2 Network_currentDirection
	{
		get { return _currentDirection; }
		set { SetSyncVar(value, ref _currentDirection, 128U); }
	}

	public bool Network_isSpriteRotating
	{
		get { return _isSpriteRotating; }
		set { SetSyncVar(value, ref _isSpriteRotating, 256U); }
	}

	public float Network_nextBurn
	{
		get { return _nextBurn; }
		set { SetSyncVar(value, ref _nextBurn, 512U); }
	}

	public bool Network_noTrail
	{
		get { return _noTrail; }
		set { SetSyncVar(value, ref _noTrail, 1024U); }
	}

	public float Network_trailSizeMult
	{
		get { return _trailSizeMult; }
		set { SetSyncVar(value, ref _trailSizeMult, 2048U); }
	}
}
