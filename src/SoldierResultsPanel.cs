/*
 * Runs the soldier section of the results screen. After a one-second pause, it adds a
 * SoldierResultWidget for each soldier result, waiting for each widget to finish animating and for
 * any open training popup to close. If the team was not extracted, or any soldier's health is at
 * or below zero, it shows the choose-fate prompt. It then waits until every widget is ready to
 * continue before notifying the results screen. Continue or Escape applies the mission results
 * once and loads the front end.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class SoldierResultsPanel : MonoBehaviour
{
	private GameObject m_chooseSoldiersFateState;
	
	private ResultsSoldierTrainingScreen m_soldierTrainingScreen;
	
	/// <summary>
	/// Ensures the results are applied and the front end loaded only once.
	/// </summary>
	private bool m_continueClicked = false;

	public float m_spacing = 40f;

	public float m_totalXPSpacing = 60f;

	private void Awake()
	{
		m_chooseSoldiersFateState = GameObjectUtils.FindChildGameObject(transform, "ChooseSoldiersFateState");
	}

	private void OnShow(ResultsScreen15 resultsScreen)
	{
		GameObjectUtils.SetActiveRecursively(m_chooseSoldiersFateState,false);
		StartCoroutine(ShowSoldierResults(resultsScreen));
	}

	private IEnumerator ShowSoldierResults(ResultsScreen15 resultsScreen)
	{
		m_soldierTrainingScreen = gameObject.GetComponentInChildren<ResultsSoldierTrainingScreen>();
		// The training popup starts hidden; a level-up click opens it.
		GameObjectUtils.SetActiveRecursively(m_soldierTrainingScreen.gameObject,false);
		
		//sleep a little before firing up with the results
		yield return new WaitForSeconds(1.0f);
		
		CurrentMissionResults missionResults = CurrentMissionResults.Instance();

		List<SoldierResultWidget> soldierWidgets = new List<SoldierResultWidget>(4);
		
		// Starts true when the team was not extracted, because every surviving soldier then shows
		// as MIA.
		bool soldierKilled = !missionResults.m_teamExtracted;

		foreach(CurrentMissionResults.SoldierResult result in missionResults.m_soldierResults)
		{	
			GameObject widgetGO = resultsScreen.AddWidgetToList("SoldierResultWidget", m_spacing );
			
			GameObjectUtils.SetActiveRecursively(widgetGO, true);
			
			SoldierResultWidget soldierWidget = widgetGO.GetComponent<SoldierResultWidget>();
			soldierWidget.Init( resultsScreen, result, missionResults.m_teamExtracted, m_soldierTrainingScreen);
			
			soldierWidgets.Add( soldierWidget );

			if( result.m_health <= 0.0f )
			{
				soldierKilled = true;
			}
			
			// Waits for the widget's animation to stop, or for OnStartNextWidget, before adding
			// the next soldier.
			while(!soldierWidget.IsFinishedAnimating())
			{
				yield return 0;
			}
			
			// The list pauses while the training popup is open.
			while(m_soldierTrainingScreen.gameObject.activeInHierarchy)
			{
				yield return 0;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
					
		//if any of the dudes are dead, display the panel to choose their fate
		GameObjectUtils.SetActiveRecursively(m_chooseSoldiersFateState,soldierKilled);
	
		// Checks widgets in order. Alive soldiers are ready at once, while KIA and MIA soldiers
		// wait for the player's choice.
		foreach(SoldierResultWidget widget in soldierWidgets)
		{
			while(!widget.IsReadyToContinue())
			{
				yield return 0;
			}
		}

		GameObjectUtils.SetActiveRecursively(m_chooseSoldiersFateState,false);

		resultsScreen.PanelFinished();
	}
	
	private void OnContinueClicked()
	{
		if(m_continueClicked)
		{
			return;	
		}
		
		m_continueClicked = true;
		
		// Stops ShowSoldierResults so it cannot go on to call PanelFinished after continuing.
		StopAllCoroutines();
		
		CurrentMissionResults.Instance().ApplyResults();
		FlowController.Instance().LoadFrontEnd();
	}

	private void Update()
	{
		// m_soldierTrainingScreen is assigned only once ShowSoldierResults has started. Escape
		// closes the popup if it is showing and otherwise acts as Continue.
		if (Input.GetKeyDown(KeyCode.Escape))
		{	
			if(m_soldierTrainingScreen.IsShowing())
			{
				m_soldierTrainingScreen.OnBackClicked();
			}
			else
			{
				OnContinueClicked();
			}		
		}
	}
}
