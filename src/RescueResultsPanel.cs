/*
 * When the results screen sends OnShow, adds one widget per civilian and marks the first
 * m_numSaved as saved. Each saved civilian earns the flat per-objective war points, and the panel
 * waits for that count to stop ticking. Afterwards it adds the medal widget, waits, reports itself
 * finished and hides. The widget label comes from the mission data when it supplies one.
 */
using UnityEngine;
using System.Collections;

public class RescueResultsPanel : MonoBehaviour
{
	public float m_spacing = 50f;
	public float m_warPointRewardDelay = 1f;
	public float m_civilianTime = 2f;	
	public float m_medalDelayTime = 0.5f;
	public float m_timeToDisplayMedals = 3f;

	private void OnShow(ResultsScreen15 resultsScreen)
	{
		StartCoroutine(UpdateResults(resultsScreen));
	}

	private IEnumerator UpdateResults(ResultsScreen15 resultsScreen)
	{
		CurrentMissionResults missionResults = CurrentMissionResults.Instance();
		// Assumes the mode results are RescueResults. Any other type throws InvalidCastException.
		RescueResults rescueResults = (RescueResults)missionResults.m_modeResults;

		GameObject missionData = CurrentMissionSetup.Instance().GetMissionData();

        // Label precedence, from lowest to highest: the default "Civilian", then the localised
        // text, then the m_label of a CivilianResultCharacterName on the mission data.
        string characterString = "Civilian";
        if (BuildSettings.UseLocalisedStrings())
        {
            characterString = Localization.instance.Get("TEXT_Civilian");
        }

		if(missionData!=null)
		{
			CivilianResultCharacterName civilianLabelData = missionData.GetComponent<CivilianResultCharacterName>();
			if(civilianLabelData!=null)
			{
				characterString = civilianLabelData.m_label;
			}
		}

		for(int i=0;i<rescueResults.m_numCivilians;++i)
		{
			// Saved civilians come first: with 4 civilians and 1 saved, only index 0 shows as
			// saved.
			bool saved = i < rescueResults.m_numSaved;
			
			GameObject widgetGO = resultsScreen.AddWidgetToList("CivilianResultsWidget", m_spacing );
			CivilianResultWidget civilianWidget = widgetGO.GetComponent<CivilianResultWidget>();
			civilianWidget.Init( saved, characterString );
			
			if( saved )
			{
				//sleep a little before adding the war points
				yield return new WaitForSeconds(m_warPointRewardDelay);
				
				// Unlike the repair panel, the amount here comes from WarPointParams, not from the
				// mode results.
				resultsScreen.AddWarPoints( WarPointParams.Instance().m_warPointsPerMissionObjective );
				while( resultsScreen.IsWarPointsTicking() )
				{
					yield return 0;
				}
			}
			
			yield return new WaitForSeconds(m_civilianTime);	
		}

		//sleep a little before adding the medal
		yield return new WaitForSeconds(m_medalDelayTime);
		
		resultsScreen.AddWidget("MissionResultMedal");
		
		yield return new WaitForSeconds(m_timeToDisplayMedals);	
		
		resultsScreen.PanelFinished();
		// Deactivation comes last because it stops this object's coroutines.
		GameObjectUtils.SetActiveRecursively(gameObject,false);
	}
}
