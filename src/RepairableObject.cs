/*
 * Runs a repair objective. As the object's condition rises from 0 to 1, it steps through a series
 * of effects and spawns enemies that walk toward it. Spawners are added through AddSpawner. Start
 * waits for the AI controller and one more frame, then sets the enemy count from the mission spec,
 * the drone's ammo and hardcore mode. It then builds up to three paths per spawner to points
 * around the object and drops spawners with no path. Repair raises the condition. Update uses the
 * condition to swap effects and spawn one enemy per step, then spawns up to ten more on a timer
 * after full repair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RepairableObject : MonoBehaviour
{
	/// <summary>
	/// These prefabs are replaced by instances in Awake. The array needs at least one entry, since
	/// the first is shown straight away.
	/// </summary>
	public GameObject[] m_effects;
	public Vector3 m_effectOffset = new Vector3(0.0f, 2.0f, 0.0f);
	private int m_numEnemiesToSpawn = 10;
	/// <summary>
	/// The share of condition covered by each effect, for example 0.25 with four effects.
	/// </summary>
	private float m_conditionBetweenEffects; 
	/// <summary>
	/// Becomes -1 once the condition reaches 1 and every effect is hidden.
	/// </summary>
	private int m_currentEffectIndex; 
	/// <summary>
	/// Number of enemies spawned during repair. The next one spawns when the condition reaches
	/// m_waveNumber * m_conditionPerEnemy.
	/// </summary>
	private int m_waveNumber;
	private float m_conditionPerEnemy = 0.1f;
	private bool m_started;
	/// <summary>
	/// Counts down after full repair. The first extra enemy comes after 5 s, then one every 2 s.
	/// </summary>
	private float m_spawnAtEndTimer = 5.0f;
	private int m_numSpawnedAtEnd;

	private float m_condition;

	/// <summary>
	/// The nodes an enemy follows: an entry point near its spawner, then the four points around the
	/// object added by AddDestinationPointsToPath.
	/// </summary>
	private class PathToObject
	{
		public List<Vector3> m_pathNodes = new List<Vector3>(8);
	}

	/// <summary>
	/// Indexed in step with m_availableSpawners, holding up to three paths for each spawner.
	/// </summary>
	private List<PathToObject>[] m_spawnerIndexToTargetPaths;

	private List<EnemySpawner> m_availableSpawners = new List<EnemySpawner>(8);
	void Awake()
	{
		for( int n = 0; n < m_effects.Length; ++n )
		{
			// Unity seems to fuck up shaders when instanting multiple particle effects
			m_effects[n] = Object.Instantiate(m_effects[n], transform.position + m_effectOffset, Quaternion.identity) as GameObject;
			GameObjectUtils.SetActiveRecursively(m_effects[n], false);
		}
		GameObjectUtils.SetActiveRecursively(m_effects[0], true);
		// With four effects this gives 0.25.
		m_conditionBetweenEffects = 1.0f / m_effects.Length;
	}
    IEnumerator Start()
    {
		while( AIController.Instance() == null ) yield return 0;
		yield return 0; // make sure enemy spawners get to start()
		{
			SearchAndRepairModeSpec spec = FindObjectOfType(typeof(SearchAndRepairModeSpec)) as SearchAndRepairModeSpec;
			float playerProgression = CurrentMissionSetup.Instance().GetInfectionLevel();
			// The base count comes from a curve over the infection level. Each drone ammo above
			// one adds 5, up to 10 in total: ammo 3 adds 10, and ammo 1 adds nothing.
			m_numEnemiesToSpawn = spec.m_numOfEnemiesToSpawn.Evaluate(playerProgression);
			m_numEnemiesToSpawn += 5*Mathf.Clamp(Drone.Instance().GetTotalAmmo() - 1, 0, 2);

			if(InGameProgressionData.Instance().IsHardcoreMode())
			{
				// Hardcore mode scales the count to between 80% and 90% by the level's difficulty
				// scale, truncating the result. For example, 10 enemies at scale 0 becomes 8.
				float hardcoreModeScale = Mathf.Lerp(0.8f, 0.9f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);

				m_numEnemiesToSpawn = (int) (m_numEnemiesToSpawn*hardcoreModeScale);
			}
		}

		{
			Collider sentryCollider = gameObject.GetComponentInChildren<Collider>();
			// Removing a spawner below shifts later spawners down, and the same index is then
			// refilled. This keeps slot n matched to m_availableSpawners[n].
			m_spawnerIndexToTargetPaths = new List<PathToObject>[m_availableSpawners.Count];
			for( int n = 0; n < m_availableSpawners.Count; ++n )
			{
				m_spawnerIndexToTargetPaths[n] = new List<PathToObject>(3);
				EnemySpawner spawner = m_availableSpawners[n];

				{
					// First check to see if theres an open path from the spawner.
					AIWayPoint wayPoint = AIController.Instance().GetClosestWayPoint(spawner.transform.position+spawner.GetDirection()*4.0f);
					// An open-space spawner with a clear line of sight to the object gets one
					// path. It starts 0.1 units from the spawner toward the object.
					if(spawner.m_inOpenSpace && AIController.Instance().IsLineOfSightClear(spawner.transform.position, sentryCollider))
					{
						PathToObject path = new PathToObject();
					
						Vector3 dif = (transform.position-spawner.transform.position);
						path.m_pathNodes.Add(spawner.transform.position+dif.normalized*0.1f);

						AddDestinationPointsToPath(path);

						m_spawnerIndexToTargetPaths[n].Add(path);
					}
					else if(AIController.Instance().IsLineOfSightClear(wayPoint.transform.position, sentryCollider))
					{
						// Failing that, if the waypoint nearest a point 4 units along the
						// spawner's direction can see the object, the single path starts at that
						// waypoint.
						PathToObject path = new PathToObject();
						path.m_pathNodes.Add(wayPoint.transform.position);
						
						AddDestinationPointsToPath(path);
						
						m_spawnerIndexToTargetPaths[n].Add(path);
					}
					else
					{
						// Otherwise, each link from that waypoint that points toward the object
						// (positive dot product) and whose end can see the object adds a path
						// through the link's end. At most three are kept.
						Vector3 objectJoin = (transform.position-wayPoint.transform.position);
						foreach(AIWayPointLink link in wayPoint.m_links)
						{
							Vector3 linkEndPosition = link.m_end.transform.position;
							if(Vector3.Dot(link.m_direction, objectJoin) > 0.0f && AIController.Instance().IsLineOfSightClear(linkEndPosition, sentryCollider))
							{
								PathToObject path = new PathToObject();
								
								path.m_pathNodes.Add(wayPoint.transform.position);
								path.m_pathNodes.Add(linkEndPosition);
								AddDestinationPointsToPath(path);
								m_spawnerIndexToTargetPaths[n].Add(path);
								
								if(m_spawnerIndexToTargetPaths[n].Count == 3)
								{
									break;
								}
							}
						}

						// A spawner with no path is dropped. n steps back so the spawner that
						// moved into this index is processed next.
						if(m_spawnerIndexToTargetPaths[n].Count == 0)
						{
							m_availableSpawners.RemoveAt(n);
							n -= 1;
						}
					}
				}

			}
		}
    }

	/// <summary>
	/// Reads the last node, so the path must already have one. It appends four points on a 5-unit
	/// ring around the object, measured from the approach direction: the near side, a randomly
	/// chosen side, the far side and the opposite side, so enemies circle the object.
	/// </summary>
	void AddDestinationPointsToPath(PathToObject path)
	{
		Vector3 difference = transform.position-path.m_pathNodes[path.m_pathNodes.Count-1];
		Vector3 direction = difference.normalized;
		
		
		Vector3 backPos = transform.position-direction*5.0f;
		path.m_pathNodes.Add(backPos);
		
		Vector3 cross = Vector3.Cross(Vector3.up, direction);
		if(Random.Range(0, 2) == 0)
		{
			cross *= -1;
		}
		
		Vector3 crossPos = transform.position+cross*5.0f;
		path.m_pathNodes.Add(crossPos);
		
		
		Vector3 end = transform.position+direction*5.0f;
		path.m_pathNodes.Add(end);
		
		Vector3 oppCross = transform.position-cross*5.0f;
		path.m_pathNodes.Add(oppCross);
	}

	/// <summary>
	/// Editor view: draws a sphere at each path's start and lines along each path.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if(AIController.Instance() == null || m_spawnerIndexToTargetPaths == null)
		{
			return;
		}

		for(int n = 0; n < m_spawnerIndexToTargetPaths.Length; ++n)
		{
			if(m_spawnerIndexToTargetPaths[n] == null)
			{
				continue;
			}

			for(int p = 0; p < m_spawnerIndexToTargetPaths[n].Count; ++p)
			{
				PathToObject path = m_spawnerIndexToTargetPaths[n][p];
				Gizmos.DrawSphere(path.m_pathNodes[0], 0.25f);
				for(int m = 1; m < path.m_pathNodes.Count; ++m)
				{
					Debug.DrawLine(path.m_pathNodes[m-1], path.m_pathNodes[m]);
				}
			}
		}
	}

	/// <summary>
	/// Start reads this list after waiting for AIController and one extra frame. Spawners added by
	/// then get paths built for them.
	/// </summary>
	public void AddSpawner(EnemySpawner spawner, Vector3 direction)
	{
		spawner.SetDirection(direction);
		m_availableSpawners.Add(spawner);
	}

	public int GetNumSpawners()
	{
		return m_availableSpawners.Count;
	}

	public bool IsRepaired()
	{
		return m_condition >= 1.0f;
	}

	public float GetRepairLevel()
	{
		return m_condition;
	}

	public void Repair(float amount)
	{
		// Capped at 1 with no lower bound, so a negative amount lowers the condition.
		m_condition = Mathf.Min(m_condition+amount, 1.0f);
	}

    void Update()
    {
		// Repair starts at the first positive condition, which fixes the per-enemy step. For
		// example, 10 enemies give a step of 0.1.
		if(!m_started && m_condition > 0.0f)
		{
			m_started = true;
			m_conditionPerEnemy = 1.0f/m_numEnemiesToSpawn;
		}

		// Advances at most one effect per frame. With four effects, effect 1 shows at 0.25, effect
		// 2 at 0.5 and effect 3 at 0.75, and the last stays until full repair.
		if(m_currentEffectIndex != -1 && m_currentEffectIndex < m_effects.Length-1 && m_condition >= m_conditionBetweenEffects*(1+m_currentEffectIndex))
		{
			GameObjectUtils.SetActiveRecursively(m_effects[m_currentEffectIndex], false);
			++m_currentEffectIndex;
			GameObjectUtils.SetActiveRecursively(m_effects[m_currentEffectIndex], true);
		}
		
		
		
		// At full repair every effect is hidden once, and -1 turns off both effect checks.
		if(m_currentEffectIndex != -1 && m_condition >= 1.0f)
		{
			for(int n = 0; n < m_effects.Length; ++n)
			{
				GameObjectUtils.SetActiveRecursively(m_effects[n], false);
			}
			m_currentEffectIndex = -1;
		}


		if(m_started)
		{
			if(!IsRepaired())
			{
				// One enemy spawns per frame while the condition is at or past the next threshold.
				// Wave 0 has threshold 0, so the first enemy appears as repair starts. With step
				// 0.1, a jump from 0 to 0.35 spawns enemies 0 to 3 over four frames.
				float condition = m_waveNumber*m_conditionPerEnemy;
				if(m_condition >= condition)
				{
					SpawnEnemy();
					
					++m_waveNumber;
				}
			}
			else
			{
				m_spawnAtEndTimer -= Time.deltaTime;
				if(m_spawnAtEndTimer < 0.0f)
				{
					// After full repair, ten more enemies come 2 s apart, following the first 5 s
					// wait.
					if(m_numSpawnedAtEnd < 10)
					{
						SpawnEnemy();
						m_spawnAtEndTimer = 2.0f;
						++m_numSpawnedAtEnd;
					}
				}
			}
		}
    }

	void SpawnEnemy()
	{
		// The int overload of Random.Range excludes its upper bound, so the index always falls
		// inside the list while spawners remain.
		int spawnerIndex = Random.Range(0, m_availableSpawners.Count);
		int pathIndex = Random.Range(0, m_spawnerIndexToTargetPaths[spawnerIndex].Count);
		PathToObject path = m_spawnerIndexToTargetPaths[spawnerIndex][pathIndex];

		m_availableSpawners[spawnerIndex].Spawn(path.m_pathNodes);
	}
}
