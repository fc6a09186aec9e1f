/*
 * Runs the repair mission. A coroutine start-up waits for the world, the extraction area and the
 * local player, then spawns the Osprey and the engineer. Each frame, Update first waits for the
 * drop-off to land. It then advances the engineer's state machine, from following the player to
 * moving to an installation, a countdown, repairing, and back to following. It also checks the end
 * conditions and refreshes the HUD. Once finished, it holds for a results delay, and for a
 * helicopter take-off if the player was extracted, before handing the repair counts to the results
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SearchAndRepairMode : MonoBehaviour
{
	/// <summary>
	/// Squared distance, so the engineer only considers installations within 10 units of himself.
	/// </summary>
	const float DISTANCE_FOR_ENGINEER_TO_APPROACH_REPAIRABLE_SQ = 100f;

	/// <summary>
	/// Distance along the hit surface normal at which the engineer is placed, so he stands just
	/// outside the installation's collider rather than inside it.
	/// </summary>
	const float ENGINEER_OFFSET_FROM_REPAIR_COLLIDER = 0.65f;

	/// <summary>
	/// Seconds of repairing it takes for the repair level to rise by 1 in total; Awake turns it
	/// into a per-second increment.
	/// </summary>
	float m_timeToRepairObject = 60f;
	/// <summary>
	/// With 60 seconds this is about 0.0167 per second, and REPAIRING_OBJECT multiplies it by
	/// Time.deltaTime each frame.
	/// </summary>
	float m_repairIncrement;
	/// <summary>
	/// Reused for every cast in UpdateEngineer rather than allocating a new Ray each time.
	/// </summary>
	Ray ray = new Ray();

	/// <summary>
	/// The repair camera's height is interpolated between this and m_maxCameraHeight by the player
	/// camera's zoom scale.
	/// </summary>
	public float m_minCameraHeight = 18f;
	public float m_maxCameraHeight = 40f;
	/// <summary>
	/// Negative, so the repair camera sits on the far side of the installation from the look-at
	/// point, 10 units along that direction.
	/// </summary>
	public float m_cameraDistance = -10f;
	/// <summary>
	/// How far from the installation, towards the player, the repair camera aims.
	/// </summary>
	public float m_lookAtDistance = 3f;
	/// <summary>
	/// Smoothed aim point of the repair camera, carried between frames by UpdateCamera.
	/// </summary>
	Vector3 m_currentLookAt = Vector3.zero;

	GameModeExtractionLogic m_extractionLogic = null;
	GameState m_gameState;
	List< RepairableObject > m_objectsToRepair;
	int m_numRepairedObjects = 0;
	GameObject m_camera;
	PlayerCamera m_playerCamera;
	OspreyDropOff m_dropOffSetPiece;
	bool m_finished = false;
	Health m_playerHealth;
	Health m_engineerHealth;
	Civilian m_engineer;
	/// <summary>
	/// Counts down once m_finished is set; the results screen is not loaded until it goes below
	/// zero.
	/// </summary>
	float m_resultsTimer = 0f;
	bool m_giveFreeSentry = false;
	/// <summary>
	/// Set only at the end of Start, so Update cannot start the game before the engineer and the
	/// list of installations exist.
	/// </summary>
	bool m_isReady = false;
	/// <summary>
	/// ENGINEER_DEAD overrides every other state and is never left.
	/// </summary>
	enum eEngineerState { FOLLOWING_PLAYER, MOVING_TO_OBJECT, UPDATING_FREE_SENTRY, ATTACK_COUNT_DOWN, REPAIRING_OBJECT, ENGINEER_DEAD }
	eEngineerState m_engineerState = eEngineerState.FOLLOWING_PLAYER;
	RepairableObject m_currentObject;
	/// <summary>
	/// Seconds left before the repair begins; set to 9 on reaching the installation.
	/// </summary>
	float m_attackCountDown = 0f;

	void Awake()
	{
		m_extractionLogic = gameObject.AddComponent< GameModeExtractionLogic >();
		m_gameState = gameObject.AddComponent< GameState >();
		// Must follow the assignment of m_timeToRepairObject; changing the time later does not
		// update the increment.
		m_repairIncrement = 1f / m_timeToRepairObject;
		// Bare transform that UpdateCamera positions each frame; InGameCamera is interpolated to
		// it during repairs.
		m_camera = new GameObject( "RepairObjectCamera" );
	}

	IEnumerator Start()
	{
		// yield return 0 waits one frame, so each of these loops polls until its dependency
		// exists.
		while( WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady() )
			yield return 0;

		ExtractionArea extractionArea = FindObjectOfType( typeof( ExtractionArea ) ) as ExtractionArea;
		while( extractionArea == null )
		{
			yield return 0;
			extractionArea = FindObjectOfType( typeof( ExtractionArea ) ) as ExtractionArea;
		}

		// Unlike the rescue mode, this mode turns off taking civilians to the safe point.
		extractionArea.m_takeCiviliansToSafePoint = false;

		GameObjectUtils.SetActiveRecursively( extractionArea.gameObject, true );

		while( LocalPlayer.Instance() == null )
			yield return 0;

		LocalPlayer player = LocalPlayer.Instance();

		m_playerHealth = player.gameObject.GetComponent< Health >();
		m_playerCamera = PlayerCamera.Instance();

		// Installations are gathered once here; any spawned later are not counted in the objective
		// total.
		m_objectsToRepair = new List< RepairableObject >( FindObjectsOfType( typeof( RepairableObject ) ) as RepairableObject[] );

		GameObject landingOspreyPrefab = Resources.Load( "IntroOutro/LandingOsprey", typeof( GameObject ) ) as GameObject;
		GameObject osprey = Instantiate( landingOspreyPrefab, player.transform.position, player.transform.rotation ) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren< OspreyDropOff >();

		// The intro message's second argument is true only for the first three plays (counts 0, 1
		// and 2).
		int numTimesModePlayed = PlayerData15.Instance().GetNumPlays( eMode.REPAIR );
		if( m_objectsToRepair.Count > 1 )
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Repair_Multi"), numTimesModePlayed < 3);
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage("Take the engineer to the Weapon Installations and ensure he gets them fixed", numTimesModePlayed < 3);
			}
		}
		else
		{
			// The free-sentry flag can only be set when there is a single installation and the
			// mode has been played exactly once.
			m_giveFreeSentry = numTimesModePlayed == 1;
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Repair_Single"), numTimesModePlayed < 3);
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage("Take the engineer to the Weapon Installation and ensure he gets it fixed", numTimesModePlayed < 3);
			}
		}

		GameObject civilianPrefab = Resources.Load( "Characters/Engineer", typeof( GameObject ) ) as GameObject;
		GameObject engineerGO = Instantiate( civilianPrefab, player.transform.position, player.transform.rotation ) as GameObject;
		// The engineer is handed to the Osprey drop-off so he arrives with the player, then told
		// to follow the player.
		m_dropOffSetPiece.AddObjectToDropOff( engineerGO );

		m_engineer = engineerGO.GetComponent< Civilian >();
		m_engineer.FollowObject( player.transform );

		m_engineerHealth = engineerGO.GetComponent< Health >();
		CanBeAttackedByEnemy canBeAttacked = engineerGO.GetComponent<CanBeAttackedByEnemy>();
		// Incoming damage to the engineer shrinks with progression: Lerp gives 1.0 at progression
		// 0, 0.75 at 0.5 and 0.5 at 1. Hardcore halves it again, so full progression in hardcore
		// leaves 0.25 of the original scale.
		canBeAttacked.m_damageScale *= Mathf.Lerp(1.0f, 0.5f, InGameProgressionData.Instance().GetNormalisedProgressionLevel());
		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			canBeAttacked.m_damageScale *= 0.5f;
		}

		m_isReady = true;

		InGameMapCamera.Instance().SetMapAllViewable( true );

		if( ObjectiveWidget.Instance() != null )
			ObjectiveWidget.Instance().SetIcon( eMode.REPAIR );

		// Fills the objective counter and compass once before the first Update.
		UpdateHudProgress();
	}

	void Update()
	{
		// Nothing else runs until Start has finished and the Osprey reports it has landed.
		if( !m_gameState.HasStarted() )
		{
			if( m_isReady && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded() )
				m_gameState.SetStarted();
			else
				return;
		}

		if( m_finished )
		{
			if( m_resultsTimer < 0f )
			{
				// Without extraction the results load as soon as the timer expires. With
				// extraction they wait until the helicopter has been airborne for more than 2.5
				// seconds.
				if( !m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f) )
				{
					CurrentMissionResults results = CurrentMissionResults.Instance();
					RepairResults repairsMade = new RepairResults( m_numRepairedObjects, m_objectsToRepair.Count );
					results.MissionFinished( repairsMade, m_extractionLogic.IsPlayerExtracted() );
					FlowController.Instance().LoadResultsScreen();
					this.enabled = false;
				}
			}

			m_resultsTimer -= Time.deltaTime;
			return;
		}

		// Runs before the end checks, so an engineer who died this frame is already in
		// ENGINEER_DEAD when the HUD is refreshed.
		UpdateEngineer();

		if( LocalSoldierController.Instance().AreAllDeadAndNotRevivable() )
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_You_Are_Dead"), 3f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3f);
			}
			m_finished = true;
			m_resultsTimer = 3f;
		}

		if( m_engineerHealth && m_engineerHealth.IsDead() )
		{
			// With at least one installation fixed, the mission is not ended on the engineer's
			// death; the player can still finish it by extracting.
			if (m_numRepairedObjects > 0)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Engineer_Dead_Get_Out"), 3f);
				}
				else
				{
					MessageManager2d.Instance().AddPrimaryMessage("THE ENGINEER IS DEAD! GET OUT OF THERE!", 3f);
				}
			}
			else
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_Engineer_Dead" ), 3f );
				}
				else
				{
					MessageManager2d.Instance().AddPrimaryMessage( "THE ENGINEER IS DEAD!", 3f );
				}
				m_finished = true;
				m_resultsTimer = 3f;
			}
		}

		// Extraction gives the longest results delay, 7 seconds, and marks the game state
		// finished.
		if( m_extractionLogic.IsPlayerExtracted() )
		{
			m_finished = true;
			m_resultsTimer = 7f;
			m_gameState.SetFinished();
		}

		UpdateHudProgress();
		m_engineer.OptimiseFollowPath();
	}

	/// <summary>
	/// Rebuilds the compass markers from scratch each call: every unrepaired installation while the
	/// engineer is alive, and none once he is dead.
	/// </summary>
	void UpdateHudProgress()
	{
		if( ObjectiveWidget.Instance() != null )
		{
			ObjectiveWidget.Instance().SetPrimaryText( m_numRepairedObjects + "/" + m_objectsToRepair.Count );
		}

		CompassWidget.Instance().ClearObjectiveLocations();
		if( m_engineerState != eEngineerState.ENGINEER_DEAD )
		{
			foreach( RepairableObject obj in m_objectsToRepair )
			{
				if( !obj.IsRepaired() )
					CompassWidget.Instance().AddObjectiveLocation( obj.transform.position );
			}
		}
	}

	/// <summary>
	/// Each frame it first detects the engineer's death, which moves the game camera back to the
	/// player camera. It then handles one state.
	/// </summary>
	void UpdateEngineer()
	{
		if( m_engineerState != eEngineerState.ENGINEER_DEAD )
		{
			if( m_engineerHealth.IsDead() )
			{
				if( InGameCamera.Instance().GetTarget() != m_playerCamera.gameObject )
					InGameCamera.Instance().InterpToNewTarget( m_playerCamera.gameObject, 1f );

				m_engineerState = eEngineerState.ENGINEER_DEAD;
			}
		}

		if( m_engineerState == eEngineerState.FOLLOWING_PLAYER )
		{
			Transform followObject = m_engineer.GetFollowObject();
			// Re-targets the engineer at the current local player when the one he was following is
			// gone or dead.
			if( followObject == null || followObject.GetComponent<LocalPlayer>().GetSoldierData().IsDead() )
			{
				Debug.LogWarning("Player dead - following new player");
				m_engineer.FollowObject( LocalPlayer.Instance().transform );
			}

			Vector3 engineerPosition = m_engineer.transform.position;
			foreach( RepairableObject obj in m_objectsToRepair )
			{
				Vector3 d = obj.transform.position - engineerPosition;
				// A candidate must be unrepaired and within range, and the engineer must not be
				// overlapping solid geometry within a 1-unit radius.
				if( !obj.IsRepaired() && ( d ).sqrMagnitude < DISTANCE_FOR_ENGINEER_TO_APPROACH_REPAIRABLE_SQ && !Physics.CheckSphere( engineerPosition, 1f, LayerManager.m_solidWorldLayers ) )
				{
					ray.origin = engineerPosition;
					ray.direction = d;
					// Ray normalises its direction, so this dot product is the length of d and the
					// casts stop at the installation's pivot. For example, d = (6, 0, 8) gives
					// direction (0.6, 0, 0.8) and length 10.
					float rayLength = Vector3.Dot( d, ray.direction );
					RaycastHit hit;
					// The 0.5-radius sphere cast must be clear, or blocked only by a child of this
					// installation. The thin raycast must then actually hit a child of the
					// installation to give a surface point.
					if( !Physics.SphereCast( ray, 0.5f, out hit, rayLength, LayerManager.m_solidWorldLayers ) || ( hit.transform.parent != null && hit.transform.parent.gameObject == obj.gameObject ) )
					{
						if( Physics.Raycast( ray, out hit, rayLength, LayerManager.m_solidWorldLayers ) && hit.transform.parent != null && hit.transform.parent.gameObject == obj.gameObject )
						{
							// The engineer's target is the hit point pushed out along the surface
							// normal.
							m_engineer.FixObject( obj.transform, hit.point + hit.normal * ENGINEER_OFFSET_FROM_REPAIR_COLLIDER );

							// The loop does not stop at a match, so if several installations
							// qualify in one frame, the last one becomes the current object.
							m_currentObject = obj;
							if (BuildSettings.UseLocalisedStrings())
							{
								HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Protect_Engineer"), 0.5f);
							}
							else
							{
								HintBar.Instance().ShowHelp("Here's the weapon installation. Protect the engineer.", 0.5f);
							}

							ViewObjectCamera.Instance().ViewObject( obj.gameObject );

							if( m_giveFreeSentry )
							{
								Debug.LogError("DEV: deprecated", this.gameObject);
							}
							m_engineerState = eEngineerState.MOVING_TO_OBJECT;
						}
					}
				}
			}
		}
		else if( m_engineerState == eEngineerState.MOVING_TO_OBJECT )
		{
			Vector3 d = m_currentObject.transform.position - m_engineer.transform.position;
			// Squared distance 16, so the countdown begins once the engineer is within 4 units of
			// the installation's position.
			if( d.sqrMagnitude < 16f )
			{
				m_engineerState = eEngineerState.ATTACK_COUNT_DOWN;
				m_attackCountDown = 9f;
			}
		}
		else if( m_engineerState == eEngineerState.ATTACK_COUNT_DOWN )
		{
			m_attackCountDown -= Time.deltaTime;
			if( m_attackCountDown < 0f )
			{
				m_engineerState = eEngineerState.REPAIRING_OBJECT;
				InGameMusicDirector.Instance().ForceHighIntensity();
			}
			else
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					// The message is re-added every frame with a 1-second duration. CeilToInt
					// rounds the time left up, so 8.3 seconds shows as 9.
					MessageManager2d.Instance().AddPrimaryMessage( string.Format(Localization.instance.Get("TEXT_Hud_Msg_Attack_In_X_Seconds"), Mathf.CeilToInt(m_attackCountDown) ), 1f);
				}
				else
				{
					MessageManager2d.Instance().AddPrimaryMessage( "Attack in " + Mathf.CeilToInt( m_attackCountDown ) + " Seconds", 1f );
				}
				if (BuildSettings.UseLocalisedStrings())
				{
					MessageManager2d.Instance().AddSecondaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Protect_The_Engineer"), 1f);
				}
				else
				{
					MessageManager2d.Instance().AddSecondaryMessage("Protect the Engineer", 1f);
				}
			}
		}
		else if( m_engineerState == eEngineerState.REPAIRING_OBJECT )
		{
			// Switches to the repair camera only if it is not already the target, the left mouse
			// button is not held, and the player is within 20 units (squared 400). The first
			// UpdateCamera call snaps the look-at so the interpolation does not start from a stale
			// point.
			if( InGameCamera.Instance().GetTarget() != m_camera && !Input.GetMouseButton( 0 ) )
			{
				if( ( m_playerHealth.transform.position - m_currentObject.transform.position ).sqrMagnitude < 400f )
				{
					UpdateCamera( true );
					InGameCamera.Instance().InterpToNewTarget( m_camera, 1f );
				}
			}

			UpdateCamera( false );

			// The level is sampled before and after Repair so a quarter-boundary crossing can be
			// detected below.
			float repairLevelStart = m_currentObject.GetRepairLevel();
			m_currentObject.Repair( m_repairIncrement * Time.deltaTime );
			if( m_currentObject.IsRepaired() )
			{
				m_engineerState = eEngineerState.FOLLOWING_PLAYER;
				m_engineer.FollowObject( m_playerHealth.transform );
				m_currentObject = null;

				m_numRepairedObjects++;

				InGameCamera.Instance().InterpToNewTarget( m_playerCamera.gameObject, 1f );

				// Equality with the list count means every gathered installation has been fixed.
				if( m_numRepairedObjects == m_objectsToRepair.Count )
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_All_Repaired"), 6f);
					}
					else
					{
						HintBar.Instance().ShowHelp("Well done! That's all of them. The Chopper will be waiting for you.", 6f);
					}
				}
				else
				{
					int repairsLeft = m_objectsToRepair.Count - m_numRepairedObjects;
					if (BuildSettings.UseLocalisedStrings())
					{
						HintBar.Instance().ShowHelp(string.Format(Localization.instance.Get("TEXT_Repair_More"), repairsLeft), 6f);
					}
					else
					{
						HintBar.Instance().ShowHelp("Excellent! There's " + repairsLeft + " more left to repair.", 6f);
					}
				}

				StatsData.Instance().OnWeaponsInstallationFixed();
			}
			else
			{
				float repairLevelEnd = m_currentObject.GetRepairLevel();
				float stride = 0.25f;

				// The engineer is moved each time the repair level crosses a multiple of 0.25. For
				// example, 0.24 to 0.26 gives floors 0 and 1.
				if( Mathf.FloorToInt( repairLevelEnd / stride ) != Mathf.FloorToInt( repairLevelStart / stride ) )
				{
					Vector3 p = m_currentObject.transform.position;
					Vector3 d = p - m_engineer.transform.position;
					// Rotating the engineer's offset 90° about the vertical axis picks a new side
					// of the installation. The ray then starts two offsets out and runs back
					// towards the installation's position.
					d = Quaternion.Euler( 0f, 90f, 0f ) * d;

					ray.origin = p + d * 2f;
					ray.direction = -d;

					RaycastHit hit;
					Collider objectCollider = m_currentObject.GetComponentInChildren< Collider >();

					// Tests only the first child collider found. On a miss the engineer keeps his
					// current spot.
					bool hitObject = objectCollider.Raycast( ray, out hit, d.magnitude * 2f );
					if( hitObject )
					{
						m_engineer.FixObject( m_currentObject.transform, hit.point + hit.normal * ENGINEER_OFFSET_FROM_REPAIR_COLLIDER );
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps the dedicated camera framing both the installation and the player. It aims 3 units
	/// from the installation towards the player and sits on the opposite side. Snap jumps straight
	/// to the new aim point; otherwise it eases towards it.
	/// </summary>
	void UpdateCamera( bool snap )
	{
		Transform player = LocalPlayer.Instance().transform;
		Vector3 playerPosition = player.position;
		Vector3 objectPosition = m_currentObject.transform.position;
		float absLerpT;
		Vector3 lookAt = objectPosition + ( playerPosition - objectPosition ).normalized * m_lookAtDistance;
		if( snap )
		{
			m_currentLookAt = lookAt;
			absLerpT = 1f;
		}
		else
		{
			float distanceToNewLookAt = ( playerPosition - m_currentLookAt ).magnitude;
			// The easing speed scales with the player's distance from the current aim point. At 3
			// units or less it is 0. At 6.5 units it is 0.375 × deltaTime. From 10 units up it is
			// 0.75 × deltaTime.
			float distanceLerpT = Mathf.InverseLerp( 3f, 10f, distanceToNewLookAt );
			absLerpT = Mathf.Lerp( 0f, 0.75f, distanceLerpT ) * Time.deltaTime;
		}

		m_currentLookAt = Vector3.Lerp( m_currentLookAt, lookAt, absLerpT );

		Vector3 d = m_currentLookAt - objectPosition;
		d.Normalize();
		// Example: installation at the origin and player at (10, 0, 0) give an aim point of (3, 0,
		// 0) and a camera at (-10, y, 0). y is then replaced, for instance 29 at zoom scale 0.5.
		Vector3 cameraPosition = objectPosition + d * m_cameraDistance;
		cameraPosition.y = Mathf.Lerp( m_minCameraHeight, m_maxCameraHeight, m_playerCamera.GetZoomScale() );

		m_camera.transform.position = cameraPosition;
		m_camera.transform.rotation = Quaternion.LookRotation( m_currentLookAt - m_camera.transform.position );
	}

	public int GetObjectsRepaired() { return m_numRepairedObjects; }
}
