/*
 * Helicopter choice screen. When its transition finishes it shows a one-time character dialog once
 * the Littlebird is owned, and the back button pops the screen.
 */
using UnityEngine;

class HelicopterSelectScreen : MonoBehaviour
{
	private void Awake()
	{
	}
	
	private void OnTransitionToScreenStarted()
	{
	}
	
	private void OnTransitionToScreenFinished()
	{
		if (!PettyData.Instance().m_playerHasSeenLittlebirdHelp && EquipmentDatabase.Instance().IsOwned("Littlebird"))
		{
			// The flag is set before the dialog shows, so the message appears only while it is
			// still unset.
			PettyData.Instance().m_playerHasSeenLittlebirdHelp = true;
			
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Littlebird_Unlocked"), true, 0.0f);
			}
			else 
			{
				DialogManager.Instance().ShowCharacter("Well done, you've unlocked the Littlebird!\nThis is a clean up helicopter.\nIf you send it to a location with residual infection, it will clean it up to prevent it reconnecting to another Pod.", true, 0.0f);
			}
			
		}
	}
	
	private void OnBackClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}
}
