/*
 * Pauses play while open: OnEnable disables FETimeManager, remembering its earlier state, and adds
 * a zero time-scale pause request keyed by this object, and OnDisable removes that request and
 * restores the state. Quitting the campaign goes through a yes/no dialog whose answer either quits
 * to DoomsdayScreen or reopens this dialog.
 */
using UnityEngine;

class PauseDialog : MonoBehaviour 
{
	bool m_timeManagerEnabledWhenOpened;
	
	GameObject m_quitButton;
	GameObject m_r2NetworkButton;
	
	void Awake()
	{
		m_quitButton = GameObjectUtils.FindChildGameObject(transform,"QuitCampainButton");
		m_r2NetworkButton = GameObjectUtils.FindChildGameObject(transform,"CloudButton");
	}
	
	void OnEnable()
	{
		if (FETimeManager.Instance())
		{
			m_timeManagerEnabledWhenOpened = FETimeManager.Instance().enabled;
			
			FETimeManager.Instance().enabled = false;
			
			TimeScaleController.Instance().AddPauseRequest(this.gameObject, 0f);
			// The quit button appears only while a stage is in progress.
			GameObjectUtils.SetActiveRecursively(m_quitButton, GameStateDataController.Instance().IsStageInProgress() );
		}
		
		if( !BuildSettings.EnableCloudBackup() )
		{
			// The cloud button is hidden when cloud backup is disabled.
			GameObjectUtils.SetActiveRecursively(m_r2NetworkButton, false );
		}		
	}
	
	void OnDisable()
	{
		TimeScaleController.Instance().RemovePauseRequest(this.gameObject);

		if (FETimeManager.Instance() != null)
		{
			FETimeManager.Instance().enabled = m_timeManagerEnabledWhenOpened;
		}
	}
	
	void OnCloseClicked()
	{		
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}	
	
	void OnTutorialClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
		
		MetaGameTutorialWidget.Instance().Show(false);
	}	
	
	void OnQuitCampaignClicked()
	{
		if( BuildSettings.UseLocalisedStrings() )
		{
			// ShowYesNo calls CloseAll, which hides this dialog and so runs OnDisable, removing
			// this dialog's pause request while the question is open.
			DialogManager.Instance().ShowYesNo(Localization.instance.Get("TEXT_Confirm_Quit_Campaign"), Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), ConfirmQuitCampaign);
		}
		else
		{
			DialogManager.Instance().ShowYesNo("You will lose the soldiers you recruited, guns bought, and money earned in this campaign. Are you sure?", "Yes","No", ConfirmQuitCampaign);
		}
	}

	
	void ConfirmQuitCampaign(bool yes)
	{
		if( yes )
		{
			ExtractionData.Instance().QuitStage();
			
			FrontEndStateController.Instance().TransitionToNewScreen("DoomsdayScreen");
			
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
		else
		{
			// Answering no reopens the pause dialog through DialogManager, which pauses again
			// through OnEnable.
			DialogManager.Instance().ShowPause();
		}
	}
	
}
