/*
 * Runs the boss-fight mission as a state machine that Update advances once per frame. Start waits
 * for the local player and the message manager. It then sets up the landing osprey, spawners,
 * boss, ammo pickups and office door, sets INTRO and starts ShowIntroMessage, which moves the
 * state to SHOWING_INTRO_TEXT after 4 seconds. Update then steps through landing, fighting, the
 * boss going down, the credits and the mission result. A player-death check runs before the
 * states, and UpdateAmmo runs after them. During FIGHTING, UpdateBoss ramps the boss's damage
 * scale, alternates it between retreating and attacking, and calls UpdateSpawners to send pairs of
 * enemies toward the player.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BossMode : MonoBehaviour 
{
    /// <summary>
    /// Start copies these objects' positions into m_bossSafePoints once, so moving the objects
    /// later does not change the retreat targets.
    /// </summary>
    public GameObject[] m_bossSafePointGO;
    private Vector3[] m_bossSafePoints;

    public GameObject m_spawnTarget;

    private AmmoPickup[] m_ammoPickups;
    
    private OspreyDropOff m_dropOffSetPiece;
	private ExtractionArea m_extractionArea;    
    private GameState m_gameState;
    private LocalPlayer m_player;
    private Health m_playerHealth;
    private PlayerGunManager m_gunManager;
    private CreditsManager m_credits;

    /// <summary>
    /// Enemies spawned by UpdateSpawners. Entries that become null or inactive are pruned at the
    /// start of each UpdateSpawners call, so Count is the live total checked against the cap.
    /// </summary>
    private List<GameObject> m_spawnedEnemies = new List<GameObject>(32);
    private SoldierEnemy m_boss;
    private Health m_bossHealth;
    private CanBeShotByPlayer m_bossCanBeShot;
    /// <summary>
    /// Boss damage scale read in Start. UpdateBoss always lerps from this base value, not from the
    /// current one, so the ramp never compounds.
    /// </summary>
    private float m_bossStartDamageScale;
    private EnemySpawner[] m_spawners;
    /// <summary>
    /// For each spawner, a point 3 units ahead of it along its facing direction. Start fills it at
    /// the same index as m_spawners.
    /// </summary>
    private Vector3[] m_spawnerWayPoints;
    /// <summary>
    /// Seconds left in the current boss phase. Starting at 5 with RETREATING, the boss retreats for
    /// 5 seconds, attacks for 5, retreats for 10, attacks for 5, and so on.
    /// </summary>
    private float m_bossStateTime = 5;
    private eBossState m_bossState = eBossState.RETREATING;
    private List<Vector3> m_spawnPath = new List<Vector3>(2);
    private SlidingDoor m_officeDoor;

    private eModeState m_state;
    private float m_timeFighting;
    /// <summary>
    /// Index of the second spawner used in each spawn pass. It can equal m_spawners.Length at the
    /// end of a pass and is wrapped to 0 during the next pass.
    /// </summary>
    private int m_nextSpawnerIndex;
    /// <summary>
    /// Large enough that no enemy spawns until landing sets it to 5 seconds.
    /// </summary>
    private float m_spawnEnemyTimer = 100000f;
    private float m_stateTime;

    enum eBossState
    {
        ATTACKING,
        RETREATING
    }

    enum eModeState
    {
        INTRO,
        SHOWING_INTRO_TEXT,
        LANDING,
        FIGHTING,
        WAIT_FOR_MISSION_SUCCESSFULL,
        FINISH_THIS_OFF,        
        MISSION_SUCCESSFULL,
        PLAYER_DEAD      
    }
	
	void Awake() 
    {
	}

	/// <summary>
	/// This is a coroutine that yields each frame until the player and the message manager exist,
	/// so Update can run before the fields below are set. That is why Update and UpdateAmmo
	/// null-check m_playerHealth, m_boss and m_gunManager.
	/// </summary>
	IEnumerator Start()
    {
        if (GameData.Instance() == null)
        {
            GameObject gameDataPrefab = Resources.Load("GameData", typeof(GameObject)) as GameObject;
            Instantiate(gameDataPrefab);
        }

        while (LocalPlayer.Instance() == null || MessageManager2d.Instance() == null)
            yield return 0;

        m_player = LocalPlayer.Instance();        
        m_gunManager = m_player.gameObject.GetComponent<PlayerGunManager>();
        m_playerHealth = m_player.gameObject.GetComponent<Health>();

        Hints hints = m_player.gameObject.GetComponent<Hints>();
        hints.enabled = false;

        // create osprey that will land and drop-off player
        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
        GameObject osprey = Instantiate(landingOspreyPrefab, m_player.transform.position, m_player.transform.rotation) as GameObject;
        m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
        // Registers the player with the set piece. LANDING later polls HasLanded before starting
        // the fight.
        m_dropOffSetPiece.AddObjectToDropOff(m_player.gameObject);


        m_gameState = this.gameObject.AddComponent<GameState>();

		m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
        m_extractionArea.m_takeCiviliansToSafePoint = true;
        GameObjectUtils.SetActiveRecursively(m_extractionArea.gameObject, false);

        // unlock the map by beginning showing it to the player
        InGameMapCamera.Instance().SetMapAllViewable(true);

        // don't want any enemies respawning in this mode
        //
        EnemyUpdateController.Instance().DisableRespawning();

        m_spawners = WorldGrid.Instance().GetComponentsInChildren<EnemySpawner>();
        m_spawnerWayPoints = new Vector3[m_spawners.Length];
        for (int i = 0; i < m_spawners.Length; i++)
        {
            EnemySpawner spawner = m_spawners[i];
            // set a way point close to the spawner in the direction the spawner is facing
            m_spawnerWayPoints[i] = spawner.transform.position + spawner.GetDirection() * 3;
        }

        // boss will be the only one active at start
        m_boss = FindObjectOfType(typeof(SoldierEnemy)) as SoldierEnemy;
        m_bossHealth = m_boss.gameObject.GetComponent<Health>();
        m_bossCanBeShot = m_boss.gameObject.GetComponent<CanBeShotByPlayer>();        
        m_bossStartDamageScale = m_bossCanBeShot.m_damageScale;
        DeathBehaviour bossDeath = m_boss.gameObject.GetComponentInChildren<DeathBehaviour>();
        bossDeath.m_disableWhenKilled = false;
        m_bossSafePoints = new Vector3[m_bossSafePointGO.Length];
        for (int i = 0; i < m_bossSafePointGO.Length; i++)
        {
            m_bossSafePoints[i] = m_bossSafePointGO[i].transform.position;
        }

        // Pickups are children of this object and all start inactive. UpdateAmmo reactivates one
        // at a time when the player runs out of ammo.
        m_ammoPickups = this.gameObject.GetComponentsInChildren<AmmoPickup>();
        foreach (AmmoPickup pickup in m_ammoPickups)
        {
            GameObjectUtils.SetActiveRecursively(pickup.gameObject, false);
        }

        m_officeDoor = WorldGrid.Instance().GetComponentInChildren<SlidingDoor>();
        m_officeDoor.enabled = false;
        m_credits = FindObjectOfType(typeof(CreditsManager)) as CreditsManager;

        m_state = eModeState.INTRO;
        // ShowIntroMessage moves the state on from INTRO after 4 seconds, and until then Update
        // keeps the boss patrolling.
        StartCoroutine(ShowIntroMessage());
	}

    IEnumerator ShowIntroMessage()
    {
        yield return new WaitForSeconds (4f);
        HudHelpPopUp.Instance().ShowMessage("Change of plan, we've located Subject 88. Take him out!", true);

        m_state = eModeState.SHOWING_INTRO_TEXT;
    }

	void Update () 
    {
	    // Checked before the state branches on every frame, so death overrides whichever state is
	    // active. The state test stops the message and timestamp from being reset each frame.
	    if (m_playerHealth!= null && m_playerHealth.IsDead() && m_state != eModeState.PLAYER_DEAD)
        {
            MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3f);
            m_stateTime = Time.time;
            m_state = eModeState.PLAYER_DEAD;
        }

        if (m_state == eModeState.INTRO)
        {
            // Covers frames that run before Start has found the boss.
            if (m_boss != null)
            {
                m_boss.ForcePatrole();                
            }
        }
        else if (m_state == eModeState.SHOWING_INTRO_TEXT)
        {
            // Waits for the popup shown by ShowIntroMessage to close before moving on.
            if (HudHelpPopUp.Instance().IsShowing())
            {
                // do nothing wait until text has been shown
            }
            else
            {
                m_state = eModeState.LANDING;
            }
            m_boss.ForcePatrole();
        }
        else if (m_state == eModeState.LANDING)
        {
            m_boss.ForcePatrole();
            // SetStarted and the 5-second spawn timer are applied once, on the first frame that
            // HasLanded returns true.
            if (!m_gameState.HasStarted() && m_dropOffSetPiece != null)
            {
                // wait for the player to land and then start the mission
                if (m_dropOffSetPiece.HasLanded())
                {
                    m_gameState.SetStarted();
                    m_state = eModeState.FIGHTING;
                    m_spawnEnemyTimer = 5.0f;
                }
            }
        }
        else if (m_state == eModeState.FIGHTING)
        {
            // wait for boss to be killed and go off
            if (m_bossHealth.IsDead() && !m_boss.gameObject.activeInHierarchy)
            {
                MusicManager.Instance().OnExtractionCalled();
                m_state = eModeState.WAIT_FOR_MISSION_SUCCESSFULL;
                m_stateTime = Time.time;
            }
            else
            {
                UpdateBoss();
            }
        }
        else if (m_state == eModeState.WAIT_FOR_MISSION_SUCCESSFULL)
        {   
            // wait for state time to show message
            if (Time.time - m_stateTime > 3.0f)
            {
                HudHelpPopUp.Instance().ShowMessage("Well done! Subject 88 has been neutralized!", true);            
                // Enables the door that Start disabled and points the view camera at it.
                m_officeDoor.enabled = true;
                ViewObjectCamera.Instance().ViewObject(m_officeDoor.gameObject);
                m_state = eModeState.FINISH_THIS_OFF;
                Achievements.UnlockAchievement(Achievements.eAcheivement.HERO, false);
            }
        }
        else if (m_state == eModeState.FINISH_THIS_OFF)
        {            
            // wait for the credits to finish
            if (m_credits.IsFinished())
            {
                HudHelpPopUp.Instance().ShowMessage("Congratulations, you've done it! Let's carry on and clean this mess up.", true);            
                m_stateTime = Time.time;
                m_state = eModeState.MISSION_SUCCESSFULL;
            }
        }
        else if (m_state == eModeState.MISSION_SUCCESSFULL)
        {
            // wait for text to finish showing
            if(!HudHelpPopUp.Instance().IsShowing())
            {
                // Once the final popup has closed, this records the boss mission as successful,
                // adds 20000 to the player's earned money and loads StoryScreens.
                GameData.GetMissionData().OnBossMissionSuccessfull();
                GameData.GetPlayerData().AddEarntMoney(20000);
                LoadScene.Instance().LoadLevel ("StoryScreens");
            }
        }
        else if (m_state == eModeState.PLAYER_DEAD)
        {
            // Restarts the mission once more than 3 seconds have passed since the death was
            // detected.
            if (Time.time - m_stateTime > 3.0f)
            {
                GameData.GetMissionData().RestartMission();
            }
        }

        // Runs in every state, including before Start has finished, which is why UpdateAmmo
        // null-checks m_gunManager.
        UpdateAmmo();	
	}

    /// <summary>
    /// Acts only when the gun manager reports no ammo and no pickup is active. It then activates
    /// the first pickup whose viewport position falls outside 0..1 on x or y, so the pickup appears
    /// off screen. If every pickup is on screen, none is activated and the check repeats next
    /// frame.
    /// </summary>
    private void UpdateAmmo()
    {
        if (m_gunManager != null && !m_gunManager.HasAmmo())
        {
            Debug.Log("Has no ammo");
            for (int i = 0; i < m_ammoPickups.Length; i++)
            {
                if (m_ammoPickups[i].gameObject.activeInHierarchy)
                {
                    return; // already an extra pickup active so wait until that is picked up or destroyed
                }
            }

            Debug.Log("ammo isn't available");
            // no more active ammopickups - need to spawn another when not looking
            // loop through them and spawn one that's off screen
            for (int i = 0; i < m_ammoPickups.Length; i++)
            {
                // Viewport coordinates run from 0 to 1 across the main camera's view, so for
                // example x = 1.2 is past the right edge.
                Vector3 viewPos = Camera.main.WorldToViewportPoint(m_ammoPickups[i].transform.position);
                if (viewPos.x < 0 || viewPos.x > 1 || viewPos.y < 0 || viewPos.y > 1)
                {
					GameObjectUtils.SetActiveRecursively(m_ammoPickups[i].gameObject, true);
                    return;
                }
            }

            Debug.Log("ammo isn't available");
        }	
    }

    private void UpdateBoss()
    {
        // boss gets more damage the longer he's fought
        m_timeFighting += Time.deltaTime;
        // Scales from half to double the base over the first 120 seconds of fighting: 0.5x at 0 s,
        // 1.25x at 60 s, and 2x from 120 s on.
        m_bossCanBeShot.m_damageScale = Mathf.Lerp(m_bossStartDamageScale*0.5f, m_bossStartDamageScale*2, Mathf.Min(1, m_timeFighting/120.0f));

        m_bossStateTime -= Time.deltaTime;
        // Phases swap once the timer drops below zero. The new duration replaces the timer rather
        // than being added to the overshoot.
        if (m_bossStateTime < 0)
        {
            if (m_bossState == eBossState.ATTACKING)
            {
                m_bossState = eBossState.RETREATING;
                m_bossStateTime = 10;
            }
            else
            {
                m_bossState = eBossState.ATTACKING;
                m_bossStateTime = 5;
            }
        }

        if (m_bossState == eBossState.RETREATING)
        {

            Vector3 playerPos = m_player.transform.position;

            // find furthest away way-point and head towards it
            float furthest = 0;
            int furthestIndex = -1;
            // Squared distances keep the same ordering as real distances without a square root,
            // and the strictly-greater test keeps the earlier point on a tie.
            for (int i = 0; i < m_bossSafePoints.Length; i++)
            {                
                float dist = (playerPos - m_bossSafePoints[i]).sqrMagnitude;
                if (dist > furthest)
                {
                    furthest = dist;
                    furthestIndex = i;
                }
            }
            // seek furthest point
            m_boss.GetToPoint(m_bossSafePoints[furthestIndex]);            
        }
        else
        {
            // LookForEnemy is given the player's position only while the boss is not already
            // attacking.
            if (!m_boss.IsAttacking())
            {
                m_boss.LookForEnemy (m_player.transform.position);
            }
            
        }

        // Spawning happens only from here, so no enemies spawn outside FIGHTING.
        UpdateSpawners();
    }

    private void UpdateSpawners()
    {
        // remove inactive enemies from the list
        for (int i = m_spawnedEnemies.Count - 1; i >= 0; i--)
        {
            if (m_spawnedEnemies[i] == null || !m_spawnedEnemies[i].activeInHierarchy)
            {
                m_spawnedEnemies.RemoveAt(i);
            }
        }

        // don't allow too many enemies in the level
        int maxEnemiesAllowed = (int)(Mathf.Lerp(10, 2, m_bossHealth.GetHealth()));
        
        m_spawnEnemyTimer -= Time.deltaTime;
        // Spawns when under the cap and the timer has run out, or regardless of the cap once the
        // timer is more than 10 seconds overdue. Either way the timer is then reset to 2 seconds.
        if ((m_spawnedEnemies.Count < maxEnemiesAllowed && m_spawnEnemyTimer < 0) ||
            m_spawnEnemyTimer < -10)
        {
            Vector3 playerPos = m_player.transform.position;
            // Only spawners within 100 units of the player (10000 squared) can be chosen as the
            // closest one.
            float minDistSqr = 10000f;            
            EnemySpawner spawner = null;
            int spawnerIndex = -1;

            for (int i = 0; i < m_spawners.Length; i++)
            {
                float thisDist = (playerPos - m_spawners[i].transform.position).sqrMagnitude;
                if (thisDist < minDistSqr)
                {
                    spawner = m_spawners[i];
                    spawnerIndex = i;
                    minDistSqr = thisDist;                    
                }
            }

            // Each spawned enemy follows this path: its spawner's way point, then m_spawnTarget,
            // then where the player stood at spawn time. The same list is cleared and refilled for
            // the second spawn.
            m_spawnPath.Clear();
            m_spawnPath.Add(m_spawnerWayPoints[spawnerIndex]);
            m_spawnPath.Add(m_spawnTarget.transform.position);
            m_spawnPath.Add(playerPos);

            m_spawnedEnemies.Add(spawner.Spawn(m_spawnPath));

            if (m_nextSpawnerIndex == spawnerIndex)
            {
                // first spawner is closest make sure second spawner is the one after so the enemies come from different directions
                m_nextSpawnerIndex++;
            }
            // The wrap covers both the increment just above and the increment left over from the
            // previous pass.
            if (m_nextSpawnerIndex >= m_spawners.Length)
            {
                m_nextSpawnerIndex = 0;
            }

            m_spawnPath.Clear();
            m_spawnPath.Add(m_spawnerWayPoints[m_nextSpawnerIndex]);
            m_spawnPath.Add(m_spawnTarget.transform.position);
            m_spawnPath.Add(playerPos);

            // also spawn enemies from next spawner in list

            m_spawnedEnemies.Add(m_spawners[m_nextSpawnerIndex].Spawn(m_spawnPath));
            // Advances so that the next pass starts from the following spawner.
            m_nextSpawnerIndex++;

            m_spawnEnemyTimer = 2.0f;
        }
    }
}
