/*
 * Runs the main mission globe screen: it resets the globe and front-end selection when the screen
 * opens, then each frame updates the outbreak button, title and music, and paces narrative
 * dialogs. When globe nodes, outposts and towers are clicked, it routes them to dialogs or pushes
 * the next screen. One-off hints and reminders run as coroutines, each setting a PettyData flag so
 * it appears only once. Outbreak viewing uses shared state: OnOutbreakButtonClicked picks a
 * location and caches its long/lat, and UpdateOutbreaks compares the globe camera against that
 * cache to decide the title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class MissionScreen : MonoBehaviour
{
	private GameObject m_researchAvailableState = null;
	private GameObject m_outbreakButton = null;
	private UILabel m_titleLabel = null;


	/// <summary>
	/// Index into the outbreaking locations. -1 means none is selected, so the next button click
	/// selects index 0.
	/// </summary>
	private int m_currentViewedOutbreak = -1;
	private GlobeLocationData m_currentOutbreakLocation = null;

	/// <summary>
	/// Cached degrees of the selected outbreak, filled by OnOutbreakButtonClicked and read each
	/// frame by UpdateOutbreaks. They are -1 when nothing is selected.
	/// </summary>
	private float m_currentOutbreakLong = -1.0f;
	private float m_currentOutbreakLat = -1.0f;
	private bool m_cameraViewingOutbreak = false;

	private string DEFAULT_TITLE = "MISSION CONTROL";

	/// <summary>
	/// Absolute Time.time deadlines for the primary and secondary narrative messages. Awake sets
	/// them 5 and 60 seconds ahead, and UpdateMessaging keeps pushing them forward while a dialog
	/// or outbreak is active.
	/// </summary>
	private float m_nextShowTime = -1000.0f;
	private float m_nextSecondaryShowTime = -1000.0f;

	/// <summary>
	/// Seconds of eligible idle time counted by Update toward the next acceleration nag. It is
	/// reset to 0 each time the screen opens.
	/// </summary>
	private float m_timeToShowAccelerationHint = 0;

	private void Awake()
	{
		if (BuildSettings.UseLocalisedStrings()) {
			DEFAULT_TITLE = Localization.instance.Get("TEXT_Mission_Control");
		}

		m_outbreakButton = GameObjectUtils.FindChildGameObject(transform, "OutbreakButton");	
		GameObjectUtils.SetActiveRecursively(m_outbreakButton, false);
		
		m_researchAvailableState = GameObjectUtils.FindChildGameObject(transform, "ResearchAvailableState");
		
		m_titleLabel = transform.GetChildComponent<UILabel>("MissionLabel");

		m_nextShowTime = Time.time +5.0f;
		m_nextSecondaryShowTime = Time.time +60.0f;
	}

	void OnTransitionToScreenStarted()
	{
		GlobeController.Instance().SetPlayerControlled();
		FrontEndStateController.Instance().SetSelectedHelicopter(null);
		FETimeManager.Instance().enabled = true;
		m_titleLabel.text = DEFAULT_TITLE;

		// Keeps the secondary deadline no earlier than 5 seconds of game time.
		m_nextSecondaryShowTime = Mathf.Max(m_nextSecondaryShowTime, 5.0f);

		// Only one reminder can start per screen opening: tutorial first, then the acceleration
		// hint, then research or the bonus offer.
		if ( GameStateDataController.Instance().IsTutorial() )
		{
			GameObjectUtils.SetActiveRecursively(m_researchAvailableState, false);
		}
		else if ( PettyData.Instance().m_shownUseAccelerationBarReminder == false && HelicopterDataController.Instance().IsAHelicopterOnRoute() )
		{
			StartCoroutine(ShowAccelerationBarHint());
		}  
		else
		{
			// The research indicator shows whenever at least one item is upgradable and
			// affordable, even if the reminder was already shown.
			bool researchAvailable = EquipmentDatabase.Instance().GetNumUpgradableAndAffordable() > 0;
			GameObjectUtils.SetActiveRecursively(m_researchAvailableState, researchAvailable);
			if ( researchAvailable && !PettyData.Instance().m_shownResearchReminder )
			{
				StartCoroutine(ShowResearchReminder());
			}
			else if ( InGameProgressionData.Instance().GetNumMissionsPlayed() > 2 && InAppPurchaseParams.Instance().ShowBonusOfferMessage() )
			{
				StartCoroutine(ShowBonusOfferReminder());
			}
		}

		m_timeToShowAccelerationHint = 0;
	}

	/// <summary>
	/// Loops forever, showing the random reward widget, waiting until it is hidden, then pausing 1
	/// second before showing it again.
	/// </summary>
	IEnumerator TestRandomReward()
	{
		while ( true )
		{
			RandomZomberryRewardWidget.Instance().Show(1);

			while ( RandomZomberryRewardWidget.Instance().IsShowing() )
			{
				yield return 0;
			}
		
			yield return new WaitForSeconds(1.0f);

		}	
	}

	/// <summary>
	/// Loops forever, showing the tutorial widget for 3 seconds, force-closing it, then waiting 1
	/// second.
	/// </summary>
	IEnumerator TestTutorialMovie()
	{
		while ( true )
		{
			MetaGameTutorialWidget.Instance().Show(true);
			
			yield return new WaitForSeconds(3.0f);
			MetaGameTutorialWidget.Instance().ForceClose();
			
			yield return new WaitForSeconds(1.0f);
			
		}
	}

	/// <summary>
	/// Waits for any open dialog to close, then 2 more seconds, and points a one-off help message
	/// at the HelpNode child. It closes the message once the mouse button is held.
	/// </summary>
	IEnumerator ShowAccelerationBarHint()
	{
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}

		yield return new WaitForSeconds(2.0f);

		Transform timeBar = GameObjectUtils.FindChildTransform(transform, "HelpNode");
		if (BuildSettings.UseLocalisedStrings()) {
			HelpManager.Instance().ShowOneOffMessage(Localization.instance.Get("TEXT_Remember_Acceleration"), timeBar.position);
		} else {
			HelpManager.Instance().ShowOneOffMessage("Remember to press the Acceleration Bar to speed things up.", timeBar.position);
		}

		// The flag is set as soon as the message appears, so OnTransitionToScreenStarted will not
		// start this hint again.
		PettyData.Instance().m_shownUseAccelerationBarReminder = true;

		while ( !Input.GetMouseButton(0) )
		{
			yield return 0;
		}

		HelpManager.Instance().Close();
	}

	void OnTransitionToScreenFinished()
	{
		GlobeController.Instance().ShowGrid();
		
		// Clearing the stack leaves this screen as the root of front-end navigation.
		FrontEndStateController.Instance().ClearScreenStack();

		PurchaseController.Instance().CheckForPurchases();
	}
	
	void OnTransitionAwayFromScreenStarted()
	{
	}

	private void Update()
	{
		UpdateOutbreaks();
		UpdateMessaging();

		// only allow user to nag about acceleration bar up to 3 times (each time a minute)
		if ( TimeData.Instance().GetAvailableTimeAcceleration() >= 1 
		    && !GameStateDataController.Instance().IsTutorial() 
		    && PettyData.Instance().m_timesShownAccelerationBarTimeout < 3 )
		{	
			m_timeToShowAccelerationHint += Time.deltaTime;
			if ( m_timeToShowAccelerationHint > (PettyData.Instance().m_timesShownAccelerationBarTimeout+1) * 60.0f )
			{
				StartCoroutine(ShowAccelerationBarHint());
				// A large negative value stops this from firing again until
				// OnTransitionToScreenStarted resets the counter to 0.
				m_timeToShowAccelerationHint = -1000.0f;
				PettyData.Instance().m_timesShownAccelerationBarTimeout++;
			}
		}
	}

	private void UpdateMessaging()
	{
		// While a dialog is open, both deadlines keep moving, so the next messages come 3 s and 25
		// s after the last dialog closes.
		if ( DialogManager.Instance().IsShowing() )
		{
			m_nextShowTime = Time.time +3.0f;
			m_nextSecondaryShowTime = Time.time + 25.0f;
		}

		OutbreakDataController odc = OutbreakDataController.Instance();

		if ( odc.IsOutbreakInProgress() )
		{
			m_nextShowTime = Time.time +3.0f;
			return;
		}

		float timeRemainingHours = MathUtils.SecondsToHours(TimeData.Instance().GetTimeRemaining());
		// With under a quarter hour of game time left (0.25 hours), no narrative messages start.
		if ( timeRemainingHours < 0.25f )
		{
			return;
		}

		FENarrativeDirector narrativeDirector = FENarrativeDirector.Instance();


		// The check is short-circuited, so the elite soldier reminder is only considered once the
		// primary deadline has passed. If it shows, it takes the place of the primary message.
		if ( Time.time > m_nextShowTime && !CheckSoldierIAPReminder() )
		{
			narrativeDirector.ShowPrimaryMessage();
		}

		// Skips the secondary message if a dialog is open, including one just opened above.
		if ( DialogManager.Instance().IsShowing() )
		{
			return;
		}

		if ( Time.time > m_nextSecondaryShowTime )
		{
			narrativeDirector.ShowSecondaryMessage();
		}
	}

	/// <summary>
	/// Shows the elite soldier hint the first time exactly one mission has failed. It returns true
	/// only on the frame it shows, and the flag keeps it from repeating.
	/// </summary>
	private bool CheckSoldierIAPReminder()
	{
		if ( !PettyData.Instance().m_shownEliteSolderIAPReminder && InGameProgressionData.Instance().GetNumMissionsFailed() == 1 )
		{
			PettyData.Instance().m_shownEliteSolderIAPReminder = true;
			if (BuildSettings.UseLocalisedStrings()) {
				DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Extra_Support"), true, 0.0f);
			} else {
				DialogManager.Instance().ShowCharacter("If you need extra support, you can hire an Elite Soldier by pressing the purchase button in the top right corner.", true, 0.0f);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Keeps the outbreak button visible only while an outbreak is in progress. It updates the
	/// title when the camera moves onto or off the selected outbreak, and picks the music each
	/// frame.
	/// </summary>
	private void UpdateOutbreaks()
	{
		OutbreakDataController odc = OutbreakDataController.Instance();

		if ( odc.IsOutbreakInProgress() )
		{
			if ( !m_outbreakButton.activeInHierarchy )
			{
				GameObjectUtils.SetActiveRecursively(m_outbreakButton, true);
			}

			if ( m_currentOutbreakLocation != null )
			{
				bool isViewingOutbreak = false;
				GlobeController globeController = GlobeController.Instance();

				// Mathf.DeltaAngle wraps around, so an outbreak at long 170 and a camera at -178
				// differ by 12 degrees and count as in view. The view needs both axes within 15
				// degrees.
				float deltaLong = Mathf.DeltaAngle(m_currentOutbreakLong, globeController.GetLong());
				if ( Mathf.Abs(deltaLong) < 15.0f )
				{
					float deltaLat = Mathf.DeltaAngle(m_currentOutbreakLat, globeController.GetLat());
					if ( Mathf.Abs(deltaLat) < 15.0f )
					{
						isViewingOutbreak = true;
					}
				}

				// The label is written only when the viewing state changes, not every frame.
				if ( m_cameraViewingOutbreak != isViewingOutbreak )
				{
					m_cameraViewingOutbreak = isViewingOutbreak;

					if ( m_cameraViewingOutbreak )
					{
						m_titleLabel.text = m_currentOutbreakLocation.GetLocationName();
					}
					else
					{
						m_titleLabel.text = DEFAULT_TITLE;
					}

				}
			}
			else
			{
				m_currentViewedOutbreak = -1;
				m_cameraViewingOutbreak = false;
				m_titleLabel.text = DEFAULT_TITLE;
			}

		}
		else if ( m_outbreakButton.activeInHierarchy )
		{
			GameObjectUtils.SetActiveRecursively(m_outbreakButton, false);
			m_currentViewedOutbreak = -1;
			m_currentOutbreakLong = -1.0f;
			m_currentOutbreakLat = -1.0f;
			m_cameraViewingOutbreak = false;
			m_currentOutbreakLocation = null;

			m_titleLabel.text = DEFAULT_TITLE;
		}

		if ( odc.IsOutbreakInProgress() )
		{
			MusicManager.Instance().OnViewingOutbreak();
		}
		else
		{
			MusicManager.Instance().OnResourceManaging();
		}
	}
	
	/// <summary>
	/// Cycles through the outbreaking locations on each click. With 3 locations the index goes
	/// -1→0→1→2→0. It caches the chosen location's long/lat for UpdateOutbreaks and spins the globe
	/// to it.
	/// </summary>
	private void OnOutbreakButtonClicked()
	{
		OutbreakDataController odc = OutbreakDataController.Instance();

		m_currentViewedOutbreak++;
		if ( m_currentViewedOutbreak >= odc.GetNumOutbreakingLocations() )
		{
			m_currentViewedOutbreak = 0;
		}

		m_currentOutbreakLocation = odc.GetOutbreakingLocation(m_currentViewedOutbreak);
		Globe.Instance().GetLongLat(m_currentOutbreakLocation.GetCoords(), out m_currentOutbreakLong, out m_currentOutbreakLat);

		GlobeController.Instance().AutoSpinToLocation(m_currentOutbreakLocation.GetCoords(), 0.75f);
	}

	private void OnLeaderboardsClicked()
	{
		FrontEndStateController.Instance().PushScreen("LeaderboardScreen");
	}
	
	private void OnEquipmentClicked()
	{
		FrontEndStateController.Instance().PushScreen("ResearchTreeScreen");
	}

	/// <summary>
	/// If a helicopter is on route to this node and has arrived, it opens that helicopter's outpost
	/// control screen and returns true so the caller skips its own dialog.
	/// </summary>
	private bool CheckHelicipterAtLocationNode(GlobeLocationData locationData)
	{
		if ( locationData.IsHelicopterOnRoute() )
		{
			HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(locationData.GetHelicopterID());
			if ( helicopter.IsAtLocation() )
			{
				OnHelicopterSelected(helicopter);
				return true;
			}
		}
		
		return false;
	}

	private void OnSideMissionNodeSelected(GlobeLocationData locationData)
	{
		if ( CheckHelicipterAtLocationNode(locationData) )
		{
			return;
		}

		DialogManager.Instance().ShowSideMissionBrief(locationData, null);
	}

	private void OnProtectedNodeSelected(GlobeLocationData locationData)
	{
		if ( CheckHelicipterAtLocationNode(locationData) )
		{
			return;
		}

		DialogManager.Instance().ShowProtectionMissionDetails(locationData);
	}

	private void OnInfectedNodeSelected(GlobeLocationData locationData)
	{
		if ( CheckHelicipterAtLocationNode(locationData) )
		{
			return;
		}

		if ( locationData.IsProtectionMission() )
		{
			DialogManager.Instance().ShowProtectionMissionDetails(locationData);
		}
		else
		{
			DialogManager.Instance().ShowGroundReport(locationData);
		}
	}

	/// <summary>
	/// Opens a ground report for nodes with a waiting outbreak or no infection. An infected node
	/// with no waiting outbreak gets no dialog here.
	/// </summary>
	private void OnLocationNodeSelected(GlobeLocationData locationData)
	{
		if ( locationData.IsOutbreakWaiting() )
		{
			DialogManager.Instance().ShowGroundReport(locationData);
		}
		else if ( !locationData.IsInfected() )
		{
			DialogManager.Instance().ShowGroundReport(locationData);
		}
		
	}

	 private void OnHelicopterSelected(HelicopterData helicopterData)
	{
		FrontEndStateController.Instance().SetSelectedLocation(helicopterData.GetOutpostLocationID());
		FrontEndStateController.Instance().PushScreen("OutPostControlScreen");
	}

	/// <summary>
	/// A tower with no helicopter goes to helicopter selection, with the location and tower stored
	/// and any selected helicopter cleared. A tower that has a helicopter goes to outpost control.
	/// </summary>
	private void OnOutpostNodeSelected(GlobeLocationData locationData)
	{
		GlobeTowerLocationData towerLocationData = locationData.GetComponent<GlobeTowerLocationData>();
		GlobeOutPostTowerData tower = towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();
		if ( tower.GetHelicopter() == null )
		{
			FrontEndStateController.Instance().SetSelectedHelicopter(null);
			FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
			FrontEndStateController.Instance().SetSelectedTower(tower.GetComponent<GlobeTowerData>());
			FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
		}
		else
		{
			FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
			FrontEndStateController.Instance().PushScreen("OutPostControlScreen");
		}
	}

	private void OnDamagedTowerSelected(GlobeTowerData towerData)
	{
		if (BuildSettings.UseLocalisedStrings()) {
			DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Tower_Damaged"), true, 0.0f);
		} else {
			DialogManager.Instance().ShowCharacter("This tower is damaged. We need to get a squad there to fix it", true, 0.0f);
		}
	}

	private void OnRosterClicked()
	{
		FrontEndStateController.Instance().PushScreen("RosterScreen");
	}

	/// <summary>
	/// Dialog callback: only a true confirm removes the tower at the location currently selected in
	/// FrontEndStateController.
	/// </summary>
	private void ConfimDemolishTurret(bool confirm)
	{ 	
		if ( confirm )
		{
			TowerLocationDataController.Instance().RemoveTower(FrontEndStateController.Instance().GetSelectedLocation());
		}
	}


	/// <summary>
	/// After 3 seconds it polls every 2 seconds until no dialog is open. It then shows the best
	/// store bonus, truncated to a whole percent (0.257 becomes 25), and closes it on a mouse hold
	/// or any touch.
	/// </summary>
	IEnumerator ShowBonusOfferReminder()
	{
		yield return new WaitForSeconds(3.0f);

		while ( DialogManager.Instance().IsShowing() )
		{
			yield return new WaitForSeconds(2.0f);
		}

		float percentage = InAppPurchaseParams.Instance().GetBestExtraOfferPercentage();
		if ( percentage > 0.0f )
		{
			GameObject storeMarker = GameObjectUtils.FindChildGameObject(transform, "StoreMarker");
			int nicePercentage = (int)(percentage*100.0f);
			if (BuildSettings.UseLocalisedStrings()) {
				string strMsg = string.Format(Localization.instance.Get("TEXT_Bonus_Offer_In_Store"), nicePercentage);
				HelpManager.Instance().ShowOneOffMessage(strMsg, storeMarker.transform.position);
			} else {
				HelpManager.Instance().ShowOneOffMessage("Get a " + nicePercentage + "% Bonus!", storeMarker.transform.position);
			}

			while ( !Input.GetMouseButton(0) && Input.touchCount == 0)
			{
				yield return 0;
			}
	
			HelpManager.Instance().Close();
		}
	}

	
	/// <summary>
	/// Shows the research dialog and marks it shown, waits for it to close plus 5 seconds, and
	/// then, if the player has not seen research help, points a tip at the EquipmentButton.
	/// </summary>
	IEnumerator ShowResearchReminder()
	{
		yield return new WaitForSeconds(3.0f);

		while ( DialogManager.Instance().IsShowing() )
		{
			yield return new WaitForSeconds(2.0f);
		}

		if (BuildSettings.UseLocalisedStrings()) {
			DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Research_Points_Available"), true, 0.0f);
		} else {
			DialogManager.Instance().ShowCharacter("Good news. You now have enough Research Points to upgrade one of your guns.\nGo ahead and press the Research button to start upgrading.", true, 0.0f);
		}
		PettyData.Instance().m_shownResearchReminder = true;

		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}

		yield return new WaitForSeconds(5.0f);

		if ( !PettyData.Instance().m_playerHasSeenResearchHelp )
		{
			FrontEndScreen missionScreen = FrontEndStateController.Instance().FindScreen("MissionScreen");
			Transform researchButton = GameObjectUtils.FindChildTransform(missionScreen.transform, "EquipmentButton");
			if (BuildSettings.UseLocalisedStrings()) {
				HelpManager.Instance().ShowOneOffMessage(Localization.instance.Get("TEXT_Tip01"), researchButton.position);
			} else {
				HelpManager.Instance().ShowOneOffMessage("Remember to visit the Research Screen to improve your weaponry.", researchButton.position);
			}
			while ( true )
			{
				// Closes only on a new press, either a mouse-down or a single touch entering
				// Began, so a press still held from the dialog does not close the tip.
				if ( Input.GetMouseButtonDown(0) || 
					( Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began ) )
				{
					break;
				}

				yield return 0;
			}

			HelpManager.Instance().Close();

		}
	}

}
