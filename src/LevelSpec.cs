/*
 * Per-level settings component covering mode, difficulty, reward amounts, grid size, objective and
 * civilian counts, pickup and enemy creation lists, and respawn settings. The Add methods append
 * new spec entries, and GetNumPickups reads pickup counts back by type. With m_debugRender set,
 * OnDrawGizmos outlines a grid of BLOCK_SIZE squares starting at the transform position.
 * GetNumEnemies and GetTotalMoneyValue only log a message and return 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelSpec : MonoBehaviour
{
    /// <summary>
    /// Side length of one grid square in world units, used to lay out the debug grid.
    /// </summary>
    public const float BLOCK_SIZE = 2.0f;

    public eMode                            m_ModeType;
    public float                            m_progressionLevel;
    public int                              m_numEscortees;
    public int                              m_numIntelDroppers;

    public bool                             m_debugRender;

    public string                           m_localeName = "DefaultTestLevel";
    public eLocaleOld                       m_locale = eLocaleOld.NUM_LOCALS;
    public float                            m_difficultyScale = 0.5f;

    public int                              m_moneyPerCivilian = 3000;
    public int                              m_moneyPerRepairedObject = 3000;
    public int                              m_moneyPerIntelCollected = 500;
    public int                              m_moneyForNeutralization = 200;
    public int                              m_moneyForCompleteSuccess = 5000;     // escorts + objects.. NOT intel


		/// <summary>
		/// Grid extent in squares along z (rows) and x (columns); with the defaults of 16 by 16 and
		/// BLOCK_SIZE 2, the gizmo grid covers 32 by 32 units.
		/// </summary>
		public int                              m_gridRows = 16;
    public int                              m_gridColumns = 16;
    public int                              m_numRooms = 5;
    public int                              m_numSpawnBlocks = 2;

    public int								m_numCivilians = 2;
    public List<GameObject>                 m_specificCivilians = new List<GameObject>( 8 );
    public int                              m_numObjectsToRepair = 2;
    public float                            m_objectiveDistance = 10.0f;
    public int                              m_oddsOfSpawningExplosiveObject = 4;// 1 in X chance of an explosive objective spawning

    /// <summary>
    /// One pickup type to place: its prefab, how many to create, its type tag, and the minimum
    /// spacing from other pickups.
    /// </summary>
    [System.Serializable]
    public class PickupCreationSpec
    {
        public GameObject m_pickupPrefab;
        public int m_numToCreate;
        /// <summary>
        /// An entry left at INVALID matches no GetNumPickups query for a real type.
        /// </summary>
        public ePickupType m_pickupType = ePickupType.INVALID;
        public float m_minDistanceToOtherPickup = 30.0f;
    }

    /// <summary>
    /// INVALID is last, so its value, 6, equals the number of real types.
    /// </summary>
    public enum ePickupType
    {
        ZOMBERRY = 0,
        CREDITS,
        RESEARCH_POINTS,
        PICKUPS,
        WAR_POINTS,
        AMMO,
        INVALID
    }


    /// <summary>
    /// An enemy type, paired with the largest share of the level it may occupy.
    /// </summary>
    [System.Serializable]
    public class EnemyCreationSpec
    {
        public EnemySpec m_enemySpec;
        public float m_maxCoverage = 0.1f;         // maximum amount of the level this enemy type can occupy
    }

    public List<PickupCreationSpec>         m_pickups = new List<PickupCreationSpec>( 8 );  
    public float                            m_enemyCoverage = 1.0f;
    public float                            m_timeBetweenRespawns = 1.0f;
        public int                          m_maxNumRespawns = 1000;
                    
        public int                          m_numPodsToSpawn = 20;
        public float                        m_podSpread = 1.0f;
        public List<EnemyCreationSpec>      m_enemies = new List<EnemyCreationSpec>( 8 );
        public List<EnemyCreationSpec>      m_spawnEnemies = new List<EnemyCreationSpec>( 8 );
        public List<EnemyCreationSpec>      m_LargeEnemyWeapons = new List<EnemyCreationSpec>(8);

    public bool                             m_buildAroundSpawnBlock = true;

    /// <summary>
    /// Returns the count of the first entry with a matching type, so later entries of the same type
    /// are ignored; 0 means no entry was found.
    /// </summary>
    public int GetNumPickups( ePickupType type )
    {
        foreach (PickupCreationSpec pickup in m_pickups)
        {
            if (pickup.m_pickupType == type)
            {
                return pickup.m_numToCreate;
            }
        }
        return 0;
    }

    public int GetNumEnemies()
    {
        Debug.LogWarning("REMOVE");
        return 0;
    }

    public int GetTotalMoneyValue()
    {
        Debug.LogError("Legacy");
        return 0;
    }

    /// <summary>
    /// The coverage cap is passed in by the caller, unlike AddSpawnEnemyType.
    /// </summary>
    public void AddEnemyType( EnemySpec enemy, float maxCoverage )
    {
        EnemyCreationSpec spec = new EnemyCreationSpec();
        spec.m_enemySpec = enemy;
        spec.m_maxCoverage = maxCoverage;

        m_enemies.Add( spec );
    }

    /// <summary>
    /// Spawn enemies always get a coverage cap of 1.0, the full level.
    /// </summary>
    public void AddSpawnEnemyType( EnemySpec enemy )
    {
        EnemyCreationSpec spec = new EnemyCreationSpec();
        spec.m_enemySpec = enemy;
        spec.m_maxCoverage = 1.0f;

        m_spawnEnemies.Add(spec);
    }

    /// <summary>
    /// Each call adds a new entry even when the type is already present, and GetNumPickups only
    /// sees the first one.
    /// </summary>
    public void AddPickup( ePickupType type, GameObject pickupPrefab, float minDistanceToOtherPickup, int numToCreate )
    {
        PickupCreationSpec spec = new PickupCreationSpec();
        spec.m_pickupType = type;
        spec.m_pickupPrefab = pickupPrefab;
        spec.m_minDistanceToOtherPickup = minDistanceToOtherPickup;
        spec.m_numToCreate = numToCreate;

        m_pickups.Add(spec);
    }

    void OnDrawGizmos()
    {
      if (m_debugRender == false) return;

        // A flat box with zero height outlines each square.
        Vector3 blockSize = new Vector3( BLOCK_SIZE, 0.0f, BLOCK_SIZE );

        for ( int iCol = 0; iCol < m_gridColumns; ++iCol )
        {            
            for ( int iRow = 0; iRow < m_gridRows; ++iRow )
            {
                Vector3 blockPos = transform.position;
                // The +0.5 centres each box in its square; for example, column 2 sits 5 units
                // along x from the transform.
                blockPos.x += ( iCol + 0.5f ) * BLOCK_SIZE;
                blockPos.z += ( iRow + 0.5f ) * BLOCK_SIZE;

                Gizmos.DrawWireCube( blockPos, blockSize );
            }
        }
    }
}
