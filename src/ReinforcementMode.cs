/*
 * Runs a defend-the-soldiers mode. Start is a coroutine that waits for the world grid and the
 * local player. It then drops the player off by Osprey, scales soldier, wave and enemy counts from
 * the mission spec, and places soldiers on random markers. Update does nothing until setup has
 * finished and the Osprey has landed. After that it drives a wave state machine: a countdown, then
 * one of three spawn patterns whose spawn rate speeds up through the wave. When every wave is done
 * it calls for extraction, and after extraction or total death it builds results and loads the
 * results screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ReinforcementMode : MonoBehaviour
{
	/// <summary>
	/// Used as a frequency: the base spawn rate, in spawns per second, grows by this amount for
	/// each wave already started.
	/// </summary>
	private const float MIN_TIME_BETWEEN_SPAWNS = 0.2f;
	/// <summary>
	/// Sets how much spawn frequency spreads across a wave; see the worked example in UpdateWave.
	/// </summary>
	private const float START_END_FREQUENCY_RATIO = 1.5f;
	/// <summary>
	/// Serves three purposes: the pause before the next wave, how long no enemy may be targeted
	/// before a wave ends early, and the results delay after extraction.
	/// </summary>
	private const float TIME_BETWEEN_WAVES = 7.0f;

	/// <summary>
	/// STARTING_NEW_WAVE counts down to the next wave, and COMPLETE means every wave is done. The
	/// other three values are spawn patterns and choose which Update method runs.
	/// </summary>
	private enum eWaveState
	{
		STARTING_NEW_WAVE = 0,
		COMPLETE,
		RANDOM_SPAWNING,
		ONE_SPAWNER,
		ALL_DIRECTIONS
	}

	public int 					m_numSoldiers = 4;
	private Vector3 			m_playerStartPosition = Vector3.zero;
	private GameObject 			m_Osprey;
	private OspreyDropOff 		m_dropOffSetPiece;
	private GameState 			m_gameState;
	
	private GameModeExtractionLogic 				m_extractionLogic;
	private SelectedTargetRotaryList				m_playerTargetList = null;
	
	private List<ReinforcementSoldier> 				m_soldiers = new List<ReinforcementSoldier>(6);
	private List<Health> 							m_soldiersHealth = new List<Health>(6);
	private List<GameObject> 						m_spawnedEnemies = new List<GameObject>(32);
	private EnemySpawner[] 							m_spawners = null;
	private List<Vector3>							m_path = null;
	private int 									m_wave = 0;
	private bool 									m_finished = false;
	private bool 									m_shownResults = false;
	private bool 									m_forceCameraToPlayer = false;
	private bool 									m_isReady = false;
	
	private eWaveState m_waveState = eWaveState.STARTING_NEW_WAVE; 
	
	private int 				m_totalNumWaves = 4;
	private int 				m_numEnemiesPerWave = 10;
	private float 				m_timeBetweenSpawns = 1.0f;
	private float 				m_resultsTimer = 3.0f;
	/// <summary>
	/// Start-up delay before the first wave. Later waves use TIME_BETWEEN_WAVES, or zero when a
	/// wave ends early.
	/// </summary>
	private float				m_waveStartTimer = 8.0f;
	
	
	private void Awake()
	{
		// Added in Awake so both components exist before Update queries them. Update relies on
		// this because Start may still be yielding.
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
	}

	private IEnumerator Start()
	{
		while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
		{
			yield return 0;
		}
		
		while (LocalPlayer.Instance() == null)
		{
			yield return 0;
		}

		LocalPlayer player = LocalPlayer.Instance();
		m_playerTargetList = LocalSoldierController.Instance().GetComponent<SelectedTargetRotaryList>();

		GameObject landingOspreyPrefab 	= Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		m_Osprey 						= Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;	
		m_dropOffSetPiece 				= m_Osprey.GetComponentInChildren<OspreyDropOff>(); 
		
		if (BuildSettings.UseLocalisedStrings())
		{
			// The second argument is true only for the player's first two plays of this mode.
			m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Reinforcement"),(PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT)<2));
		}
		else
		{
            m_dropOffSetPiece.SetIntroMessage("Keep the soldiers safe and don't let them enter the base!", (PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT) < 2));
		}

		float playerProgression = CurrentMissionSetup.Instance().GetInfectionLevel();
		float difficulty 		= CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale;

		ReinforcementModeSpec modeSpec 		= MissionSpecController.Instance().GetSpecForMode(eMode.REINFORCEMENT).GetComponentInChildren<ReinforcementModeSpec>();
		// At least 3 soldiers and 2 waves, whatever the spec curves return.
		m_numSoldiers 						= Mathf.Max(modeSpec.m_numOfSoldiers.Evaluate(playerProgression), 3);
		m_totalNumWaves 					= Mathf.Max(2, modeSpec.m_numOfWaves.Evaluate(playerProgression));
		m_numEnemiesPerWave 				= modeSpec.m_numEnemiesPerWaves.Evaluate(playerProgression);
		// Lerp clamps difficulty to 0..1, so the count is multiplied by 1.0 to 1.2. Example: 20
		// enemies at difficulty 0.5 becomes (int)(20*1.1) = 22.
		m_numEnemiesPerWave					= (int)(m_numEnemiesPerWave * Mathf.Lerp(1, 1.2f, difficulty)); 
		float specialWeaponScale 			= Mathf.InverseLerp(1, 4, Drone.Instance().GetTotalAmmo());
		// The drone's ammo adds up to 15 enemies. Ammo of 1 or less adds none, and 4 or more adds
		// the full 15.
		m_numEnemiesPerWave					+= (int)(15 * specialWeaponScale);
		m_timeBetweenSpawns 				= modeSpec.m_timeBetweenSpawns.Evaluate(playerProgression);
		
		// Setup soldiers
		GameObject soldierPrefab 			= Resources.Load("Characters/ReinforcementSoldier", typeof(GameObject)) as GameObject;
		// Copied into a List so markers can be removed once they are taken.
		List<ReinforcementSoldierMarker> soldierMarkers = new List<ReinforcementSoldierMarker>(WorldGrid.Instance().GetComponentsInChildren<ReinforcementSoldierMarker>());
		
		InGameMapCamera.Instance().SetMapAllViewable(true);
		
		EnemyUpdateController.Instance().DisableRespawning();
		EnemyUpdateController.Instance().SetEnemyUpdateRadius(2000);
		m_spawnPath.Clear();
		// Enemies already alive are sent a path to the first soldier marker. This indexing needs
		// at least one marker.
		m_spawnPath.Add(soldierMarkers[0].transform.position);
		
		for (int i = 0; i < EnemyUpdateController.Instance().GetNumEnemiesAlive(); i++)
		{
			EnemyUpdateController.Instance().GetAliveEnemy(i).SendMessage("OnSpawn", m_spawnPath);		
		}
		
		m_spawners = WorldGrid.Instance().GetComponentsInChildren<EnemySpawner>();
		
		if (m_numSoldiers > soldierMarkers.Count)
		{
			Debug.LogWarning("Not enough markers for soldiers " + soldierMarkers.Count + "/" + m_numSoldiers);
			// Limits the soldier count to the marker count, so the placement loop below never runs
			// out of markers.
			m_numSoldiers = soldierMarkers.Count;
		}
		
		for (int i = 0; i < m_numSoldiers; i++)
		{
			int markerIndex = UnityEngine.Random.Range (0, soldierMarkers.Count);
			GameObject soldierGO = Instantiate(soldierPrefab, soldierMarkers[markerIndex].transform.position, soldierMarkers[markerIndex].transform.rotation) as GameObject;
			soldierGO.name += i;
			ReinforcementSoldier soldier = soldierGO.GetComponent<ReinforcementSoldier>();
			m_soldiers.Add(soldier);
			m_soldiersHealth.Add(soldierGO.GetComponent<Health>());
			
			// Removing the used marker means no two soldiers start on the same one.
			soldierMarkers.RemoveAt(markerIndex);
		}
		
		// Setup player
		m_playerStartPosition = player.transform.position;
		
		// Game specs
		LimitCamera cameraLimits		= PlayerCamera.Instance().gameObject.AddComponent<LimitCamera>();
		// The camera box is lopsided around the start point: x from -4 to +22, z from -22 to +4,
		// and y within 250 either way.
		cameraLimits.m_minExtents 		= m_playerStartPosition - new Vector3(4, 250, 22);
		cameraLimits.m_maxExtents 		= m_playerStartPosition + new Vector3(22, 250, 4);
		
		// The true argument includes inactive children, so enemies not yet active also get reduced
		// XP.
		RewardWhenKilled[] xpRewarders	= WorldGrid.Instance().GetComponentsInChildren<RewardWhenKilled>(true);
		
		foreach(RewardWhenKilled xp in xpRewarders)
		{
			// Kill XP drops to a quarter, truncated; for example 100 becomes 25 and 3 becomes 0.
			xp.m_killXPValue = (int)(xp.m_killXPValue * 0.25f);
		}
		
		// Set GUI
		ObjectiveWidget.Instance().SetIcon(eMode.REINFORCEMENT);
		
		// The loop runs exactly once.
		for (int i = 0; i < 1; ++i)
		{
			LocalSoldierController.Instance().PickupAmmo();
		}
		
		// Each distinct spawner parent counts as one attack direction, and the pattern code
		// chooses spawners by parent.
		foreach (EnemySpawner spawner in m_spawners)
		{
			if (!m_spawnParents.Contains(spawner.transform.parent))
			{
				m_spawnParents.Add(spawner.transform.parent);
			}
		}
		
		// Allowed types for the first wave. ALL_DIRECTIONS is offered only when there is more than
		// one direction.
		m_nextPossibleWaveTypes.Add(eWaveState.ONE_SPAWNER);
		m_nextPossibleWaveTypes.Add(eWaveState.RANDOM_SPAWNING);
		
		if (m_spawnParents.Count > 1)
		{
			m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
		}

		// Set last, so Update cannot start the game before all the state above exists.
		m_isReady = true;
	}

	public int GetTotalNumSoldiers()
	{
		return m_numSoldiers;
	}
	
	public int GetNumSoldiersAlive()
	{
		int count = 0;
		foreach (Health soldier in m_soldiersHealth)
		{
			if (soldier.IsDead() == false)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// One list is shared by every spawn call. It is cleared and refilled before each use, so
	/// spawners receive the same instance every time.
	/// </summary>
	private List<Vector3> m_spawnPath = new List<Vector3>(2);
	
	public int GetWaveNum()
	{
		return m_wave;
	}

	public int GetTotalNumOfWaves()
	{
		return m_totalNumWaves;
	}

	private void Update()
	{
		if (!m_gameState.HasStarted())
		{
			if (m_isReady && (m_dropOffSetPiece != null) && m_dropOffSetPiece.HasLanded())
			{
				m_gameState.SetStarted();
			}
			
			return;
		}
		
		// Before the first wave begins, every soldier's health is set to 1 on every frame.
		if (m_wave == 0)
		{
			foreach (Health health in m_soldiersHealth)
			{
				health.SetHealth(1);
			}
		}
		
		if (m_forceCameraToPlayer)
		{
			InGameCamera.Instance().SetTarget(PlayerCamera.Instance().gameObject);
		}
		else
		{
			// Once the in-game camera has targeted the player camera, that target is forced on
			// every later frame.
			m_forceCameraToPlayer = InGameCamera.Instance().GetTarget() == PlayerCamera.Instance().gameObject;
		}
		
		if (m_finished)
		{
			m_resultsTimer -= Time.deltaTime;
			
			if (!m_shownResults && m_resultsTimer < 0)
			{
				// Results wait until the helicopter has been gone more than 2.5 s, or until every
				// player is dead and cannot be revived.
				if ((m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f)
				    || LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
				{
					// The fraction of waves not yet started, e.g. wave 3 of 4 gives 0.25, scaled
					// by the infection level.
					float waveProgress = 1.0f-(float)m_wave/(float)m_totalNumWaves;
					ExterminationResults results = new ExterminationResults(CurrentMissionSetup.Instance().GetInfectionLevel(), waveProgress*CurrentMissionSetup.Instance().GetInfectionLevel() );
					CurrentMissionResults missionResults = CurrentMissionResults.Instance();
					missionResults.MissionFinished(results, m_extractionLogic.IsPlayerExtracted());
					
					FlowController.Instance().LoadResultsScreen();
					m_shownResults = true;
				}
			}
		}
		else
		{
			UpdateWave();
			
			// Each ending sets m_finished so the block runs only once. Extraction delays results
			// by 7 s and total death by 3 s.
			if (m_extractionLogic.IsPlayerExtracted())
			{
				m_finished = true;
				m_resultsTimer = TIME_BETWEEN_WAVES;
				m_gameState.SetFinished();
			}
			else if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
			{
				m_finished = true;
				m_resultsTimer = 3.0f;
			}
			else if (m_waveState == eWaveState.COMPLETE && !m_extractionLogic.IsExtractionCalled())
			{
				// The coroutine waits 3 s and then calls extraction unless something else has
				// already called it.
				m_finished = true;
				StartCoroutine(CallForExtraction());
			}
		}
	}
	
	private IEnumerator CallForExtraction()
	{
		yield return new WaitForSeconds(3.0f);
		
		if (m_extractionLogic.IsExtractionCalled())
		{
			yield break;
		}
		
		m_extractionLogic.CallForExtraction(true, true);
		m_resultsTimer = 3.0f;
	}

	#region Spawning
	private List<Transform> 			m_spawnParents					= new List<Transform>();
	private List<Transform> 			m_directionsAvailableForOneSpawnerWave = new List<Transform>();
	private List<eWaveState> 			m_nextPossibleWaveTypes			= new List<eWaveState>();
	
	/// <summary>
	/// Enemies already counted down but held back so random-spawning waves can release them as one
	/// group.
	/// </summary>
	private float 				m_storedGroupSize = 0;
	/// <summary>
	/// Builds up only once the wave has nothing left to spawn and neither soldiers nor player are
	/// targeting anything.
	/// </summary>
	private float				m_timeWithNoEnemyAttacks = 0.0f;
	/// <summary>
	/// Overwritten at every wave start. Because it starts above zero, quiet time cannot build up
	/// before the first wave.
	/// </summary>
	private int 				m_numOfEnemiesToSpawn = 10;
	private float 				m_nextSpawnTime = 0;
	/// <summary>
	/// Spawns per second. It changes by m_frequencyDeltaPerEnemy at each spawn, so the gaps shrink
	/// over the wave.
	/// </summary>
	private float 				m_currentSpawnFrequency;
	private float 				m_frequencyDeltaPerEnemy;
	
	private int m_currentSpawnerIndex = 0;
	/// <summary>
	/// Both lists hold indices into m_spawners for the current direction's spawners and for all
	/// others.
	/// </summary>
	private List<int>			m_availableSpawners				= new List<int>(8);
	private List<int>			m_unusedSpawners				= new List<int>(8);
	
	private void UpdateWave()
	{
		// Drops destroyed or deactivated enemies, which is what eventually lets IsWaveFinished
		// return true.
		m_spawnedEnemies.RemoveAll(a => a == null || !a.activeInHierarchy);
		
		if (m_numOfEnemiesToSpawn <= 0)
		{
			if (IsEnemyTargeted())
			{
				m_timeWithNoEnemyAttacks = 0;
			}
			else
			{
				m_timeWithNoEnemyAttacks += Time.deltaTime;
			}
		}
		
		// Ends a wave early when the nearest enemy is over 30 units away and nothing has been
		// targeted for 7 s. Setting the timer to 0 lets the next wave begin on the next frame.
		if (EnemyUpdateController.Instance().GetClosestEnemyDistance() > 30 &&
		    m_timeWithNoEnemyAttacks > TIME_BETWEEN_WAVES)
		{
			FinishWave();
			m_waveStartTimer = 0;
			m_timeWithNoEnemyAttacks = 0;
		}

		if (m_waveState == eWaveState.STARTING_NEW_WAVE)
		{
			m_waveStartTimer -= Time.deltaTime;
			
			if (m_waveStartTimer < 0)
			{
				if (m_wave < m_totalNumWaves)
				{
					m_numOfEnemiesToSpawn = GetNumOfEnemiesToSpawnInWave();
					
					// Example: 1 s between spawns on wave 0 gives frequency 1.0 and offset
					// (1.5-1)/2.5 = 0.2. Spawning then starts at 0.8 per second and, with 20
					// enemies, rises by 0.02 per spawn to 1.2. The first spawn comes 1.25 s after
					// the wave starts.
					float exponentialSpawnFrequency = 1.0f/m_timeBetweenSpawns;
					exponentialSpawnFrequency 		+= m_wave*MIN_TIME_BETWEEN_SPAWNS;
					float startingFrequencyOffset 	= (START_END_FREQUENCY_RATIO*exponentialSpawnFrequency - exponentialSpawnFrequency)/2.5f;
					
					m_currentSpawnFrequency = exponentialSpawnFrequency - startingFrequencyOffset;
					m_frequencyDeltaPerEnemy = startingFrequencyOffset*2/m_numOfEnemiesToSpawn;
					
					m_nextSpawnTime = Time.time+(1/m_currentSpawnFrequency);
					
					// Incremented after the frequency and enemy count are worked out, so both use
					// the number of waves already started.
					m_wave++;
				
					eWaveState nextState = m_nextPossibleWaveTypes.GetRandomElement();
					// Rebuilt below from the chosen type, so the next wave always uses a different
					// pattern from this one.
					m_nextPossibleWaveTypes.Clear();

					switch (nextState)
					{
						case eWaveState.RANDOM_SPAWNING:
						{
							m_nextPossibleWaveTypes.Add(eWaveState.ONE_SPAWNER);
									
							if (m_spawnParents.Count > 1)
							{
								m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
							}
							
							StartRandomSpawningWave();
							break;
						}
										
						case eWaveState.ONE_SPAWNER:
						{
							m_nextPossibleWaveTypes.Add(eWaveState.RANDOM_SPAWNING);
							
							if (m_spawnParents.Count > 1)
							{
								m_nextPossibleWaveTypes.Add(eWaveState.ALL_DIRECTIONS);
							}
							
							StartOneSpawnerWave();
							break;
						}
										
						case eWaveState.ALL_DIRECTIONS:
						{
							m_nextPossibleWaveTypes.Add(eWaveState.ONE_SPAWNER);
							m_nextPossibleWaveTypes.Add(eWaveState.RANDOM_SPAWNING);

							StartAllDirectionsWave();
							break;
						}
					}
					
					if (BuildSettings.UseLocalisedStrings())
					{
						MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Attack_Wave"), m_wave,m_totalNumWaves), 3);
					}	
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("Wave " + m_wave + " of " + m_totalNumWaves,3); 
					}
					
					ObjectiveWidget.Instance().SetPrimaryText(m_wave + "/" + m_totalNumWaves);
				}
				else
				{
					// Reached when the countdown ends with every wave done. Update then sees
					// COMPLETE and calls for extraction.
					m_waveState = eWaveState.COMPLETE;
					
					if (BuildSettings.UseLocalisedStrings())
					{
						ObjectiveWidget.Instance().SetPrimaryText(Localization.instance.Get("TEXT_Hud_Msg_Attack_Wave_Complete"));
					}
					else
					{
						ObjectiveWidget.Instance().SetPrimaryText("Complete");
					}
					
					if (BuildSettings.UseLocalisedStrings())
					{
						MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Attack_Success"), 10);
					}
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("Well done! You've held them back.", 10); 
					}
				}
			}
		}
		else
		{
			switch (m_waveState)
			{
				case eWaveState.RANDOM_SPAWNING:
				{
					UpdateRandomSpawningWave();
					break;
				}
					
				case eWaveState.ONE_SPAWNER:
				{
					UpdateOneSpawnerWave();
					break;
				}
					
				case eWaveState.ALL_DIRECTIONS:
				{
					UpdateAllDirectionsWave();
					break;
				}
			}
		}
	}

	private bool IsEnemyTargeted()
	{
		foreach (ReinforcementSoldier soldier in m_soldiers)
		{
			if (soldier.gameObject.activeInHierarchy && soldier.GetTarget() != null && soldier.GetTarget().activeInHierarchy)
			{
				return true;
			}
		}
		
		// With no soldier holding an active target, this falls back to whether the player has one
		// selected.
		return m_playerTargetList.HasTarget();
	}

	private void FinishWave()
	{
		m_waveState = eWaveState.STARTING_NEW_WAVE;
		m_waveStartTimer = TIME_BETWEEN_WAVES;
		
		// Enemies still alive are no longer tracked, so they do not hold up the next wave.
		m_spawnedEnemies.Clear();
	}

	private void StartRandomSpawningWave()
	{
		m_waveState = eWaveState.RANDOM_SPAWNING;	
	}

	private void UpdateRandomSpawningWave()
	{
		// A loop rather than an if, so a long frame catches up on every spawn that fell due during
		// it.
		while (m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			m_storedGroupSize++;
			m_numOfEnemiesToSpawn--;
			IncrementNextSpawnTime();
			
			bool shouldSpawnGroup = false;
			
			// A group is released on the last enemy of the wave, at 9 stored, or at 5 or more with
			// a 20% chance per enemy.
			if (m_numOfEnemiesToSpawn == 0)
			{
				shouldSpawnGroup = true; 
            }
            else if (m_storedGroupSize >= 9)
            {
                shouldSpawnGroup = true;
            }
            else if (m_storedGroupSize >= 5 && UnityEngine.Random.value > 0.8f)
            {
                shouldSpawnGroup = true;
            }
			
			if (shouldSpawnGroup)
			{
				if (m_spawnParents.Count > 1)
				{
					// The first available spawner's parent marks the current direction, and it is
					// left out so each group comes from a new direction.
					Transform lastDirection = m_availableSpawners.Count > 0 ? m_spawners[m_availableSpawners[0]].transform.parent : null;
					List<Transform> possibleDirections = m_spawnParents.FindAll(a => (a != lastDirection));
					Transform newSetting 	= possibleDirections.GetRandomElement();
					
					SetSpawnersForParent(newSetting);
				}
				else
				{
					SetSpawnersForParent(m_spawnParents[0]);
				}
				
				for (int i = 0; i < m_storedGroupSize; i++)
				{
					// The modulo cycles through the direction's spawners when the group is bigger
					// than the number of spawners.
					int spawnerIndex = m_availableSpawners[i%m_availableSpawners.Count];
					m_spawnPath.Clear();
					m_spawnPath.Add(m_playerStartPosition);
					m_spawnedEnemies.Add(m_spawners[spawnerIndex].Spawn(m_spawnPath));
				}
				
				m_storedGroupSize = 0;
			}
		}
		
		if (IsWaveFinished())
		{
			FinishWave();
		}
	}

	private void StartOneSpawnerWave()
	{
		// The pool is refilled with every direction when it runs empty, so directions are used up
		// before any repeats.
		if (m_directionsAvailableForOneSpawnerWave.Count == 0)
		{
			m_directionsAvailableForOneSpawnerWave.AddRange(m_spawnParents);
		}

		Transform newSetting = m_directionsAvailableForOneSpawnerWave.PopRandomElement();
		SetSpawnersForParent(newSetting);
		
		m_waveState = eWaveState.ONE_SPAWNER;
	}
	
	private void SetSpawnersForParent(Transform parent)
	{
		m_availableSpawners.Clear();
		m_unusedSpawners.Clear();
		
		for (int i = 0; i < m_spawners.Length; i++)
		{
			if (m_spawners[i].transform.parent == parent)
			{
				m_availableSpawners.Add(i);
			}
			else
			{
				m_unusedSpawners.Add(i);
			}
		}
	}

	private void UpdateOneSpawnerWave()
	{
		while (m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			// Enemies whose remaining count is a multiple of 10 may come from any spawner. With 25
			// to spawn, those at counts 20 and 10 spawn anywhere, and all others come from the
			// chosen direction.
			if (m_numOfEnemiesToSpawn % 10 == 0)
			{
				int index = UnityEngine.Random.Range(0, m_spawners.Length);
				SpawnEnemy(index);
			}
			else
			{
				int index = UnityEngine.Random.Range(0, m_availableSpawners.Count);
				SpawnEnemy(m_availableSpawners[index]);
			}
		}
		
		if (IsWaveFinished())
		{
			FinishWave();
		}
	}

	private int GetNumOfEnemiesToSpawnInWave()
	{
		float waveProgress 	= (float)m_wave/m_totalNumWaves;
		// Example: 6 soldiers at wave 2 of 4 gives progress 0.5 and a minimum of (int)4.5 = 4.
		// With 6 alive, that adds 2*5 = 10 enemies. More survivors mean bigger waves.
		int minNumSoldiers = (int)Mathf.Lerp(m_numSoldiers, m_numSoldiers*0.5f, waveProgress);
		int difference 	= Mathf.Max(GetNumSoldiersAlive()-minNumSoldiers, 0);
		return m_numEnemiesPerWave + (difference*5);
	}

	private void StartAllDirectionsWave()
	{
		m_waveState = eWaveState.ALL_DIRECTIONS;
	}

	private void UpdateAllDirectionsWave()
	{
		while (m_numOfEnemiesToSpawn > 0 && Time.time > m_nextSpawnTime)
		{
			// The index persists across waves, so each wave resumes the round-robin over every
			// spawner where the last one stopped.
			SpawnEnemy(m_currentSpawnerIndex);
			
			m_currentSpawnerIndex++;
			
			if (m_currentSpawnerIndex >= m_spawners.Length)
			{
				m_currentSpawnerIndex = 0;
			}
		}
		
		if (IsWaveFinished())
		{
			FinishWave();
		}
	}
	
	private bool IsWaveFinished()
	{
		// Needs both nothing left to spawn and no tracked enemy still active.
		return m_numOfEnemiesToSpawn <= 0 && m_spawnedEnemies.Count == 0;
	}

	private void SpawnEnemy(int spawnerIndex)
	{
		m_spawnPath.Clear();
		m_spawnPath.Add(m_playerStartPosition);
		m_spawnedEnemies.Add(m_spawners[spawnerIndex].Spawn(m_spawnPath));
		IncrementNextSpawnTime();
		m_numOfEnemiesToSpawn--;
	}
	
	private void IncrementNextSpawnTime()
	{
		m_currentSpawnFrequency = m_currentSpawnFrequency+m_frequencyDeltaPerEnemy;
		// Advances from the previous scheduled time rather than Time.time, so the spawn schedule
		// does not drift with frame length.
		m_nextSpawnTime = m_nextSpawnTime+(1/m_currentSpawnFrequency);
	}
	#endregion
}
