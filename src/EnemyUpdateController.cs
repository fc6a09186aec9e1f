/*
 * Keeps enemies alive only around the local player. AddSpawnPoint counts spawn points per prefab,
 * and CreatePools sizes one pool per prefab name. Each Update creates pooled enemies for points in
 * a ring around the player, runs the in-range callback of every nearby enemy plus one round robin
 * callback, and returns far enemies to their pool and spawn list. Killed enemies wait in
 * m_dyingEnemies until inactive, then are pooled and, if allowed, queued for respawnEnemies to
 * re-add off-screen. CreatePools must run before Update finds a LocalPlayer, since CreateEnemy
 * looks up pools by key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyUpdateController : MonoBehaviour
{
    /// <summary>
    /// This caps the number of pooled enemy objects; CreatePools scales pool sizes down when spawn
    /// points exceed it.
    /// </summary>
    const int MAX_ENEMY_OBJECTS = 80;

    static EnemyUpdateController g_instance = null;
    public static EnemyUpdateController Instance()
    {
        return g_instance;
    }

    LocalPlayer m_player;

    private int m_numEnemiesInRange = 0;

    // Respawning enemies
    private int m_maxNumRespawningEnemies = 0;
    private float m_enemyReSpawnTime = 0;

    float m_difficultyScale = 0.0f;

    // Owned round robin updates
    int m_inRangeRoundRobinIndex = 0;
    /// <summary>
    /// These are the callbacks registered through AddOwnedRoundRobinCallback; UpdateOwnedRoundRobin
    /// calls one of them per frame.
    /// </summary>
    List<UpdateOwnedRoundRobinCallback> m_ownedRoundRobinCallbacks = new List<UpdateOwnedRoundRobinCallback>(256);

    /// <summary>
    /// Starts past any list size, so the first UpdateOwnedRoundRobin wraps it to index 0.
    /// </summary>
    int m_nextEnemyOwnedRoundRobinToUpdate = 10000;

    // All enemies alive list. Every update we will run a round robin on the owner update call backs
    List<Enemy> m_enemies = new List<Enemy>(128);

    /// <summary>
    /// These radii are squared. Enemies are created between 35 and 40 units from the player and
    /// kept while closer than 45, so a new enemy is not sent back the frame after it appears.
    /// </summary>
    float m_enemyUpdateRadiusSq = 45.0f * 45.0f;
    float m_maxEnemyCreateRadiusSq = 40.0f * 40.0f;
    float m_minEnemyCreateRadiusSq = 35.0f * 35.0f;
    /// <summary>
    /// Holds the smallest squared distance during Update and its square root afterwards.
    /// </summary>
    float m_closestEnemyDistance = 10000.0f;

	/// <summary>
	/// This stays -1 until Start has waited two seconds, then holds the number of registered
	/// enemies.
	/// </summary>
	int m_maxNumEnemies = -1;
	float m_nextEnemySpawnTime = float.MaxValue;

    /// <summary>
    /// Small, medium and large splatter pools, indexed 0 to 2 by CreateBloodSplatter.
    /// </summary>
    GameObjectPool[] m_bloodSplatterPools = new GameObjectPool[3];

    /// <summary>
    /// One spawn point: the hash of its prefab's name, used as the pool key, and a world position.
    /// The same instance moves between the spawn, respawn and intel lists and the enemy's
    /// m_spawnSpec.
    /// </summary>
    public class EnemySpawnSpec
    {
        public int m_prefabKey = -1;
        public Vector3 m_position = Vector3.zero;

        public EnemySpawnSpec(int prefabKey, Vector3 pos)
        {
            m_prefabKey = prefabKey;
            m_position = pos;
        }
    }

    List<EnemySpawnSpec> m_enemiesToSpawn = new List<EnemySpawnSpec>(512);
    List<EnemySpawnSpec> m_enemiesForRespawn = new List<EnemySpawnSpec>(512);
    List<EnemySpawnSpec> m_intelDroppers = new List<EnemySpawnSpec>(4);
    List<Enemy> m_dyingEnemies = new List<Enemy>(32);

    /// <summary>
    /// Spawn point count per prefab, filled by AddSpawnPoint and read by CreatePools.
    /// </summary>
    Dictionary<GameObject, int> m_numEnemies = new Dictionary<GameObject, int>(16);
    /// <summary>
    /// Pools are keyed by the hash of the prefab name, so prefabs with the same name end up with a
    /// single pool, the last one created.
    /// </summary>
    Dictionary<int, GameObjectPool> m_ememyPools = new Dictionary<int, GameObjectPool>(16);

    List<Enemy> m_inRangeEnemies = new List<Enemy>(128);

    void Awake()
    {
        g_instance = this;

        SetupBloodSplatterPool(0, "BloodSplatSmall");
        SetupBloodSplatterPool(1, "BloodSplatMedium");
        SetupBloodSplatterPool(2, "BloodSplatLarge");
    }

    // Initialise and start when ready
    public void Init(float timeBetweenRespawns, int maxNumRespawns, float difficultyScale)
    {
        m_maxNumRespawningEnemies = maxNumRespawns;
        m_enemyReSpawnTime = timeBetweenRespawns;
        // The first respawn waits a full interval after Init.
        m_nextEnemySpawnTime = m_enemyReSpawnTime;

        m_difficultyScale = difficultyScale;
    }

    IEnumerator Start()
    {
        m_maxNumEnemies = -1;

        yield return new WaitForSeconds(2);

        m_maxNumEnemies = m_enemies.Count;
    }

    public void AddSpawnPoint(GameObject prefab, Vector3 position)
    {

        int numSpawnPoints = 0;
        // TryGetValue leaves numSpawnPoints at 0 for a prefab not seen before.
        m_numEnemies.TryGetValue(prefab, out numSpawnPoints);
        m_numEnemies[prefab] = numSpawnPoints + 1;

        // The key matches the one CreatePools computes for the same prefab.
        int key = prefab.name.GetHashCode();

        m_enemiesToSpawn.Add(new EnemySpawnSpec(key, position));
    }

    public int CreateIntelDroppers(int num)
    {
        // The request is capped at the spawn list size, and each pick adds only a spec not already
        // chosen.
        num = Mathf.Min(num, m_enemiesToSpawn.Count);

        while(m_intelDroppers.Count < num)
        {
            int r = Random.Range(0, m_enemiesToSpawn.Count);
            if(!m_intelDroppers.Contains(m_enemiesToSpawn[r]))
                m_intelDroppers.Add(m_enemiesToSpawn[r]);
        }

        return m_intelDroppers.Count;
    }

    public void CreatePools()
    {
        int totalEnemies = 0;
        foreach(var kvp in m_numEnemies)
        {
            totalEnemies += kvp.Value;
        }
        totalEnemies = Mathf.Max(totalEnemies, 1);

        float scale = 1.0f;
        if(totalEnemies > MAX_ENEMY_OBJECTS)
        {
            // E.g. 160 spawn points give a scale of 0.5, so a prefab with 3 points gets a pool of
            // CeilToInt(1.5) = 2 objects.
            scale = MAX_ENEMY_OBJECTS / (float)totalEnemies;
        }
        Debug.Log("total=" + totalEnemies + " scale=" + scale);

        foreach(var kvp in m_numEnemies)
        {
            GameObject prefab = kvp.Key;
            int numSpawnPoints = kvp.Value;
            int key = prefab.name.GetHashCode();

            GameObjectPool pool = new GameObjectPool(prefab, transform, Mathf.CeilToInt(numSpawnPoints * scale), false);
            m_ememyPools[key] = pool;
        }
    }

    private bool CreateEnemy(EnemySpawnSpec spawnSpec)
    {
        // The dictionary indexer throws if CreatePools has not made a pool for this key.
        GameObjectPool pool = m_ememyPools[spawnSpec.m_prefabKey];

        GameObject enemyGameObject = pool.Instantiate(transform, spawnSpec.m_position, Quaternion.identity);
        // When the pool gives no object, Update keeps the spec queued and tries it again next
        // frame.
        if(enemyGameObject != null)
        {
            Health health = enemyGameObject.GetComponent<Health>();
            health.Revive();

            Enemy enemy = enemyGameObject.GetComponent<Enemy>();
            enemy.m_spawnSpec = spawnSpec;
            enemy.ApplyDifficultyScale(m_difficultyScale);

            // A respawned spec no longer waits in the respawn list once it has a live enemy.
            m_enemiesForRespawn.Remove(spawnSpec);

            if(m_intelDroppers.Contains(spawnSpec))
            {
                // Enemies spawned at a chosen intel point get a DropIntelWhenKilled component.
                enemy.gameObject.AddComponent<DropIntelWhenKilled>();
            }

            return true;
        }

        return false;
    }

    private void ReturnEnemyToPool(Enemy enemy)
    {
        EnemySpawnSpec spawnSpec = enemy.m_spawnSpec;
        if(spawnSpec != null)
        {
            GameObjectPool pool = m_ememyPools[spawnSpec.m_prefabKey];
            pool.ReturnToPool(enemy.gameObject);
            // Clearing the spec marks the enemy as returned, so DisableEnemy, OnEnemyKilled and
            // the dying-enemy check skip it afterwards.
            enemy.m_spawnSpec = null;
        }
    }

	private void DisableEnemy(Enemy enemy)
	{
        if(enemy.m_spawnSpec != null)
        {
            // The spec goes back to the spawn list, so the enemy can be recreated when the player
            // comes near again.
            m_enemiesToSpawn.Add(enemy.m_spawnSpec);
            ReturnEnemyToPool(enemy);
        }
	}

    public void OnEnemyKilled(Enemy enemy)
    {
        if(enemy.m_spawnSpec != null)
        {
            // Killed enemies stay tracked until their death sequence deactivates them, and a
            // killed intel dropper's point stops dropping intel.
            m_dyingEnemies.Add(enemy);
            m_intelDroppers.Remove(enemy.m_spawnSpec);
        }
    }

    void Update()
    {
        // Wait for level to start loading
        if (LocalPlayer.Instance() == null)
        {
            return;
        }

        m_player = LocalPlayer.Instance();

        Vector3 playerPos = m_player.transform.position;
        m_closestEnemyDistance = float.PositiveInfinity;
        m_numEnemiesInRange = 0;

        // Enable enemies within a certain range
        for(int index = m_enemiesToSpawn.Count - 1; index >= 0; index--)
        {
            float enemyDistanceSq = (m_enemiesToSpawn[index].m_position - playerPos).sqrMagnitude;

            // The distance tests come first, so CreateEnemy is only tried for points inside the 35
            // to 40 unit ring.
            if(enemyDistanceSq < m_maxEnemyCreateRadiusSq && enemyDistanceSq > m_minEnemyCreateRadiusSq && CreateEnemy(m_enemiesToSpawn[index]))
            {
                // Removing at this index is safe because the loop runs backwards.
                m_enemiesToSpawn.RemoveAt(index);
            }
        }

        m_inRangeEnemies.Clear();

        // Cleanup enemies which are too far away
        for(int enemyIndex=0; enemyIndex<m_enemies.Count; enemyIndex++)
        {
            Enemy enemy = m_enemies[enemyIndex];
            float enemyDistanceSq = (enemy.transform.position - playerPos).sqrMagnitude;

            // m_forceInRangeUpdate keeps an enemy updated however far away it is.
            if(enemy.m_forceInRangeUpdate || enemyDistanceSq < m_enemyUpdateRadiusSq)
            {
                enemy.m_inRangeCallback();

                // Flashing only happens within 12 units, which is 144 squared.
                if(enemy.NeedsToFlash() && enemyDistanceSq < 12 * 12)
                {
                    enemy.Flash();
                }

                m_closestEnemyDistance = Mathf.Min(m_closestEnemyDistance, enemyDistanceSq);
                m_numEnemiesInRange++;
                
                m_inRangeEnemies.Add(enemy);
            }
            else
            {
                // Beyond the update radius the enemy is pooled and its spec requeued for spawning.
                DisableEnemy(enemy);
            }
        }

        // Run a round robin on enemies in range
        if(m_inRangeEnemies.Count > 0)
        {
            // The index persists across frames and wraps when it reaches the end or the in-range
            // set shrinks, e.g. with 3 enemies it goes 0, 1, 2, then back to 0.
            if(m_inRangeRoundRobinIndex >= m_inRangeEnemies.Count)
            {
                m_inRangeRoundRobinIndex = 0;
            }

            UpdateOwnedRoundRobinCallback callback = m_inRangeEnemies[m_inRangeRoundRobinIndex].m_roundRobinCallback;
            callback();

            m_inRangeRoundRobinIndex++;
        }

        // Now update the normal round robin updates
        UpdateOwnedRoundRobin();

        // With no enemy in range this stays positive infinity.
        m_closestEnemyDistance = Mathf.Sqrt(m_closestEnemyDistance);

        respawnEnemies();

        // Disabled splatter objects are handed back to their pools each frame.
        foreach(GameObjectPool pool in m_bloodSplatterPools)
            pool.ReturnDisabledToPool();
        
        // Check to see if dying enemies are finished
        for(int i=m_dyingEnemies.Count-1; i >= 0; --i)
        {
            Enemy enemy = m_dyingEnemies[i];
            if(!enemy.gameObject.activeInHierarchy)
            {
                // Every finished enemy returns to its pool; only respawn-allowed ones wait in the
                // respawn list.
                if(enemy.m_allowRespawning && enemy.m_spawnSpec != null)
                {
                    m_enemiesForRespawn.Add(enemy.m_spawnSpec);
                }
                ReturnEnemyToPool(enemy);

                // RemoveAt is safe here because the loop runs backwards.
                m_dyingEnemies.RemoveAt(i);
            }
        }
    }

    private void UpdateOwnedRoundRobin()
    {
        if(m_ownedRoundRobinCallbacks.Count == 0)
        {
            return;
        }

        int totalSlice = 1;
        int curSlice = 0;
        // With a single slice the range is the whole list, e.g. 5 callbacks give a starting index
        // of 0 and a finishing index of 5.
        float meetingsPerSlice = (float)m_ownedRoundRobinCallbacks.Count / (float)totalSlice;
        int startingMeeting = Mathf.FloorToInt(curSlice * meetingsPerSlice);
        int finishingMeeting = Mathf.CeilToInt(startingMeeting + meetingsPerSlice);

        m_nextEnemyOwnedRoundRobinToUpdate++;

        // Stepping past the end, or being left outside a shrunken list, wraps the index back to
        // the start.
        if(m_nextEnemyOwnedRoundRobinToUpdate >= finishingMeeting || m_nextEnemyOwnedRoundRobinToUpdate < startingMeeting)
        {
            m_nextEnemyOwnedRoundRobinToUpdate = startingMeeting;
        }

        UpdateOwnedRoundRobinCallback callback = m_ownedRoundRobinCallbacks[m_nextEnemyOwnedRoundRobinToUpdate];
        callback();
    }

    // Called by enemy so that the round robin updates can be controlled
    public void AddEnemy(Enemy enemy)
    {
        m_enemies.Add(enemy);
    }

    public void RemoveEnemy(Enemy enemy)
    {
        m_enemies.Remove(enemy);
    }
	
    public void AddOwnedRoundRobinCallback(GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback)
    {
        Enemy enemy = enemyGameObject.GetComponent<Enemy>();
        if(enemy != null)
        {
            enemy.m_roundRobinCallback = callback;
        }

        m_ownedRoundRobinCallbacks.Add(callback);
    }

    public void RemoveOwnedRoundRobinCallback(GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback)
    {
        m_ownedRoundRobinCallbacks.Remove(callback);
    }

    public void AddUpdateInRangeCallback(GameObject enemyGameObject, UpdateInRangePerFrameCallback callback)
    {
        Enemy enemy = enemyGameObject.GetComponent<Enemy>();
        // Each enemy holds one in-range callback, which Update calls every frame it finds that
        // enemy in range.
        enemy.m_inRangeCallback = callback;
    }

    public void RemoveUpdateInRangeCallback(GameObject enemyGameObject, UpdateInRangePerFrameCallback callback)
    {
    }

    public int GetMaxNumEnemies()
    {
        return m_maxNumEnemies;
    }

	public int GetNumEnemiesAlive()
	{
		return m_enemies.Count;
	}
	
	public Enemy GetAliveEnemy(int i)
	{
		return m_enemies[i];
	}

    public float GetClosestEnemyDistance()
    {
        return m_closestEnemyDistance;
    }

    public int GetNumEnemiesInRange() { return m_numEnemiesInRange; }

    public void DisableRespawning()
    {
        // respawnEnemies stops once this is zero or below.
        m_maxNumRespawningEnemies = -1;
    }

    public void SetEnemyUpdateRadius(float radius)
    {
        m_enemyUpdateRadiusSq = radius * radius;
    }

	private void respawnEnemies()
	{
        // Respawning starts only with more than 4 specs waiting and respawns left.
        if(m_enemiesForRespawn.Count <= 4 || m_maxNumRespawningEnemies <= 0)
            return;

        m_nextEnemySpawnTime -= Time.deltaTime;

		if(m_nextEnemySpawnTime < 0.0f)
		{
            // Random.Range with ints excludes the upper bound, so the pick is from index 2 to
            // Count - 1.
            int index = Random.Range(2, m_enemiesForRespawn.Count);
            EnemySpawnSpec spawnSpec = m_enemiesForRespawn[index];

			Vector3 viewportPos = Camera.main.WorldToViewportPoint(spawnSpec.m_position);
			// The spec is used only if it lies more than a quarter screen outside the viewport;
			// otherwise the timer stays expired and another pick is tried next frame.
			if(viewportPos.x < -0.25f || viewportPos.x > 1.25f || viewportPos.y < -0.25f || viewportPos.y > 1.25f)
			{
				m_maxNumRespawningEnemies--;
				m_nextEnemySpawnTime = m_enemyReSpawnTime;
                // Requeued specs are created by Update once the player is within the spawn ring.
                m_enemiesToSpawn.Add(spawnSpec);
                m_enemiesForRespawn.RemoveAt(index);
			}
		}
	}

    private void SetupBloodSplatterPool(int i, string effectName)
    {
        GameObject bloodObject = Resources.Load("Particles/" + effectName, typeof(GameObject)) as GameObject;
        // Each splatter size has a pool of 8 objects.
        m_bloodSplatterPools[i] = new GameObjectPool(bloodObject, transform, 8, false);
    }

    public bool CreateBloodSplatter(int level, Vector3 pos, Quaternion rot)
    {
        GameObject splatObject = m_bloodSplatterPools[level].Instantiate(pos, rot);
        // Returns false when the pool gives no object.
        return splatObject != null;
    }

    void OnDrawGizmos()
    {
        foreach(var spawn in m_intelDroppers)
        {
            // These are editor markers: a 5-unit cube at each intel dropper's spawn point.
            Gizmos.DrawCube(spawn.m_position, Vector3.one * 5);
        }
    }
}
