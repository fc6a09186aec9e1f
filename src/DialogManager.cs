/*
 * Keeps one instance of each dialog found under this object and shows at most one at a time. Start
 * registers the static instance, finds each dialog and hides it. Each Show method calls CloseAll
 * first; most then move the shared parts under the chosen dialog, activate it and pass their
 * arguments to its Init. The dialogs shown here hide themselves from their click handlers, and
 * IsShowing reports whether any is still active. Update runs every frame to enable or disable the
 * overlay pause button from game state.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Singleton access to the dialog box system
 * It is composed of a set of different Dialogs that can be popped up in the 3D space in front of the camera or parented to a particular object
 *  each dialog initialised with a custom set of options give the player choice
 *  
 * NOTE: Only ONE dialog will be visible at a time.
 *  
*/
class DialogManager : MonoBehaviour
{
	/// reference to inbuilt yes no dialog
	YesNoDialog m_yesNo;
	/// <summary>
	/// Offers to fill the acceleration bar for a Zomberry cost; opened by ShowFillSpeedUp.
	/// </summary>
	FillSpeedUpBarDialog m_fillSpeedUp;
	/// <summary>
	/// Offers to refill the selected helicopter's fuel; opened by ShowRefuelDialog with the
	/// callback to run after a paid refuel.
	/// </summary>
	FillHelicopterFuelDialog m_refuelDialog;
	
	/// reference to the messages dialog used to display messages
	ContinueDialog m_continue;

	/// reference to the options selection dialog
	OptionsDialog m_optionsDialog;
	
	/// reference to the dialog for the ProtectionMissionBriefDialog
	ProtectionMissionDetailsDialog m_protectionMissionDetailsDialog;
	
	
	/// <summary>
	/// Opened by ShowProtectionMissionSuccess with the location and a continue callback.
	/// </summary>
	ProtectMissionSuccessDialog m_missionSuccessDialog;
	
	/// reference to the dialog for the side mission brief
	SideMissionDetailsDialog m_sideMissionBriefDialog;

	/// reference to the dialog for the character dialogs	
	CharacterDialog m_characterDialog;

	/// small character dialog
	CharacterDialog m_characterSmallDialog;	
	
	/// manages help dialogs
	HelpManager m_helpManager;

	/// manages pause/options
	PauseDialog m_pauseDialog;

	/// visible helicopter saying take off actions
	HelicopterAssignDialog m_helicopterAssign;

	/// report of ground situation
	GroundReportDialog m_groundReportDialog;
	
	/// shared components of dialogs
	Transform m_shared;
	
	/// <summary>
	/// Set in Start, so Instance returns null until this component's Start has run, and a
	/// DialogManager started later would replace it.
	/// </summary>
	private static DialogManager g_instance = null;
	public static DialogManager Instance()
	{
		return g_instance;
	}
	
	/// <summary>
	/// Each dialog is found before it is hidden: GetComponentInChildren without its includeInactive
	/// argument skips inactive objects, so the dialogs must be active in the scene when Start runs.
	/// </summary>
	void Start () 
	{
		g_instance = this;
		
		m_yesNo = gameObject.GetComponentInChildren<YesNoDialog>();	
		GameObjectUtils.SetActiveRecursively(m_yesNo.gameObject, false);	
		
		m_fillSpeedUp = gameObject.GetComponentInChildren<FillSpeedUpBarDialog>();	
		GameObjectUtils.SetActiveRecursively(m_fillSpeedUp.gameObject, false);	
		
		m_refuelDialog = gameObject.GetComponentInChildren<FillHelicopterFuelDialog>();	
		GameObjectUtils.SetActiveRecursively(m_refuelDialog.gameObject, false);	
		
		m_continue = gameObject.GetComponentInChildren<ContinueDialog>();	
		GameObjectUtils.SetActiveRecursively(m_continue.gameObject, false);	
		
		m_optionsDialog = gameObject.GetComponentInChildren<OptionsDialog>();	
		GameObjectUtils.SetActiveRecursively(m_optionsDialog.gameObject, false);	

		m_missionSuccessDialog = gameObject.GetComponentInChildren<ProtectMissionSuccessDialog>();	
		GameObjectUtils.SetActiveRecursively(m_missionSuccessDialog.gameObject, false);	
		
		m_protectionMissionDetailsDialog = gameObject.GetComponentInChildren<ProtectionMissionDetailsDialog>();	
		GameObjectUtils.SetActiveRecursively(m_protectionMissionDetailsDialog.gameObject, false);	
		
		m_sideMissionBriefDialog =  gameObject.GetComponentInChildren<SideMissionDetailsDialog>();	
		GameObjectUtils.SetActiveRecursively(m_sideMissionBriefDialog.gameObject, false);	
		
		// The two character dialogs share a type, so they are found by child name rather than by
		// type.
		m_characterDialog = GameObjectUtils.GetChildComponent<CharacterDialog>(transform,"Character");	
		
		GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, false);	
		
		m_characterSmallDialog = GameObjectUtils.GetChildComponent<CharacterDialog>(transform,"CharacterSmall");	
		GameObjectUtils.SetActiveRecursively(m_characterSmallDialog.gameObject, false);	
		
		m_pauseDialog = gameObject.GetComponentInChildren<PauseDialog>();	
		GameObjectUtils.SetActiveRecursively(m_pauseDialog.gameObject, false);	
		
		m_helicopterAssign = gameObject.GetComponentInChildren<HelicopterAssignDialog>();	
		GameObjectUtils.SetActiveRecursively(m_helicopterAssign.gameObject, false);	
		
		m_groundReportDialog = gameObject.GetComponentInChildren<GroundReportDialog>();	
		GameObjectUtils.SetActiveRecursively(m_groundReportDialog.gameObject, false);	
		
		m_confirmQuitDialog = gameObject.GetComponentInChildren<ConfirmQuitDialog>();	
		GameObjectUtils.SetActiveRecursively(m_confirmQuitDialog.gameObject, false);	
		
		// Starts hidden; the Show methods reparent it under the dialog they open so it appears
		// together with that dialog.
		m_shared = GameObjectUtils.FindChildTransform(transform, "Shared");
		GameObjectUtils.SetActiveRecursively(m_shared.gameObject, false);	
		
		
		// HelpManager's own instance must already be set here, since Close is called on the result
		// with no null check.
		m_helpManager = HelpManager.Instance();
		m_helpManager.Close();
	}
	
	/// <summary>
	/// Each null check lets this run even before Start has filled the fields. m_shared is hidden on
	/// its own because it may still sit under this object rather than under a dialog.
	/// </summary>
	public void CloseAll()
	{
		if( m_yesNo != null )
		{
			GameObjectUtils.SetActiveRecursively(m_yesNo.gameObject, false);	
		}
		if( m_fillSpeedUp != null )
		{
			GameObjectUtils.SetActiveRecursively(m_fillSpeedUp.gameObject, false);	
		}
		if( m_refuelDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_refuelDialog.gameObject, false);	
		}
		if( m_continue != null )
		{
			GameObjectUtils.SetActiveRecursively(m_continue.gameObject, false);	
		}
		if( m_optionsDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_optionsDialog.gameObject, false);	
		}
		if( m_missionSuccessDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_missionSuccessDialog.gameObject, false);	
		}
		if( m_protectionMissionDetailsDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_protectionMissionDetailsDialog.gameObject, false);	
		}
		if( m_sideMissionBriefDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_sideMissionBriefDialog.gameObject, false);	
		}
		if( m_characterDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, false);	
		}
		if( m_characterSmallDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_characterSmallDialog.gameObject, false);	
		}
		if( m_helpManager != null )
		{
			m_helpManager.Close();
		}
		if( m_pauseDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_pauseDialog.gameObject, false);	
		}
		if( m_helicopterAssign != null )
		{
			GameObjectUtils.SetActiveRecursively(m_helicopterAssign.gameObject, false);	
		}
		if( m_groundReportDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_groundReportDialog.gameObject, false);	
		}
		if( m_confirmQuitDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_confirmQuitDialog.gameObject, false);	
		}
		if( m_shared != null )
		{
			GameObjectUtils.SetActiveRecursively(m_shared.gameObject, false);	
		}
	}
	
	/// <summary>
	/// Each &amp;&amp; pair binds before the ||, so every term is a null check plus an active
	/// check. Dialogs not listed, such as yes/no, continue, options and the mission dialogs, are
	/// detected through m_shared: their Show methods parent it under them, so it stops being active
	/// in the hierarchy once that dialog hides itself.
	/// </summary>
	public bool IsShowing()
	{
		return m_shared != null && m_shared.gameObject.activeInHierarchy ||
			m_characterDialog != null && m_characterDialog.gameObject.activeInHierarchy ||
			m_characterSmallDialog != null && m_characterSmallDialog.gameObject.activeInHierarchy ||
		       (m_helpManager != null && m_helpManager.IsOpen()) ||
				m_pauseDialog != null && m_pauseDialog.gameObject.activeInHierarchy ||
				m_helicopterAssign != null && m_helicopterAssign.gameObject.activeInHierarchy ||
				m_groundReportDialog != null && m_groundReportDialog.gameObject.activeInHierarchy ||
				m_fillSpeedUp != null && m_fillSpeedUp.gameObject.activeInHierarchy || 
				m_refuelDialog != null && m_refuelDialog.gameObject.activeInHierarchy || 
				m_confirmQuitDialog != null && m_confirmQuitDialog.gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// CloseAll comes first to keep a single dialog visible; m_shared is moved before activation so
	/// the recursive activation shows the shared parts with this dialog.
	/// </summary>
	public void ShowPause()
	{
		CloseAll();
		
		m_shared.parent = m_pauseDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_pauseDialog.gameObject, true);	
	}	
	
	public void ShowFillSpeedUp()
	{
		CloseAll();
		
		m_shared.parent = m_fillSpeedUp.transform;
		GameObjectUtils.SetActiveRecursively(m_fillSpeedUp.gameObject, true);	
		m_fillSpeedUp.Init();
	}
	
	public void ShowRefuelDialog(FillHelicopterFuelDialog.HelicopterRefueledCallback callback, GlobeLocationData locationData)
	{
		CloseAll();
		
		m_shared.parent = m_refuelDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_refuelDialog.gameObject, true);	
		// The refuel dialog stores the callback and calls it, with this same locationData, only
		// after a paid refuel succeeds.
		m_refuelDialog.Init(callback,locationData);
	}
	
	/// Show yesno dialog
	public void ShowYesNo( string message, string yesLabelString, string noLabelString, YesNoCallback callback)
	{
		CloseAll();
		
		m_shared.parent = m_yesNo.transform;
		GameObjectUtils.SetActiveRecursively(m_yesNo.gameObject, true);	
		// Passes -1 where the other overload passes the caller's infectionLevel.
		m_yesNo.Init(message,yesLabelString,noLabelString, -1f, callback);
	}
	
	/// Show yesno dialog
	public void ShowYesNo( string message, string yesLabelString, string noLabelString, float infectionLevel, YesNoCallback callback)
	{
		CloseAll();
		
		m_shared.parent = m_yesNo.transform;
		GameObjectUtils.SetActiveRecursively(m_yesNo.gameObject, true);	
		m_yesNo.Init(message,yesLabelString,noLabelString, infectionLevel, callback);
	}
	
	/// Show helicopter assign dialog
	public void ShowHelicopterAssign(string message, GlobeLocationData location, YesNoCallback callback)
	{
		CloseAll();
		
		m_shared.parent = m_helicopterAssign.transform;
		GameObjectUtils.SetActiveRecursively(m_helicopterAssign.gameObject, true);	
		m_helicopterAssign.Init(message, location, callback);
	}
	
	/// Show ground report dialog
	public void ShowGroundReport(GlobeLocationData location)
	{
		CloseAll();
		
		m_shared.parent = m_groundReportDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_groundReportDialog.gameObject, true);	
		m_groundReportDialog.Init(location);
	}
	
	/// Show continue prompt
	public void ShowContinue(string message, string buttonString, ContinueCallback callback)
	{
		CloseAll();
		
		m_shared.parent = m_continue.transform;
		GameObjectUtils.SetActiveRecursively(m_continue.gameObject, true);	
		m_continue.Init(message, buttonString, callback);
	}
	
	/// Show continue prompt
	public void ShowContinue(string message, ContinueCallback callback)
	{		
		// Like the three-argument overload, this one calls CloseAll, so any dialog
		// already open is hidden.
		CloseAll();
		
		m_shared.parent = m_continue.transform;
		GameObjectUtils.SetActiveRecursively(m_continue.gameObject, true);	
		// Passes the fixed text "Continue" as the button string.
		m_continue.Init(message, "Continue", callback);
	}
	
	/// Show the character dialog
	public void ShowCharacter(string message, bool tickerText = true, float autoContinueAfterTime=0 )
	{
		// The character dialogs are not given m_shared, so it stays hidden from CloseAll; only
		// this method checks its dialog for null.
		CloseAll();
		
		if( m_characterDialog != null )
		{
			GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, true);	
			// Passes an empty goto text and no callback, the two arguments ShowCharacterGoto
			// supplies.
			m_characterDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
		}
	}	
	
	/// Show the small character dialog
	public void ShowCharacterSmall(string message, bool tickerText = true, float autoContinueAfterTime=0 )
	{
		CloseAll();
		
		GameObjectUtils.SetActiveRecursively(m_characterSmallDialog.gameObject, true);	
		m_characterSmallDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
	}	
	
	/// Show the character dialog with goto link
	public void ShowCharacterGoto(string message,  string gotoText, ContinueCallback callback, bool tickerText = true, float autoContinueAfterTime=0 )
	{
		CloseAll();
		
		GameObjectUtils.SetActiveRecursively(m_characterDialog.gameObject, true);	
		m_characterDialog.Init(message, tickerText, autoContinueAfterTime, gotoText, callback);
	}
	
	private ConfirmQuitDialog m_confirmQuitDialog;
	
	public void ShowConfirmQuitDialog()
	{
		CloseAll();
		
		m_shared.parent = m_confirmQuitDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_confirmQuitDialog.gameObject, true);
		m_confirmQuitDialog.Init();
	}
	
	/// Hide character dialog
	public void CloseCharacter()
	{
		// Closes every dialog, not only the character ones, because it simply delegates to
		// CloseAll.
		CloseAll();
	}
	
	/// Launches a dialog initialized with a set of options
	public void ShowOptions( string message, List<string> options, OptionsCallback callback)
	{		
		// Hiding the options dialog in CloseAll runs its OnDisable, which destroys the previous
		// option buttons, so Init starts from an empty set.
		CloseAll();
		
		m_shared.parent = m_optionsDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_optionsDialog.gameObject, true);	
		m_optionsDialog.Init( message, options, callback );
	}
	
	/// Launches the accept mission dialog
	public void ShowProtectionMissionDetails(GlobeLocationData locationData)
	{		
		CloseAll();

		m_shared.parent = m_protectionMissionDetailsDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_protectionMissionDetailsDialog.gameObject, true);	
		m_protectionMissionDetailsDialog.Init( locationData );
	}	
	
	public void ShowProtectionMissionSuccess(GlobeLocationData locationData, ContinueCallback callback)
	{		
		CloseAll();

		m_shared.parent = m_missionSuccessDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_missionSuccessDialog.gameObject, true);	
		m_missionSuccessDialog.Init( locationData, callback );	
	}	
	
	/// Launches the accept side mission dialog
	public void ShowSideMissionBrief(GlobeLocationData missionLocation,  SideMissionDetailsDialog.AcceptMissionCallback callback)
	{		
		CloseAll();

		m_shared.parent = m_sideMissionBriefDialog.transform;
		GameObjectUtils.SetActiveRecursively(m_sideMissionBriefDialog.gameObject, true);	
		m_sideMissionBriefDialog.Init( missionLocation,  callback );		
	}		
	
	public void ShowHelpDialog()
	{
		CloseAll();
		
		// Help is opened through HelpManager without m_shared; IsShowing sees it through IsOpen.
		m_helpManager.Open();
		
		// Every opening is logged as an analytics event with no parameters.
		AnalyticsTracker.Instance().LogEvent("HELP DIALOG PRESSED", null);
	}
	
	/// Toggle the pause button on or off
	void Update()
	{
		// The pause button is enabled only while a stage is in progress, outside the tutorial,
		// with time remaining above zero and away from the LocationSearchScreen; any one condition
		// failing disables it.
		bool active = GameStateDataController.Instance().IsStageInProgress() &&
						!GameStateDataController.Instance().IsTutorial() &&
						TimeData.Instance().GetTimeRemaining() > 0 &&
						!FrontEndStateController.Instance().IsAtScreen("LocationSearchScreen");
				
		OverlayPauseButton.Instance().SetButtonEnabled(active);
	}
}
