/*
 * Runs the tutorial mission. Awake adds the extraction logic and game state. Start then waits for
 * the player, HUD and extraction area, spawns a landing aircraft, keeps extraction disabled and
 * starts the map hint. Once the aircraft lands, Update starts UpdateTutorial, which chains
 * coroutines for the move, shoot and combined control tutorials while pods are killed, and finally
 * opens extraction. Update keeps compass markers on the remaining pods and settles the outcome
 * after a delay.
 */
using System.Collections;
using UnityEngine;

public class TutorialMode : MonoBehaviour
{
	/// <summary>
	/// Starting at -1 makes the first comparison in ResetObjectiveWidget differ from any
	/// non-negative pod count, so the compass is filled.
	/// </summary>
	private int m_numPodsRemaining = -1;

	private GameModeExtractionLogic m_extractionLogic;

	private GameState m_gameState;

	private OspreyDropOff m_dropOffSetPiece;

	private ZomPodController m_zomPodController;

	private TutorialWidget m_tutorials;

	/// <summary>
	/// Seconds left before Update acts on a finished mission: 3 after death, 7 after extraction.
	/// </summary>
	private float m_resultsTimer;

	private bool m_finished;

	public float TIME_SCALE_FADE_IN = 0.3f;

	public float TIME_SCALE_START_FADE_IN = 0.3f;

	private const float TARGET_PERCENTAGE = 0.1f;

	private const float SUCCESS_TARGET_PERCENTAGE = 0.3f;

	private bool m_firstZomPodKilled;

	private bool m_moveShown;

	private bool m_shootShown;

	/// <summary>
	/// Time the last control tutorial opened; the opening popup and the move tutorial each wait
	/// until 5 seconds after it.
	/// </summary>
	private float m_lastTutorialTime;

	private void Awake()
	{
		// Both are added in Awake, so Update can use them from its first frame.
		m_extractionLogic = base.gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = base.gameObject.AddComponent<GameState>();
	}

	/// <summary>
	/// Runs as a coroutine, yielding one frame at a time until each singleton it needs exists.
	/// </summary>
	private IEnumerator Start()
	{
		while (LocalPlayer.Instance() == null)
		{
			yield return 0;
		}
		LocalPlayer player = LocalPlayer.Instance();
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		// The aircraft spawns at the player's pose. Update waits for its drop-off to report
		// landing before the game starts.
		GameObject osprey = UnityEngine.Object.Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
		m_dropOffSetPiece.SetIntroMessage(string.Empty, false);
		m_zomPodController = ZomPodController.Instance();
		ObjectiveWidget.Instance().SetIcon(eMode.TUTORIAL);
		ResetObjectiveWidget();
		while (HUDPanelController.Instance() == null)
		{
			yield return 0;
		}
		// Searches inactive children too and takes the first TutorialWidget found.
		m_tutorials = HUDPanelController.Instance().GetComponentsInChildren<TutorialWidget>(true)[0];
		while (m_extractionLogic.GetExtractionArea() == null)
		{
			yield return 0;
		}
		// The area stays disabled until UpdateTutorial re-enables it after every pod is down.
		m_extractionLogic.GetExtractionArea().enabled = false;
		Hints hints = LocalSoldierController.Instance().GetComponent<Hints>();
		hints.UseTheBoss();
		StartCoroutine(UpdateMapTutorial());
	}

	private void ResetObjectiveWidget()
	{
		// Rebuilds markers only when the remaining count changes. It then clears them and adds one
		// per pod in the controller's list.
		if (m_numPodsRemaining != m_zomPodController.GetNumZomPodsRemaining())
		{
			m_numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();
			CompassWidget.Instance().ClearObjectiveLocations();
			ZomPod[] zomPods = ZomPodController.Instance().m_zomPods.ToArray();
			foreach (ZomPod zomPod in zomPods)
			{
				CompassWidget.Instance().AddObjectiveLocation(zomPod.transform.position);
			}
		}
	}

	private void Update()
	{
		if (!m_gameState.HasStarted())
		{
			// Until the aircraft exists and has landed, nothing else in Update runs;
			// m_dropOffSetPiece is null until Start reaches it.
			if (!(m_dropOffSetPiece != null) || !m_dropOffSetPiece.HasLanded())
			{
				return;
			}
			// Runs on the first landed frame only, because SetStarted makes HasStarted true
			// afterwards.
			StartCoroutine(UpdateTutorial());
			m_gameState.SetStarted();
		}
		int numZomPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();
		ResetObjectiveWidget();
		if (m_finished)
		{
			// A negative timer means the delay is over; this branch repeats each frame until one
			// outcome fires.
			if (m_resultsTimer < 0f)
			{
				if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
				{
					Device.ClearShaderCache();
					Application.LoadLevel(Application.loadedLevelName);
				}
				else if (!m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f))
				{
					Debug.Log("KILLING");
					// Every soldier on the mission is reported killed to the roster before the
					// mission is finished.
					for (int i = 0; i < CurrentMissionSetup.Instance().GetNumSoldiers(); i++)
					{
						SoldierData soldier = CurrentMissionSetup.Instance().GetSoldier(i);
						Debug.Log("Killed " + soldier.name);
						SoldierRoster.Instance().SoldierKilled(soldier);
					}
					CurrentMissionSetup.Instance().Finish();
					FlowController.Instance().LoadPostMissionStory();
					// Disabling stops further Update calls, so the story load is requested once.
					base.enabled = false;
				}
			}
			m_resultsTimer -= Time.deltaTime;
		}
		else
		{
			// Death stops all coroutines, ending the tutorial prompts. If extraction also reads
			// true in that frame, its branch sets the timer to 7 and the game to finished.
			if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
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
				StopAllCoroutines();
			}
			if (m_extractionLogic.IsPlayerExtracted())
			{
				m_finished = true;
				m_resultsTimer = 7f;
				m_gameState.SetFinished();
			}
			// Fires once, when exactly one pod is gone, e.g. total 6 and remaining 5. If two pods
			// fall in one frame, the count skips past this value and the hint never shows.
			if (!m_firstZomPodKilled && numZomPodsRemaining == m_zomPodController.GetTotalNumZomPods() - 1)
			{
				m_firstZomPodKilled = true;
				if (BuildSettings.UseLocalisedStrings())
				{
					HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Pods_Infection"), 8f);
				}
				else
				{
					HintBar.Instance().ShowHelp("The pods appear to be where the infection is spawning from", 8f);
				}
			}
		}
	}

	private IEnumerator UpdateTutorial()
	{
		// Update starts this only after HasLanded returned true, so the loop normally exits on its
		// first check.
		while (!m_dropOffSetPiece.HasLanded())
		{
			yield return 0;
		}
		LogTutorial("Pre-Tutorial level started");
		// The kill logger and the shoot tutorial run alongside the rest of this sequence.
		StartCoroutine(LogZompodKills());
		StartCoroutine(UpdateShootTutorial());
		yield return new WaitForSeconds(3f);
		while (true)
		{
			// Holds the opening popup until five seconds after any control tutorial opened.
			if (Time.time > m_lastTutorialTime + 5f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Lets_Go"), true);
				}
				else
				{
					HudHelpPopUp.Instance().ShowMessage("OK, let's get in there and find out what's going on.", true);
				}
				// Each popup blocks the sequence until it stops showing.
				while (HudHelpPopUp.Instance().IsShowing())
				{
					yield return 0;
				}
				break;
			}
			yield return 0;
		}
		yield return new WaitForSeconds(3f);
		StartCoroutine(UpdateMoveTutorial());
		yield return new WaitForSeconds(10f);
		if (BuildSettings.UseLocalisedStrings())
		{
			HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Use_Map"), 8f);
		}
		else
		{
			HintBar.Instance().ShowHelp("Use the map to get a clearer picture of the area.", 8f);
		}
		while (HintBar.Instance().IsShowingMessage())
		{
			yield return 0;
		}
		yield return new WaitForSeconds(5f);
		// Polls every five seconds until both the move tutorial and the shoot tutorial have
		// completed.
		while (!m_moveShown || !m_shootShown)
		{
			yield return new WaitForSeconds(5f);
		}
		if (BuildSettings.UseLocalisedStrings())
		{
			HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Control_Tutorials"), 8f);
		}
		else
		{
			HintBar.Instance().ShowHelp("The control tutorials are available in the pause menu.", 8f);
		}
		// Asks for a first pod kill only if none is down yet, then waits for one, plus three
		// seconds.
		if (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods())
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Kill_First_Pod"), true);
			}
			else
			{
				HudHelpPopUp.Instance().ShowMessage("Let's take down one of those Pods.", true);
			}
			while (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods())
			{
				yield return 0;
			}
			yield return new WaitForSeconds(3f);
		}
		StartCoroutine(UpdateMoveAndShootTutorial());
		// The reminder first comes at 10 seconds, then every 20 seconds, e.g. at 10 s and 30 s,
		// until no pods remain.
		float timeout = Time.time + 10f;
		while (ZomPodController.Instance().GetNumZomPodsRemaining() != 0)
		{
			if (Time.time > timeout)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Follow_Compass"), 8f);
				}
				else
				{
					HintBar.Instance().ShowHelp("Follow the compass and take out the remaining Pods.", 5f);
				}
				timeout = Time.time + 20f;
			}
			yield return 0;
		}
		yield return new WaitForSeconds(3f);
		LogTutorial("All zompods killed");
		if (BuildSettings.UseLocalisedStrings())
		{
			HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_All_Pods_Killed"), true);
		}
		else
		{
			HudHelpPopUp.Instance().ShowMessage("Well done! There's nothing more we can do here, get back to the extraction zone.", true);
		}
		// Extraction opens only here, once every pod is down.
		m_extractionLogic.GetExtractionArea().enabled = true;
		while (!m_extractionLogic.IsPlayerInArea())
		{
			yield return 0;
		}
		if (BuildSettings.UseLocalisedStrings())
		{
			HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Extraction_Button"), true);
		}
		else
		{
			HudHelpPopUp.Instance().ShowMessage("Press the extraction button above to call in the chopper.", true);
		}
	}

	private IEnumerator UpdateMoveAndShootTutorial()
	{
		LogTutorial("Showing move and shoot tutorial");
		yield return new WaitForSeconds(5f);
		m_tutorials.OnMovingTargetingClicked();
		// Registers a pause request keyed on this object while the combined tutorial shows, and
		// mutes the audio mix.
		TimeScaleController.Instance().AddPauseRequest(base.gameObject, 0f);
		m_lastTutorialTime = Time.time;
		AudioManager.Instance().SetMix(0f);
		// The mix stays muted while a tutorial is on screen and returns to the player's sound
		// volume afterwards.
		while (m_tutorials.IsShowingTutorial())
		{
			yield return 0;
		}
		AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
		int i = 0;
		// Counts 30 frames, not seconds, before lifting the pause request.
		while (i < 30)
		{
			yield return 0;
			i++;
		}
		TimeScaleController.Instance().RemovePauseRequest(base.gameObject);
	}

	private IEnumerator UpdateMoveTutorial()
	{
		PlayerControls controls = LocalSoldierController.Instance().GetComponent<PlayerControls>();
		// The move target is captured once; any change within 10 s after the tutorial counts as
		// the player having moved.
		Vector3 targetPosition = controls.m_moveTarget;
		while (true)
		{
			while (Time.time < m_lastTutorialTime + 5f)
			{
				yield return 0;
			}
			// Holds off while the soldier is targeting, then waits 3 s more.
			if (LocalSoldierController.Instance().IsTargeting())
			{
				while (LocalSoldierController.Instance().IsTargeting())
				{
					yield return 0;
				}
				yield return new WaitForSeconds(3f);
			}
			LogTutorial("Showing move tutorial");
			m_tutorials.OnMovementClicked();
			m_lastTutorialTime = Time.time;
			AudioManager.Instance().SetMix(0f);
			while (m_tutorials.IsShowingTutorial())
			{
				yield return 0;
			}
			AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
			int i = 0;
			while (i < 30)
			{
				yield return 0;
				i++;
			}
			// With no move inside 10 seconds, the outer loop shows the movement tutorial again.
			float timeout = Time.time + 10f;
			while (Time.time < timeout)
			{
				if (targetPosition != controls.m_moveTarget)
				{
					m_moveShown = true;
					yield break;
				}
				yield return 0;
			}
		}
	}

	private IEnumerator UpdateShootTutorial()
	{
		while (true)
		{
			// Triggers only once an enemy is within 10 units.
			while (EnemyUpdateController.Instance().GetClosestEnemyDistance() > 10f)
			{
				yield return 0;
			}
			// If time is paused, waits until it resumes and then one more second.
			if (Time.timeScale == 0f)
			{
				while (Time.timeScale == 0f)
				{
					yield return 0;
				}
				yield return new WaitForSeconds(1f);
			}
			LogTutorial("Showing shoot tutorial");
			m_tutorials.OnTargetingClicked();
			m_lastTutorialTime = Time.time;
			AudioManager.Instance().SetMix(0f);
			while (m_tutorials.IsShowingTutorial())
			{
				yield return 0;
			}
			AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
			int i = 0;
			while (i < 30)
			{
				yield return 0;
				i++;
			}
			// The outer loop never repeats, because the body always ends in yield break.
			m_shootShown = true;
			yield break;
		}
	}

	private IEnumerator LogZompodKills()
	{
		// Logs each drop in the remaining count as a kill number, e.g. total 6 and remaining 4
		// logs "Killed Zompod 2"; two pods lost in one frame produce one entry.
		int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
		while (zomPodsLeft > 0)
		{
			while (zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining())
			{
				yield return 0;
			}
			zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
			LogTutorial("Killed Zompod " + (ZomPodController.Instance().GetTotalNumZomPods() - zomPodsLeft));
		}
	}

	private IEnumerator UpdateMapTutorial()
	{
		while (true)
		{
			int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
			// The count is taken before each 45 s wait; the map hint shows once a whole interval
			// passes with no pod killed.
			yield return new WaitForSeconds(45f);
			if (zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining())
			{
				LogTutorial("Showing map & compass tutorial");
				if (BuildSettings.UseLocalisedStrings())
				{
					HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Map_Button"), true);
				}
				else
				{
					HudHelpPopUp.Instance().ShowMessage("If you get lost, follow the green arrows or press the map icon in the top-right corner.", true);
				}
				yield break;
			}
		}
	}

	private void LogTutorial(string action)
	{
		// Each event carries the step text and the minutes played, converted to a string.
		System.Collections.Generic.Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("TutorialEvent", action);
		paramsDictionary.Add("TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed());
		AnalyticsTracker.Instance().LogEvent("TutorialSteps", paramsDictionary);
	}
}
