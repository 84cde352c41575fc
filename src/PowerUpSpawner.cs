/*
 * Spawns networked power-up pickups at spawner points. RefreshSpawnerList fills a shared static
 * list, and when there are more than three spawners it leaves exactly three enabled, each given
 * one of the first three power-up types. Spawn picks a prefab and a power of the spawner's type
 * without repeating the previous power. UpdateSpawners hands this spawner's type to another idle
 * spawner. ForceSpawnAll and UpdateSpawners read only that list, so RefreshSpawnerList must run
 * first.
 */
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

public class PowerUpSpawner : GameObjectSpawner
{
    private static List<PowerUpSpawner> spawnerList = new List<PowerUpSpawner>();

    public PowerUpTypeEnum type;
    /// <summary>
    /// -1 means nothing has spawned yet. Otherwise this is the index into type.GetPowerUps() of the
    /// power last handed out.
    /// </summary>
    private int lastSpawnedId = -1;

    public override void Start()
    {
        // A ratio below 0.2 removes the spawner entirely.
        if (GameState.INSTANCE.powerupSpeedRatio * 5.0f < 1.0f)
        {
            Destroy(gameObject);
            return;
        }

        // Dividing by ratio/20 multiplies the delay by 20/ratio, so a ratio of 10 doubles it and a
        // ratio of 40 halves it.
        this.delay /= GameState.INSTANCE.powerupSpeedRatio / 20.0f;

        // Respawn mode 1 overrides that result with float.MaxValue before base.Start runs.
        if (GameState.INSTANCE.respawnMode == 1)
        {
            this.delay = float.MaxValue;
        }

        base.Start();
    }

    public static void RefreshSpawnerList()
    {
        spawnerList.Clear();
        spawnerList.AddRange(FindObjectsOfType<PowerUpSpawner>());
        // With three or fewer spawners, every spawner keeps its current enabled state and type.
        if (spawnerList.Count > 3)
        {
            foreach (PowerUpSpawner powerUpSpawner in spawnerList)
            {
                powerUpSpawner.enabled = false;
                powerUpSpawner.spawnOnStart = false;
            }

            for (int i = 0; i < 3; i++)
            {
                int index = Random.Range(0, spawnerList.Count);
                // At most two spawners are enabled here and the list holds four or more, so the
                // forward probe always reaches a disabled one.
                while (spawnerList[index].enabled)
                {
                    index = (index + 1) % spawnerList.Count;
                }

                spawnerList[index].enabled = true;
                spawnerList[index].spawnOnStart = true;
                var values = System.Enum.GetValues(typeof (PowerUpTypeEnum));
                // Enum.GetValues returns members sorted by underlying value, so the three picks
                // get the first, second and third PowerUpTypeEnum values in turn.
                spawnerList[index].type = (PowerUpTypeEnum)values.GetValue(i);
            }
        }
    }

    public override void Spawn()
    {
        if (uniqueSpawn && latestCreatedGameObject != null)
            return;

        Timer.Reset();

        PowerUpEnum[] powerUps = type.GetPowerUps();

        GameObject prefab = prefabsToSpawn[Random.Range(0, prefabsToSpawn.Length)];
        latestCreatedGameObject = Instantiate(prefab, transform.position.Duplicate(),
            Quaternion.identity) as GameObject;
        latestCreatedGameObject.transform.parent = transform;

        if (lastSpawnedId < 0)
        {
            lastSpawnedId = Random.Range(0, powerUps.Length);
        }
        else
        {
            // An offset of 1 to Length-1 with wraparound never lands on the previous index. For
            // example, with 4 powers and last index 2, offsets 1, 2 or 3 give 3, 0 or 1.
            lastSpawnedId = (lastSpawnedId + Random.Range(1, powerUps.Length)) % powerUps.Length;
        }

        latestCreatedGameObject.GetComponent<PowerUpLoot>().Power = powerUps[lastSpawnedId];
        latestCreatedGameObject.GetComponent<PowerUpLoot>().spawnerAuthor = this;

        if (!GameOptions.IsGraphicHighQuality)
        {
            latestCreatedGameObject.transform.FindChild("Light").GetComponent<Light>().range = 0;
        }

        // Listeners run before NetworkServer.Spawn, so anything they change on the object is done
        // before the network spawn call.
        onSpawn.Invoke(latestCreatedGameObject);
        UnityEngine.Networking.NetworkServer.Spawn(latestCreatedGameObject);
    }

    public static void ForceSpawnAll()
    {
        foreach (PowerUpSpawner powerUpSpawner in spawnerList)
        {
            if (powerUpSpawner.enabled)
                powerUpSpawner.Spawn();
        }
    }

    public void UpdateSpawners()
    {
        if (spawnerList.Count > 3)
        {
            // This spawner is disabled before the probe, so it can be picked again itself if it
            // holds no live object.
            enabled = false;
            int index = Random.Range(0, spawnerList.Count);
            // The probe looks for a spawner both disabled and empty; when none is, this one stays on.
            int tries = spawnerList.Count;
            while (spawnerList[index].enabled ||
                   spawnerList[index].latestCreatedGameObject != null)
            {
                index = (index + 1) % spawnerList.Count;
                if (--tries < 0) { enabled = true; return; }
            }

            spawnerList[index].enabled = true;
            // The chosen spawner takes over this spawner's type and waits for its reset timer
            // instead of spawning at once.
            spawnerList[index].type = type;
            spawnerList[index].spawnOnStart = false;
            if (spawnerList[index].Timer != null)
                spawnerList[index].Timer.Reset();
        }
    }
}
