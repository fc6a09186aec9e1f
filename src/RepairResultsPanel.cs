/*
 * When the results screen sends OnShow, adds one list widget per installation. The first
 * m_numRepaired widgets are marked saved, and each saved one waits for its war point award to
 * finish ticking. The panel then adds the medal widget, waits, reports itself finished to the
 * results screen and hides.
 */
using UnityEngine;
using System.Collections;

public class RepairResultsPanel : MonoBehaviour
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
		// Assumes the mode results are RepairResults. Any other type throws InvalidCastException
		// here.
		RepairResults repairResults = (RepairResults)missionResults.m_modeResults;
	
		// Turret widgets get an empty label string.
		string characterString = string.Empty;

		for(int i=0;i<repairResults.m_numInstallations;++i)
		{
			// Repaired entries count from the front: with 3 installations and 2 repaired, indices
			// 0 and 1 show as saved and index 2 does not.
			bool saved = i < repairResults.m_numRepaired;
			
			GameObject widgetGO = resultsScreen.AddWidgetToList("RepairTurretResultsWidget", m_spacing );
			CivilianResultWidget civilianWidget = widgetGO.GetComponent<CivilianResultWidget>();
			civilianWidget.Init( saved, characterString );
			
			if( saved )
			{
				//sleep a little before adding the war points
				yield return new WaitForSeconds(m_warPointRewardDelay);
				
				resultsScreen.AddWarPoints( repairResults.GetWarPointsPerRepaired() );
				// Waits one frame at a time until the war point counter stops, so awards never
				// overlap.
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
		
		// Hiding this object comes last because deactivating it stops the coroutines running on
		// it.
		resultsScreen.PanelFinished();
		GameObjectUtils.SetActiveRecursively(gameObject,false);
	}
}
