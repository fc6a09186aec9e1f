using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How missions of one mode are built: the size of the level, its objectives, and the enemies and
/// pickups in it. Counts grow with the infection level of the mission from their m_min to their
/// m_max value; enemy types join as the enemy progression reaches them; the difficulty sets enemy
/// coverage and respawning through DifficultySettings. Specs sit under MissionSpecController, and
/// a stage's specs override them while the stage is played.
/// </summary>
public class MissionSpec : MonoBehaviour
{
	[Serializable]
	public class EnemyType
	{
		public EnemySpec m_enemySpec;
		/// <summary>
		/// The enemy progression from which this type appears.
		/// </summary>
		public float m_minProgression = 0.0f;
		/// <summary>
		/// The most of the level this type may occupy, e.g. 0.1 for 10%.
		/// </summary>
		public float m_maxCoverage = 0.1f;
	}

	[Serializable]
	public class PickupType
	{
		public GameObject m_pickupPrefab;
		public LevelSpec.ePickupType m_pickupType = LevelSpec.ePickupType.CREDITS;
		public float m_minDistanceToOtherPickup = 30.0f;
		public int m_minNumToCreate = 1;
		public int m_maxNumToCreate = 1;
	}

	public eMode m_mode = eMode.EXTERMINATE;

	public int m_gridRows = 16;
	public int m_gridColumns = 16;
	public int m_minNumRooms = 3;
	public int m_maxNumRooms = 6;
	public int m_numSpawnBlocks = 2;

	public int m_minNumCivilians = 1;
	public int m_maxNumCivilians = 3;
	public int m_minNumObjectsToRepair = 1;
	public int m_maxNumObjectsToRepair = 3;
	public int m_minNumPods = 5;
	public int m_maxNumPods = 15;
	public int m_minNumIntelDroppers = 0;
	public int m_maxNumIntelDroppers = 2;
	public float m_objectiveDistance = 10.0f;

	/// <summary>
	/// Respawning at the easiest difficulty; DifficultySettings' respawn curves scale both.
	/// </summary>
	public float m_timeBetweenRespawns = 1.0f;
	public int m_maxNumRespawns = 1000;

	public List<EnemyType> m_enemies = new List<EnemyType>( 8 );
	public List<PickupType> m_pickups = new List<PickupType>( 8 );

	/// <summary>
	/// Fills in every value of the level spec that the mission sets, so nothing is left from the
	/// mission before (the front end and the mission data adjust the spec after this). The mode is
	/// the mission's (the tutorial is built from the extermination spec), or the spec's own when
	/// the level spec is not on the mission setup.
	/// </summary>
	public void SetupLevelSpec( ref LevelSpec levelSpec, float enemyProgression, float difficulty, float infectionLevel )
	{
		CurrentMissionSetup setup = levelSpec.GetComponent<CurrentMissionSetup>();
		levelSpec.m_ModeType = ( setup != null ) ? setup.GetMode() : m_mode;
		levelSpec.m_progressionLevel = enemyProgression;
		levelSpec.m_difficultyScale = difficulty;

		levelSpec.m_gridRows = m_gridRows;
		levelSpec.m_gridColumns = m_gridColumns;
		levelSpec.m_numRooms = ScaleByInfection( m_minNumRooms, m_maxNumRooms, infectionLevel );
		levelSpec.m_numSpawnBlocks = m_numSpawnBlocks;

		levelSpec.m_numCivilians = ScaleByInfection( m_minNumCivilians, m_maxNumCivilians, infectionLevel );
		// A new list: CreateEscortees hands the spec its own list, which must not be cleared.
		levelSpec.m_specificCivilians = new List<GameObject>( 8 );
		levelSpec.m_numEscortees = 0;
		levelSpec.m_numObjectsToRepair = ScaleByInfection( m_minNumObjectsToRepair, m_maxNumObjectsToRepair, infectionLevel );
		levelSpec.m_numPodsToSpawn = ScaleByInfection( m_minNumPods, m_maxNumPods, infectionLevel );
		levelSpec.m_numIntelDroppers = ScaleByInfection( m_minNumIntelDroppers, m_maxNumIntelDroppers, infectionLevel );
		levelSpec.m_objectiveDistance = m_objectiveDistance;

		DifficultySettings settings = DifficultySettings.Instance();
		levelSpec.m_enemyCoverage = settings.m_enemyCoverage.Evaluate( difficulty );
		levelSpec.m_timeBetweenRespawns = m_timeBetweenRespawns * settings.m_enemyRespawnTimeFactor.Evaluate( difficulty );
		levelSpec.m_maxNumRespawns = Mathf.RoundToInt( m_maxNumRespawns * settings.m_enemyMaxNumRespawnsFactor.Evaluate( difficulty ) );

		// Every type reached may also come from the spawners; the level creator keeps to those
		// whose EnemySpec allows spawning.
		levelSpec.m_enemies.Clear();
		levelSpec.m_spawnEnemies.Clear();
		foreach( EnemyType enemy in m_enemies )
		{
			if( enemyProgression >= enemy.m_minProgression )
			{
				levelSpec.AddEnemyType( enemy.m_enemySpec, enemy.m_maxCoverage );
				levelSpec.AddSpawnEnemyType( enemy.m_enemySpec );
			}
		}

		levelSpec.m_pickups.Clear();
		foreach( PickupType pickup in m_pickups )
		{
			levelSpec.AddPickup( pickup.m_pickupType,
			                     pickup.m_pickupPrefab,
			                     pickup.m_minDistanceToOtherPickup,
			                     ScaleByInfection( pickup.m_minNumToCreate, pickup.m_maxNumToCreate, infectionLevel ) );
		}
	}

	private static int ScaleByInfection( int min, int max, float infectionLevel )
	{
		return Mathf.RoundToInt( Mathf.Lerp( min, max, infectionLevel ) );
	}
}
