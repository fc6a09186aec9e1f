/*
 * Runs the research tree screen. Its panels are rebuilt whenever a transition to it starts. Cancel
 * pops back a screen unless a dialog is showing. The first time the transition finishes, an intro
 * character message is shown, and a flag records that it was seen.
 */
using UnityEngine;

internal class ResearchTreeScreen15 : MonoBehaviour
{
	UIPanelRebuilder	m_panelRebuilder;

	void Awake()
	{
		// The rebuilder is added at runtime rather than expected on the prefab.
		m_panelRebuilder = gameObject.AddComponent<UIPanelRebuilder>();
	}

	void OnCancelClicked()
	{
		if (!DialogManager.Instance().IsShowing())
		{
			FrontEndStateController.Instance().PopScreen();
		}
	}

	void OnTransitionToScreenStarted()
	{
		m_panelRebuilder.Rebuild();
	}
	
	void OnTransitionToScreenFinished()
	{
		if (!PettyData.Instance().m_playerHasSeenResearchHelp)
		{
			// The flag is set before the message is shown, so later visits skip the intro.
			PettyData.Instance().m_playerHasSeenResearchHelp = true;

            if (BuildSettings.UseLocalisedStrings())
            {
                DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Research_Intro"), true, 5.0f);
            }
            else
            {           
			    DialogManager.Instance().ShowCharacter("Welcome to the research screen, where you can upgrade your weapons and buy new ones.\n" +
			                                           "Upgrading your weapons requires Research Points, which you can earn by playing missions.\n" +
			                                           "To get started, select a primary weapon from the top row or a secondary weapon from the bottom.\n",
			                                       true, 5.0f);
            }
		}
	}

}
