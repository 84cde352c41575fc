using System;
using UnityEngine;
using UnityEngine.Events;

using Random = UnityEngine.Random;

/// <summary>
/// Server-side spawner: makes one of prefabsToSpawn at its position when started (if spawnOnStart)
/// and then every delay seconds, and hands each new object to onSpawn, whose listeners put it on
/// the network. A unique spawner makes nothing while its latest object still exists, and its delay
/// counts from the moment that object is gone.
/// </summary>
public class GameObjectSpawner : MonoBehaviour
{
	[Serializable]
	public class SpawnEvent : UnityEvent<GameObject>
	{
	}

	public float delay = 10f;
	public bool spawnOnStart = true;
	public bool uniqueSpawn = true;
	public GameObject[] prefabsToSpawn;
	public SpawnEvent onSpawn = new SpawnEvent();

	public GameObject latestCreatedGameObject;

	/// <summary>
	/// Null until Start has run (a disabled spawner gets it when first enabled).
	/// </summary>
	public GameTimer Timer { get; protected set; }

	public virtual void Start()
	{
		Timer = new GameTimer(delay, true);

		if (spawnOnStart)
		{
			Spawn();
		}
	}

	protected void Update()
	{
		if (Timer == null)
			return;

		if (uniqueSpawn && latestCreatedGameObject != null)
		{
			Timer.Reset();
		}
		else if (Timer.IsDone())
		{
			Spawn();
		}
	}

	public virtual void Spawn()
	{
		if (uniqueSpawn && latestCreatedGameObject != null)
			return;

		Timer.Reset();

		if (prefabsToSpawn == null || prefabsToSpawn.Length == 0)
			return;

		GameObject prefab = prefabsToSpawn[Random.Range(0, prefabsToSpawn.Length)];
		latestCreatedGameObject = Instantiate(prefab, transform.position.Duplicate(), Quaternion.identity) as GameObject;
		latestCreatedGameObject.transform.parent = transform;

		onSpawn.Invoke(latestCreatedGameObject);
	}
}
