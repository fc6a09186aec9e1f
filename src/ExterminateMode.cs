/*
 * Runs an extermination mission. Awake adds the extraction logic and game state, and Start spawns
 * the landing aircraft at the player with an intro chosen by pod count. Update waits for the
 * landing, then keeps the pod counter and compass in step with the remaining pods. It ends the
 * mission on squad death, player extraction or timer expiry. After a countdown it submits results
 * once the player is either not extracted or the helicopter has been gone over 2.5 s. The
 * timer-driven branches run only when m_timer is non-null.
 */
using UnityEngine;
using System.Collections;


public class ExterminateMode : MonoBehaviour
{
    private const float TARGET_PERCENTAGE = 0.1f;
    private const float SUCCESS_TARGET_PERCENTAGE = 0.3f;
    private GameModeTimer m_timer;
    private GameModeExtractionLogic m_extractionLogic;
    private GameState m_gameState;
    private OspreyDropOff m_dropOffSetPiece;
    private ZomPodController m_zomPodController;
    /// <summary>
    /// Results are considered only once this drops below zero.
    /// </summary>
    private float m_resultsTimer = 0;
    private bool m_finished = false;
    /// <summary>
    /// Preset to true when the level starts with 7 or fewer pods, so the "5 left" message is
    /// skipped on small levels.
    /// </summary>
    private bool m_fiveRemainingMessageShown = false;
    private bool m_completeMessageShown = false;
    private bool m_helicopterTriggered;
    /// <summary>
    /// Starts at -1 so the first ResetObjectiveWidget call sees a change for any non-negative count
    /// and fills the widget and compass.
    /// </summary>
    private int m_numPodsRemaining = -1;

	void Awake()
	{
        m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState = gameObject.AddComponent<GameState>();
	}

	IEnumerator Start ()
	{
		// Wait until local player is in the world
		while(LocalPlayer.Instance() == null)
		{
			yield return 0;
		}

		// Create drop off osprey
		LocalPlayer player = LocalPlayer.Instance();
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();

		m_zomPodController = ZomPodController.Instance(); 

        // Levels with 10 or more pods get the heavy intro, with the second argument true; the rest
        // get the weak intro with false.
        if ( m_zomPodController.GetTotalNumZomPods() >= 10 )
        {
            if ( BuildSettings.UseLocalisedStrings() )
            {
                m_dropOffSetPiece.SetIntroMessage( Localization.instance.Get( "TEXT_Intro_Extermination_Heavy" ), true );
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage( "The area is heavily infected. Try and kill as many Pods as you can but don't push too far if things get too much.", true );
            }
        }
        else
        {
            if ( BuildSettings.UseLocalisedStrings() )
            {
                m_dropOffSetPiece.SetIntroMessage( Localization.instance.Get( "TEXT_Intro_Extermination_Weak" ), false );
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage( "Let's kill as many Pods as we can.", false );
            }
        }

        m_fiveRemainingMessageShown = (m_zomPodController.GetTotalNumZomPods() <= 7);
		
        if (ObjectiveWidget.Instance() != null)
        {
            ObjectiveWidget.Instance().SetIcon(eMode.EXTERMINATE);
        }

		ResetObjectiveWidget();
	}

    /// <summary>
    /// Does work only when the remaining count has changed. It then rewrites the counter and
    /// replaces the compass targets with one per pod in the controller's pod list.
    /// </summary>
    void ResetObjectiveWidget()
    {
        if (m_numPodsRemaining != m_zomPodController.GetNumZomPodsRemaining())
        {
            m_numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();

            if (ObjectiveWidget.Instance() != null)
            {
                ObjectiveWidget.Instance().SetPrimaryText(m_numPodsRemaining.ToString());
            }
			
            CompassWidget.Instance().ClearObjectiveLocations();
            foreach (ZomPod pod in ZomPodController.Instance().m_zomPods)
            {
                CompassWidget.Instance().AddObjectiveLocation(pod.transform.position);
            }
        }
    }

	void Update()
	{
        if (!m_gameState.HasStarted())
        {
            // Check for dismount
            if (m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            else return;
		}

        // Read once per frame and shared by the results and message checks below.
        int numberOfRemainingPods = m_zomPodController.GetNumZomPodsRemaining();

        ResetObjectiveWidget();
		
		if (m_finished)
		{
			// A player who is not extracted gets results at once. An extracted player waits until
			// the helicopter took off more than 2.5 s ago. Disabling the component stops Update,
			// so results are submitted only once.
			if (m_resultsTimer < 0.0f)
			{
				// Check for helicopter lift off and ready to complete
                if ( 
					!m_extractionLogic.IsPlayerExtracted() 
					|| (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f )
				)
				{
					// With 3 of 12 pods left the fraction is 0.25, and at infection level 4 the
					// remaining infection passed on is 1.0.
					float fractionRemaining = (float)numberOfRemainingPods / (float)m_zomPodController.GetTotalNumZomPods();
					
					ExterminationResults extermResults = new ExterminationResults( CurrentMissionSetup.Instance().GetInfectionLevel(), fractionRemaining * CurrentMissionSetup.Instance().GetInfectionLevel() );
					CurrentMissionResults results = CurrentMissionResults.Instance();
					
					results.MissionFinished( extermResults, m_extractionLogic.IsPlayerExtracted() );

					FlowController.Instance().LoadResultsScreen();
					enabled = false;
				}
			}
			
			m_resultsTimer -= Time.deltaTime;
			return;
		}

		// Lose condition
		if(LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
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

		if(m_extractionLogic.IsPlayerExtracted())
		{
			m_finished = true;
			m_resultsTimer = 7.0f;
            m_gameState.SetFinished();
		}

		if (m_timer != null && m_timer.GetTimeToExtraction() < 0.0f)
		{
			m_extractionLogic.OnTimeUp();
			m_finished = true;
			m_resultsTimer = 5.0f;
		}

		// Incoming chopper message
		if (m_timer != null)
        {
            float timeToExtraction = m_timer.GetTimeToExtraction();

            // True only on the frame the countdown crosses 30 s, so the warning is shown once.
            if ( timeToExtraction > 30.0f && timeToExtraction - Time.deltaTime <= 30.0f )
            {
                if ( BuildSettings.UseLocalisedStrings() )
                {
                    MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_Extraction_In_30_Seconds" ), 3.0f );
                }
                else
                {
                    MessageManager2d.Instance().AddPrimaryMessage( "Extraction in 30s!", 3.0f );
                }
            }

            // This is reached on every frame under 30 s, but CallForExtraction ignores calls after
            // its first.
            if ( timeToExtraction < 30.0f && m_helicopterTriggered == false )
            {
                m_extractionLogic.CallForExtraction( false, false );
            }
		}

		// Secondary objective
		if (m_fiveRemainingMessageShown == false && numberOfRemainingPods == 5)
        {
            if ( BuildSettings.UseLocalisedStrings() )
            {
                MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_5_Pods_Remaining" ), 5.0f );
            }
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage( "Only 5 left! Keep going!", 5.0f );
            }

            m_fiveRemainingMessageShown = true;
		}
		
        if (m_completeMessageShown == false && numberOfRemainingPods == 0)
        {
            if ( BuildSettings.UseLocalisedStrings() )
            {
                MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get( "TEXT_Hud_Msg_Return_To_Heli" ), 7.0f );
            }
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage("That's it! Get back to the Helicopter.", 7.0f);
            }
            m_completeMessageShown = true;
		}
	}
}
