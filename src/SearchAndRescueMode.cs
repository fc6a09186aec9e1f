/*
 * Runs the rescue mission. A coroutine start-up spawns the Osprey with an intro message sized to
 * the number of scientists and enables the extraction area. Update waits for the landing, then
 * checks the end conditions: all soldiers dead, everyone in the chopper, or the extraction timer
 * running out. While still playing, it reports civilian deaths, keeps an ordered list of following
 * civilians so each one trails the one before, and refreshes the objective widget. Results use the
 * civilians saved by the extraction logic against the level's civilian count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SearchAndRescueMode : MonoBehaviour
{
	GameModeTimer m_timer;
	GameModeExtractionLogic m_extractionLogic;
	GameState m_gameState;
	OspreyDropOff m_dropOffSetPiece;
	LevelSpec m_levelSpec;
	float m_resultsTimer = 0f;
	bool m_finished = false;
	int m_numCiviliansKilled = 0;
	/// <summary>
	/// Following civilians in the order they joined. The first should follow the player and each
	/// later one the civilian before it.
	/// </summary>
	List< Civilian > m_civilianRescueOrder = new List< Civilian >();
	bool m_helicopterTriggered = false;
	/// <summary>
	/// Forces the follow chain to be rechecked next frame even when the number of followers has not
	/// changed.
	/// </summary>
	bool m_reorderCiviliansNextFrame = false;

	void Awake()
	{
		m_extractionLogic = gameObject.AddComponent< GameModeExtractionLogic >();
		m_gameState = gameObject.AddComponent<GameState>();
	}

	IEnumerator Start()
	{
		while( LocalPlayer.Instance() == null )
			yield return 0;

		LocalPlayer player = LocalPlayer.Instance();
		m_levelSpec = FindObjectOfType( typeof( LevelSpec ) ) as LevelSpec;

		GameObject landingOspreyPrefab = Resources.Load( "IntroOutro/LandingOsprey", typeof( GameObject ) ) as GameObject;
		GameObject osprey = Instantiate( landingOspreyPrefab, player.transform.position, player.transform.rotation ) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren< OspreyDropOff >();

		// The intro message's second argument is true only for the first two plays (counts 0 and
		// 1).
		if( m_levelSpec.m_numCivilians == 1 )
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Rescue_Single"), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage("Find the stranded Scientist and get him back here to be extracted", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
			}
		}
		else
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(string.Format(Localization.instance.Get("TEXT_Intro_Rescue_Multi"), m_levelSpec.m_numCivilians), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage(m_levelSpec.m_numCivilians + " Scientists are stranded in the area, find them and get them back safely", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
			}
		}

		// Polls the first player spawn block each frame until its extraction area exists.
		ExtractionArea extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>();
		while (extractionArea == null)
		{
			yield return 0;
			extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>();
		}

		// Civilians reaching this area are taken to the safe point, unlike in the repair mode.
		extractionArea.m_takeCiviliansToSafePoint = true;

		GameObjectUtils.SetActiveRecursively( extractionArea.gameObject, true );

		ObjectiveWidget.Instance().SetIcon( eMode.RESCUE );
	}

	void Update()
	{
		if( !m_gameState.HasStarted() )
		{
			if( m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded() )
				m_gameState.SetStarted();
			else
				return;
		}

		if( m_finished )
		{
			if( m_resultsTimer < 0f )
			{
				// Without extraction the results load once the timer expires. With extraction they
				// wait until the helicopter has been airborne for more than 2.5 seconds.
				if( !m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f) )
				{
					CurrentMissionResults results = CurrentMissionResults.Instance();
					RescueResults civiliansRescued = new RescueResults( m_extractionLogic.GetCiviliansSaved(), m_levelSpec.m_numCivilians );
					results.MissionFinished( civiliansRescued, m_extractionLogic.IsPlayerExtracted() );
					FlowController.Instance().LoadResultsScreen();
					this.enabled = false;
				}
			}

			m_resultsTimer -= Time.deltaTime;
			return;
		}

		if( LocalSoldierController.Instance().AreAllDeadAndNotRevivable() )
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_All_Soldiers_Killed"), 3f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("ALL YOUR SOLDIERS HAVE BEEN KILLED!", 3f);
			}
			m_finished = true;
			m_resultsTimer = 3f;
		}

		if( m_extractionLogic.IsEveryoneInChopper() )
		{
			m_finished = true;
			m_resultsTimer = 6f;
			m_gameState.SetFinished();
		}

		if( m_timer != null && m_timer.GetTimeToExtraction() < 0f )
		{
			// When the timer has run out, the mission ends unless the player is in the area with
			// extraction already called.
			if( !m_extractionLogic.IsPlayerInArea() || !m_extractionLogic.IsExtractionCalled() )
			{
				m_extractionLogic.OnTimeUp();
				m_finished = true;
				m_resultsTimer = 5f;
			}
		}

		if( !m_finished )
		{
			int numCiviliansTotal = CivilianController.Instance().GetNumCivilians();
			int numCiviliansAlive = CivilianController.Instance().GetNumCiviliansAlive();
			int numCiviliansDead = numCiviliansTotal - numCiviliansAlive;

			int numFollowing = CivilianController.Instance().GetNumFollowingCivilians();

			// A message is shown only when the dead count changes, with a separate message when
			// every civilian is dead.
			if( numCiviliansDead != m_numCiviliansKilled )
			{
				if( numCiviliansTotal == numCiviliansDead )
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_They_Have_All_Been_Killed"), 3f);
					}
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("THEY HAVE ALL BEEN KILLED!", 3f);
					}
				}
				else
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_A_Client_Killed"), 3f);
					}
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("A CLIENT HAS BEEN KILLED!", 3f);
					}
				}

				m_numCiviliansKilled = numCiviliansDead;
			}

			// The list is only rebuilt before extraction is called, and only if the follower count
			// differs or a recheck was requested.
			if( ( numFollowing != m_civilianRescueOrder.Count || m_reorderCiviliansNextFrame ) )
			{
				if( !m_extractionLogic.IsExtractionCalled() )
				{
					for( int i = 0; i < numCiviliansTotal; ++i )
					{
						Civilian civilian = CivilianController.Instance().GetCivilian( i );
						// Dead, inactive or no-longer-following civilians are removed; new
						// followers are appended, which keeps the join order.
						bool civilianIsFollowing = civilian.IsFollowing() && !civilian.IsDead() && civilian.gameObject.activeInHierarchy;
						if( civilianIsFollowing != m_civilianRescueOrder.Contains( civilian ) )
						{
							if( civilianIsFollowing )
								m_civilianRescueOrder.Add( civilian );
							else
								m_civilianRescueOrder.Remove( civilian );
						}
					}

					m_reorderCiviliansNextFrame = false;

					if( m_civilianRescueOrder.Count > 0 )
					{
						Civilian firstFollower = m_civilianRescueOrder[0];
						// A first follower that is not trailing a player and cannot see the local
						// player triggers a recheck next frame.
						if( firstFollower.GetFollowObject().GetComponent< LocalPlayer >() == null )
						{
							if( !firstFollower.CheckForVisiblePlayer( LocalPlayer.Instance().transform ) )
								m_reorderCiviliansNextFrame = true;
						}
					}

					for( int i = 1; i < m_civilianRescueOrder.Count; ++i )
					{
						Civilian currentFollower = m_civilianRescueOrder[i];
						Civilian previousFollower = m_civilianRescueOrder[i-1];

						// Each later follower should trail the previous one. If it doesn't and
						// CheckForVisiblePlayer returns false for that civilian, the chain is
						// checked again next frame.
						if( currentFollower.GetFollowObject() != previousFollower.transform )
						{
							if( !currentFollower.CheckForVisiblePlayer( previousFollower.transform ) )
								m_reorderCiviliansNextFrame = true;
						}
					}
				}
			}
		}

		UpdateObjectiveWidget();
		if( m_timer != null )
		{
			float timeToExtraction = m_timer.GetTimeToExtraction();
			// Fires in the one frame where this frame's delta would take the timer from above 30
			// to 30 or below. For example, 30.01 with a delta of 0.02.
			if( timeToExtraction > 30f && timeToExtraction - Time.deltaTime <= 30f )
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Extraction_In_30_Seconds"), 3f);
				}
				else
				{
					MessageManager2d.Instance().AddPrimaryMessage("Extraction in 30s!", 3f);
				}
			}

			if( timeToExtraction < 30f && !m_helicopterTriggered )
			{
				m_extractionLogic.CallForExtraction( false, false );
			}
		}
	}

	/// <summary>
	/// Starts at -1, which the packed value below can never equal, so the first call always updates
	/// the widget.
	/// </summary>
	int m_lastPrimaryGoalValue = -1;
	void UpdateObjectiveWidget()
	{
		int numFollowing = CivilianController.Instance().GetNumFollowingCivilians();
		int numCiviliansAlive = CivilianController.Instance().GetNumCiviliansAlive();
		// Packs both counts into one number so that a change in either one is detected. For
		// example, 2 following and 5 alive give 5002.
		int primaryValue = ( numFollowing + numCiviliansAlive * 1000 );
		if( primaryValue != m_lastPrimaryGoalValue )
		{
			ObjectiveWidget.Instance().SetPrimaryText( numFollowing.ToString() + "/" + CivilianController.Instance().GetNumCiviliansAlive() );
			m_lastPrimaryGoalValue = primaryValue;

			// Only on a change: compass markers are rebuilt for every civilian not following,
			// including dead ones.
			CompassWidget.Instance().ClearObjectiveLocations();
			for( int i = 0; i < CivilianController.Instance().GetNumCivilians(); ++i )
			{
				Civilian civilian = CivilianController.Instance().GetCivilian( i );
				if( !civilian.IsFollowing() )
					CompassWidget.Instance().AddObjectiveLocation( civilian.transform.position );
			}
		}
	}
}
