/*
 * Runs an escort mission. Start waits for the world grid and local player, spawns a landing
 * aircraft set piece at the player, and builds a waypoint route through every block join to the
 * extraction safe point. It then spawns the escortees at the player and chains them so one leads
 * and the rest follow in line. Update waits until the drop-off has landed, then each frame
 * refreshes the compass and counter, counts dead and saved escortees, rebuilds the chain when that
 * count changes and picks the leader's state from where the player stands. Once every escortee is
 * out of play or the squad is dead, a countdown runs before results are submitted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EscortMode : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this from the level spec before any escortee is spawned.
    /// </summary>
    public int m_numCivilians = 2;
	
	/// <summary>
	/// m_civilians and m_civilianHealth are parallel lists: index i in both refers to the same
	/// spawned escortee, so they must always be appended together.
	/// </summary>
	private List<Escortee> m_civilians = new List<Escortee>(6);
	private List<Health> m_civilianHealth = new List<Health>(6);
	/// <summary>
	/// Compared squared against the player's offset from the leader; a player farther away than
	/// this never pulls the leader forward.
	/// </summary>
	private const float DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD = 20.0f;

	/// <summary>
	/// Once the leader is within this distance of the route's final point, it keeps moving
	/// regardless of where the player is.
	/// </summary>
	private const float DISTANCE_LEADER_AUTO_GO_TO_EXIT = 12.0f;

	private GameObject m_Osprey;
	private OspreyDropOff m_dropOffSetPiece;
	private GameState m_gameState;

	/// <summary>
	/// Replaced by SetFollowingChain when the current leader dies or becomes inactive.
	/// </summary>
	private Escortee m_leaderCivilian;
	/// <summary>
	/// Escortees out of play (dead or inactive) at the last counting pass; a change from this value
	/// triggers a chain rebuild.
	/// </summary>
	private int m_numInactiveCivilians = 0;
	private int m_numSavedCivilians = 0;
	private int m_numDeadCivilians = 0;

	/// <summary>
	/// Built once in Start; its last element is always the extraction safe point, which Update and
	/// UpdateCompassTarget read as the destination.
	/// </summary>
	private List<Vector3> m_path;

	private Health m_playerHealth;
	/// <summary>
	/// Counts down after m_finished is set; the results are submitted on the frame it crosses from
	/// positive to zero or below.
	/// </summary>
	private float m_resultsTimer = 0.0f;
	private bool m_finished = false;

	/// <summary>
	/// Set only after all escortees exist, so Update cannot start the game before the lists are
	/// filled.
	/// </summary>
	private bool m_isReady = false;

	void Awake()
	{
        // Added in Awake rather than Start because Start is a coroutine, and Update queries the
        // state on frames before Start has finished.
        m_gameState = gameObject.AddComponent<GameState>();
	}

	/// <summary>
	/// A coroutine that yields one frame at a time while it waits on other systems, so everything
	/// set here may still be unset during early Update calls.
	/// </summary>
	IEnumerator Start ()
	{
		// The route is built from the grid's block joins, so it must be fully ready first.
		while(WorldGrid.Instance() == null || WorldGrid.Instance().IsReady() == false)
		{
			yield return 0;
		}

		while(LocalPlayer.Instance() == null)
		{
			yield return 0;
		}

        LocalPlayer player = LocalPlayer.Instance();
        m_playerHealth = player.gameObject.GetComponent<Health>();

        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		m_Osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = m_Osprey.GetComponentInChildren<OspreyDropOff>();
        if ( BuildSettings.UseLocalisedStrings() )
        {
            // The second argument is true only while this mode has been played fewer than twice,
            // i.e. on the first or second play.
            m_dropOffSetPiece.SetIntroMessage( Localization.instance.Get( "TEXT_Intro_Escort" ), PlayerData15.Instance().GetNumPlays( eMode.ESCORT ) < 2 );
        }
        else
        {
            m_dropOffSetPiece.SetIntroMessage( "Escort the Soldiers to the bunker", PlayerData15.Instance().GetNumPlays( eMode.ESCORT ) < 2 );
        }

        WorldGrid worldGrid = FindObjectOfType(typeof(WorldGrid)) as WorldGrid;
        m_path = new List<Vector3>(64);
		// For each join, the outer point 2 units past the exit door is added, then a point 2 units
		// back inside it. For a door at (10,0,0) facing (1,0,0) that appends (12,0,0) then
		// (8,0,0). When the straight leg from the previous point to the outer point is blocked, an
		// A* route is spliced in first.
		foreach (BlockJoin block in worldGrid.m_blockJoins)
		{
			Vector3 doorPosition = block.m_blockA.GetWorldSpaceExitPosition(block.m_exitIndexA);			
			Vector3 doorDirection = block.m_blockA.GetExitDirectionVector(block.m_exitIndexA);			
		
			Vector3 nextPos = doorPosition + doorDirection *2.0f;
			// The first leg starts at the player; later legs start from the last point already on
			// the route.
			Vector3 blockEntrance = (m_path.Count > 0 ? m_path[m_path.Count - 1] : player.transform.position);
			Vector3 blockExit = nextPos;

			if(!AIController.Instance().IsLineOfSightClear(blockEntrance, blockExit))
			{
				List<Vector3> intermediatePath = AIController.Instance().AstarRouteBetween(blockEntrance, blockExit, 25);
				if(intermediatePath != null)
				{
					m_path.AddRange(intermediatePath);
				}
				else
				{
					// On failure the outer point is still appended below, so the route keeps a
					// straight leg across the gap.
					Debug.LogError("Failed to generate path between points on escort route. Check waypoint coverage of level around " + block.m_blockA.name, block.m_blockA);
				}
			}
			
			m_path.Add(nextPos);
			m_path.Add(doorPosition - (doorDirection * 2.0f));
		}

		// Only the first escort end block provides the destination.
		ExtractionArea extractionArea = worldGrid.m_escortEndBlocks[0].GetComponentInChildren<ExtractionArea>();
		m_path.Add(extractionArea.m_safePoint.position);

		LevelSpec levelSpec = CurrentMissionSetup.Instance().GetLevelSpec();

		// At least one escortee is forced here so a leader always exists for the generic case.
		m_numCivilians = Mathf.Max(levelSpec.m_numEscortees, 1);

		// specific civilians, but pepper with generic
		GameObject[] escortPrefabs = new GameObject[m_numCivilians];
		// Level-specified prefabs fill the slots in order, and any slots beyond the list reuse its
		// first entry: with 3 escortees and 1 specific prefab, all three use that prefab.
		if(levelSpec.m_specificCivilians != null && levelSpec.m_specificCivilians.Count > 0)
		{
			m_numCivilians = levelSpec.m_numEscortees;

			for(int i = 0; i < m_numCivilians; ++i)
			{
				if(i < levelSpec.m_specificCivilians.Count)
					escortPrefabs[i] = levelSpec.m_specificCivilians[i];
				else
					escortPrefabs[i] = levelSpec.m_specificCivilians[0];
			}
		}
		else
		{
			GameObject escorteePrefab = Resources.Load("Characters/Escortee", typeof(GameObject)) as GameObject;
			for(int i = 0; i < m_numCivilians; ++i)
			{
				escortPrefabs[i] = escorteePrefab;
			}
		}

		// Spawn the clients
        GameObject leaderCivilian = Instantiate(escortPrefabs[0], player.transform.position, player.transform.rotation) as GameObject;
		// The leader is spawned exactly at the player's position; the set piece carries it in the
		// drop-off.
		m_dropOffSetPiece.AddObjectToDropOff(leaderCivilian.gameObject);
        m_leaderCivilian = leaderCivilian.GetComponent<Escortee>();
        Health leaderHealth = leaderCivilian.GetComponent<Health>();
        m_civilians.Add(m_leaderCivilian);
        m_civilianHealth.Add(leaderHealth);

        // The remaining escortees line up behind the player, opposite the direction of the first
        // waypoint, escortee i at i+1 units back: escortee 1 at 2 units, escortee 2 at 3 units.
        Vector3 firstWayPointDirection = (m_path[0] - player.transform.position).normalized;
        for (int i = 1; i < m_numCivilians; ++i)
        {
            GameObject civilianGO = Instantiate(escortPrefabs[i], player.transform.position - (firstWayPointDirection * (i + 1)), player.transform.rotation) as GameObject;
            // Appends the index so each spawned copy has a distinct name.
            civilianGO.name += i;
			m_dropOffSetPiece.AddObjectToDropOff(civilianGO);
            Escortee civilianComponent = civilianGO.GetComponent<Escortee>();
			m_civilians.Add(civilianComponent);
			m_civilianHealth.Add(civilianGO.GetComponent<Health>());
        }
		
		// Wires the initial follow chain: the leader at index 0, each other escortee following the
		// one before it.
		SetFollowingChain();

		InGameMapCamera.Instance().SetMapAllViewable(true);

		EnemyUpdateController.Instance().DisableRespawning();

		m_isReady = true;
        if (ObjectiveWidget.Instance() != null)
        {
            ObjectiveWidget.Instance().SetIcon(eMode.ESCORT);
        }

		// The leader does not set off until the player starts moving, i.e. the squared speed
		// reaches 0.2 (about 0.45 units per second).
		while(m_playerHealth.rigidbody.velocity.sqrMagnitude < 0.2f)
		{
			yield return 0;
		}
		m_leaderCivilian.Lead(m_path);
	}

    /// <summary>
    /// Finds the first escortee in list order that is active and alive and makes it the leader.
    /// Every later escortee that is active and alive then follows the previous one of those. For
    /// the list [A dead, B, C inactive, D], B leads and D follows B. If none qualifies, the
    /// existing chain and leader are left untouched.
    /// </summary>
    void SetFollowingChain()
    {
        int playerIndex = 0;
        for (; playerIndex < m_civilians.Count; ++playerIndex)
        {
            if (m_civilians[playerIndex].gameObject.activeInHierarchy && !m_civilianHealth[playerIndex].IsDead())
                break;
        }

        if (playerIndex == m_civilians.Count)
            return;

        // A promoted leader inherits the old leader's remaining waypoints, or walks to the old
        // leader's position when it has no target, so the route continues from where it stopped.
        if (m_civilians[playerIndex] != m_leaderCivilian)
        {
            Escortee promotedPlayer = m_civilians[playerIndex];
            CharacterSteering leaderCharSteer = m_leaderCivilian.GetComponent<CharacterSteering>();

            if (leaderCharSteer.HasTarget())
            {
                promotedPlayer.Lead(leaderCharSteer.GetWayPointList());
            }
            else
            {
                promotedPlayer.Lead(leaderCharSteer.transform.position);
            }

            m_leaderCivilian = promotedPlayer;
        }

        Escortee lastPlayer = m_civilians[playerIndex];
        // Dead or inactive escortees are skipped, so the chain closes over gaps instead of
        // following a removed body.
        for (int i = playerIndex + 1; i < m_civilians.Count; ++i)
        {
            if (m_civilians[i].gameObject.activeInHierarchy && !m_civilianHealth[i].IsDead())
            {
                m_civilians[i].Follow(lastPlayer.transform);
                lastPlayer = m_civilians[i];
            }
        }
    }

	void Update()
	{
        // Nothing else runs until the game has started, which needs both Start's spawning to be
        // done and the drop-off to have landed.
        if (!m_gameState.HasStarted())
        {
            // Check for dismount
            if (m_isReady && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            else return;
		}

		if (m_finished)
		{
			// True on exactly one frame: with a timer of 0.01 and a delta of 0.016 it fires, and
			// on the next frame the timer is already negative.
			if (m_resultsTimer > 0.0f && (m_resultsTimer - Time.deltaTime) <= 0.0f)
			{
				StatsData.Instance().OnSoldiersEscorted(m_numSavedCivilians);

				CurrentMissionResults results = CurrentMissionResults.Instance();
				
				// Reports saved escortees against the total spawned.
				RescueResults rescueResults = new RescueResults(m_numSavedCivilians, m_numCivilians);
				results.MissionFinished(rescueResults, true);
				
				FlowController.Instance().LoadResultsScreen();
			}
			
			m_resultsTimer -= Time.deltaTime;
			return;
		}

        UpdateCompassTarget();

        if (ObjectiveWidget.Instance() != null)
        {
            // Shows escortees not yet dead over the total, so saved ones still count: with 3
            // escortees and 1 dead it reads "2/3".
            ObjectiveWidget.Instance().SetPrimaryText((m_numCivilians - m_numDeadCivilians) + "/" + m_numCivilians);
        }

        LocalPlayer player = LocalPlayer.Instance();
        m_playerHealth = player.gameObject.GetComponent<Health>();
		// After this check, execution continues through the rest of the frame.
		if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
		{
			if ( BuildSettings.UseLocalisedStrings() )
            {
                MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_You_Are_Dead" ), 3.0f );
            }
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3.0f);
            }
			
			m_finished = true;
			m_resultsTimer = 3.0f;
		}

		// Counting and leader control run only once the drop-off set piece has landed or been
		// deactivated.
		if (m_dropOffSetPiece.gameObject.activeInHierarchy == false || m_dropOffSetPiece.HasLanded())
        {
			// All three counts are rebuilt from scratch on each pass.
			m_numSavedCivilians = 0;
			int inactiveCount = 0;
			int deadCount = 0;
			foreach(Health civilianHealth in m_civilianHealth)
			{
				// Dead and saved (inactive) escortees both count in inactiveCount, the number no longer
				// in play; it is compared against m_numInactiveCivilians.
				if(civilianHealth.IsDead())
				{
					deadCount ++;
					inactiveCount ++;
				}
				else
				{
					if(!civilianHealth.gameObject.activeInHierarchy)
					{
						inactiveCount++;
					}
				}

				// Saved means inactive but not dead; escortees are taken out of the hierarchy when
				// they leave play without dying.
				if(!civilianHealth.gameObject.activeInHierarchy && !civilianHealth.IsDead())
				{
					m_numSavedCivilians++;
				}
			}

			// Only one message appears per change, so several deaths in the same frame produce a
			// single message.
			if(deadCount != m_numDeadCivilians)
			{
				if(m_numCivilians == deadCount)
				{
                    if ( BuildSettings.UseLocalisedStrings() )
                    {
                        MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_All_Clients_Killed" ), 3.0f );
                    }
                    else
                    {
                        MessageManager2d.Instance().AddPrimaryMessage("THE CLIENTS HAVE ALL BEEN KILLED!", 3.0f);
                    }
				}
				else
				{
                    if ( BuildSettings.UseLocalisedStrings() )
                    {
                        MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_A_Client_Killed" ), 3.0f );
                    }
                    else
                    {
                        MessageManager2d.Instance().AddPrimaryMessage("A CLIENT HAS BEEN KILLED!", 3.0f);
                    }
				}

				m_numDeadCivilians = deadCount;
			}

            // Any change in the out-of-play count rebuilds the chain, so a leader that reaches
            // safety is replaced by the next escortee still in play.
            if (m_numInactiveCivilians != inactiveCount)
            {
                SetFollowingChain();
                m_numInactiveCivilians = inactiveCount;
            }

            // All escortees out of play ends the mission; results wait 5 s if anyone was saved,
            // otherwise 3 s.
            if (m_numInactiveCivilians == m_numCivilians)
            {
                m_finished = true;

                m_gameState.SetFinished();
				if(m_numSavedCivilians == m_numCivilians)
				{
					m_resultsTimer = 5.0f;
				}
				else if(m_numSavedCivilians > 0)
				{
					m_resultsTimer = 5.0f;
				}
				else
				{
					m_resultsTimer = 3.0f;
				}
            }
            else
            {
                // -1 means the leader holds position, and any larger value lets it move; 10 forces
                // moving on even during a fight, since the fight check below needs a value under
                // 3.
                float direction = -1.0f;
                CharacterSteering leaderCharSusteering = m_leaderCivilian.GetComponent<CharacterSteering>();

                Vector3 distanceFromExtraction = m_leaderCivilian.transform.position - m_path[m_path.Count - 1];
                float sqrDistFromExtraction = distanceFromExtraction.sqrMagnitude;
				if (sqrDistFromExtraction < DISTANCE_LEADER_AUTO_GO_TO_EXIT*DISTANCE_LEADER_AUTO_GO_TO_EXIT)
				{
					direction = 10.0f;
				}
                else if (leaderCharSusteering.HasTarget())
                {
                    Vector3 playerPosition = m_playerHealth.transform.position;
                    Vector3 leaderPosition = m_leaderCivilian.transform.position;
		    
		            // UpdateCompassTarget veers towards the first point in the waypoints list that is
                    // not currently visible.  We might as well mimic that here so as to behave "naturally".
                    List<Vector3> waypoints = leaderCharSusteering.GetWayPointList();
                    // Uses the first waypoint more than 1 unit from the leader, falling back to
                    // the steering's next waypoint when all are within 1 unit.
                    int targetable = waypoints.FindIndex(a=> (a - leaderPosition).sqrMagnitude > (1.0f*1.0f));
		            Vector3 nextWaypoint;
		            if( targetable == -1 )
                    {
			            nextWaypoint = leaderCharSusteering.GetNextWayPointPosition( );
                    }
		            else
                    {
			            nextWaypoint = waypoints[targetable];
                    }
		
                    Vector3 wayDirection = nextWaypoint - leaderPosition;
                    Vector3 playerDirection = playerPosition - leaderPosition;

                    // A waypoint within about 0.71 units (squared distance 0.5) counts as reached,
                    // so the leader keeps moving.
                    if ( wayDirection.sqrMagnitude <= 0.5f )
                    {
                        direction = 1.0f;
                    }
                    else if (Vector3.Dot(wayDirection, playerDirection) > 0.0f)
                    {
                        if (playerDirection.sqrMagnitude < DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD * DISTANCE_THRESHOLD_LEADER_MOVE_WITH_SQUAD)
                        {
                            direction = Vector3.Dot(wayDirection.normalized, playerDirection);
                        }
                    }
                }

                // Any escortee that has a target counts as a fight for the whole group.
                bool isAnyEscorteeFighting = false;
                foreach(Escortee escortee in m_civilians)
                {
                    if(escortee.GetTarget() != null)
                    {
                        isAnyEscorteeFighting = true;
                    }
                }
                
                Escortee.eState leaderState;
                // While fighting, the leader walks and fights if the player is less than 3 units
                // ahead along the route, or a waypoint is nearly reached.
                if (direction > -1.0f)
                {
                    if (isAnyEscorteeFighting && direction < 3)
                    {
                        leaderState = Escortee.eState.FIGHTING_WALKING;
                    }
                    else
                    {
                        leaderState = Escortee.eState.MOVING_ON;
                    }
                }
                else
                {
                    if(isAnyEscorteeFighting)
                    {
                        leaderState = Escortee.eState.FIGHTING_STILL;
                    }
                    else
                    {
                        leaderState = Escortee.eState.IDLE;
                    }
                }

                m_leaderCivilian.SetState(leaderState);

                foreach (Escortee escortee in m_civilians)
                {
                    if (escortee == m_leaderCivilian)
                        continue;

                    // Escortees within 7 units of the leader copy its state. Farther ones keep
                    // moving to catch up, fighting while walking if they want to fight.
                    if((escortee.transform.position - m_leaderCivilian.transform.position).sqrMagnitude < (7 * 7))
                    {
                        escortee.SetState(leaderState);
                        continue;
                    }

                    Escortee.eState desiredState = escortee.GetDesiredState();
                    if(desiredState == Escortee.eState.FIGHTING_STILL || desiredState == Escortee.eState.FIGHTING_WALKING)
                    {
                        escortee.SetState(Escortee.eState.FIGHTING_WALKING);
                    }
                    else
                    {
                        escortee.SetState(Escortee.eState.MOVING_ON);
                    }

                }
            }
        }

        // Runs every frame once started, including before the drop-off has landed.
        foreach (Escortee escortee in m_civilians)
        {
            if (escortee.gameObject.activeInHierarchy)
            {
                escortee.OptimiseFollowPath();
            }
        }
	}

    /// <summary>
    /// Puts exactly one compass target per frame. If the leader is outside the viewport (with a
    /// 0.05 margin), the target is the leader. Otherwise it walks the leader's waypoints from the
    /// leader and uses the first point where the path leaves the padded viewport. If the path never
    /// leaves it, the target is the last waypoint.
    /// </summary>
    private void UpdateCompassTarget()
    {
        // Update Compass objectives
        CompassWidget.Instance().ClearObjectiveLocations();

        Camera playerCam = InGameCamera.Instance().camera;

        Vector3 leaderPos = m_leaderCivilian.transform.position;

        Vector3 leaderScreenPos = playerCam.WorldToViewportPoint( leaderPos );

        float cx = Mathf.Clamp(leaderScreenPos.x, -0.05f, 1.05f);
        float cy = Mathf.Clamp(leaderScreenPos.y, -0.05f, 1.05f);

        // Clamping changes a coordinate only outside [-0.05, 1.05], so a difference means
        // offscreen: x = 1.2 clamps to 1.05.
        bool isLeaderOffscreen = leaderScreenPos.x != cx || leaderScreenPos.y != cy;

        if (isLeaderOffscreen)
        {
            CompassWidget.Instance().AddObjectiveLocation(leaderPos);
            return;
        }

        CharacterSteering leaderCharSteer = m_leaderCivilian.GetComponent<CharacterSteering>();
        List<Vector3> wayPoints = leaderCharSteer.GetWayPointList();
        
        // With no waypoints, the compass falls back to the route's final point.
        if (wayPoints.Count == 0)
        {
            Debug.LogWarning("Escort leader has no path");
            CompassWidget.Instance().AddObjectiveLocation(m_path[m_path.Count - 1]);
            return;
        }

        if (wayPoints.Count == 1)
        {
            CompassWidget.Instance().AddObjectiveLocation(wayPoints[0]);
            return;
        }

        Vector3 previousWorldPos = leaderPos;
        Vector3 previousScreenPos = leaderScreenPos;

        for (int i = 0; i < wayPoints.Count; ++i)
        {
            Vector3 thisWorldPos = wayPoints[i];
            Vector3 thisScreenPos = playerCam.WorldToViewportPoint( thisWorldPos );

            // A negative z means the waypoint is behind the camera and its viewport projection is
            // invalid, so it is replaced by the point on the segment that lies at the near plane's
            // depth.
            if (thisScreenPos.z < 0)
            {
                Vector3 nearPlanePos = playerCam.transform.position + playerCam.nearClipPlane * playerCam.transform.forward;
                Vector3 normalTowardPoint = previousWorldPos - thisWorldPos;
                Vector3 normalTowardCameraPos = previousWorldPos - nearPlanePos;
                float normalTowardPointDotCamForward = Vector3.Dot(normalTowardPoint, playerCam.transform.forward);
                float normalTowardCamDotCamForward = Vector3.Dot(normalTowardCameraPos, playerCam.transform.forward);
                // The ratio is the fraction of the segment needed to reach near-plane depth: if
                // the previous point is 4 units past the near plane along forward, and the segment
                // drops 6 units in depth, the ratio is 0.667 and the new point lies two thirds of
                // the way along.
                float ratio = normalTowardCamDotCamForward / normalTowardPointDotCamForward;

                Vector3 newWorldPos = previousWorldPos + (-normalTowardPoint * ratio);                

                thisWorldPos = newWorldPos;
                thisScreenPos = playerCam.WorldToViewportPoint( thisWorldPos );
            }

            // NOTE: setting cx and cy actually changes the projection, so we can't use these values to
            // re-project
            cx = Mathf.Clamp(thisScreenPos.x, -0.05f, 1.05f);
            cy = Mathf.Clamp(thisScreenPos.y, -0.05f, 1.05f);

            if (thisScreenPos.x != cx || thisScreenPos.y != cy)
            {
                // Takes the smallest crossing fraction over both axes, so the earliest edge the
                // segment crosses is used. With x going from 0.5 to 1.5, the crossing of 1.05
                // gives 0.55.
                float lerpVal = float.MaxValue;
                if (thisScreenPos.x != cx)
                {
                    float lerpenteredVal = Mathf.InverseLerp(previousScreenPos.x, thisScreenPos.x, cx);

                    lerpVal = Mathf.Min(lerpenteredVal, lerpVal);
                }

                if (thisScreenPos.y != cy)
                {
                    float lerpenteredVal = Mathf.InverseLerp(previousScreenPos.y, thisScreenPos.y, cy);

                    lerpVal = Mathf.Min(lerpenteredVal, lerpVal);
                }

                Vector3 screenPos = Vector3.Lerp(previousScreenPos, thisScreenPos, lerpVal);

                // The interpolated z becomes the depth from the camera, turning the edge crossing
                // back into a world point.
                Vector3 worldPos = playerCam.ViewportToWorldPoint(screenPos);

                CompassWidget.Instance().AddObjectiveLocation(worldPos);

                return;
            }

            previousWorldPos = thisWorldPos;
            previousScreenPos = thisScreenPos;
        }

        CompassWidget.Instance().AddObjectiveLocation(wayPoints[wayPoints.Count - 1]);
    }

	/// <summary>
	/// Escortees that are inactive and alive as of the latest counting pass.
	/// </summary>
	public int GetNumCiviliansSaved()
	{
		return m_numSavedCivilians;
	}
	
	public int GetMaxCivilians()
	{
		return m_numCivilians;
	}

    public Escortee GetLeader() { return m_leaderCivilian; }

	// Display pathing
	public bool logcompass = false;	
	/// <summary>
	/// In the editor, draws the route while this object is selected: a sphere at every point except
	/// the last, and a line between each consecutive pair.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		for (int i = 1; i < m_path.Count; ++i)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(m_path[i - 1], 1.0f);
			Gizmos.DrawLine(m_path[i - 1], m_path[i]);
		}
	}
}
