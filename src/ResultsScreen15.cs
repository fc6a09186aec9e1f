/*
 * Runs the post-mission results screen as a queue of panels shown one at a time inside a list
 * widget. Start fills m_panelsToShow from the mode results, adds a rewards panel when something
 * was earned, and always ends with the soldier panel. StartNextPanel pops the head of the queue,
 * adds it to the list and sends it OnShow. Each panel uses the public API to add widgets and war
 * points, then calls PanelFinished. That call clears the list for the next panel or, once the
 * queue is empty, reveals the continue button, which applies the results and loads the front end.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ResultsScreen15 : MonoBehaviour
{
	private ScenePrefabContainer m_prefabs = null;
	private ListWidget m_list = null;
	private GameObject m_continueButton = null;
	private UILabel m_warpointsLabel;
	private int m_warPoints = 0;
	
	private List<string> m_panelsToShow = new List<string>(16);

	private IEnumerator Start()
	{
		// With no extraction data loaded, the screen was opened on its own. It loads the data
		// scene additively, waits for it, then builds one mission result and three soldiers so the
		// panels have data.
		if( ExtractionData.Instance() == null )
		{
			Debug.LogWarning("DEBUG LOADING RESULTS SCREEN");

			Device.ClearShaderCache();
			Application.LoadLevelAdditive("ExtractionData15");

			// Wait for data scene to load
			while( ExtractionData.Instance() == null )
			{
				yield return 0;
			}

			Debug.LogWarning("IGNORE ERRORS BEFORE THIS");

			//-------------------------------------
			// Fake mission results for TESTING
			//   - this assumes the MissionData scene is loaded in the background
			
			ModeResults results = new ExterminationResults(0.5f, 0);
			CurrentMissionResults.Instance().MissionFinished(results,true);
			CurrentMissionResults.Instance().OnCreditsPickup();
			CurrentMissionResults.Instance().OnZomberryPickup();

			MissionRewards rewards = new MissionRewards();
			rewards.m_credits = 10;
			rewards.m_researchPoints = 10;
			rewards.m_zomberries = 10;
			rewards.m_equipmentUnlock = "GunTurretL2Tower";
			CurrentMissionSetup.Instance().Init(0, 0, eLocale.CITY, eMode.REPAIR, eTimeOfDay.NIGHT, null, 1, null, null);
			
			SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier(0,0);
			CurrentMissionResults.Instance().AddSoldierResult(soldier, UnityEngine.Random.Range(0.5f, 1.0f), 0, 0);
			
			SoldierData deadSoldier = SoldierRoster.Instance().CreateNewSoldier(0,0);
			CurrentMissionResults.Instance().AddSoldierResult(deadSoldier, -1, UnityEngine.Random.Range(1000,10000), 0);
			
			SoldierData otherSoldier = SoldierRoster.Instance().CreateNewSoldier(0,0);
			CurrentMissionResults.Instance().AddSoldierResult(otherSoldier, UnityEngine.Random.Range(0.5f, 1.0f), UnityEngine.Random.Range(1000,10000), 0);
		}
		
		// The continue button stays hidden until every queued panel has finished.
		m_prefabs = gameObject.GetComponentInChildren<ScenePrefabContainer>();
		m_list = gameObject.GetComponentInChildren<ListWidget>();
		m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
		GameObjectUtils.SetActiveRecursively(m_continueButton, false);
		m_warpointsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "WarPointsLabel");
		m_warpointsLabel.text = "0";

		if( CurrentMissionResults.Instance().IsSuccess() ) 
		{
			MusicManager.Instance().OnSuccessfullMission();
		}
		else 
		{
			MusicManager.Instance().OnFailedMission();
		}

		m_panelsToShow.Clear();
		CurrentMissionResults.Instance().m_modeResults.GetPanelsList( ref m_panelsToShow );

		if( CurrentMissionResults.Instance().HasPickedUpReward() || 
			(CurrentMissionSetup.Instance().m_rewards != null && CurrentMissionSetup.Instance().m_rewards.HasRewards()) )
		{
			m_panelsToShow.Add("RewardsPanel");
		}

		m_panelsToShow.Add("SoldierResultsPanel");
		
		StartNextPanel();
	}

	private void StartNextPanel()
	{
		// Needs at least one queued name. Start always queues the soldier panel, and PanelFinished
		// calls this only when names remain.
		GameObject nextPanel = AddWidgetToList(m_panelsToShow[0], 0.0f);
		m_panelsToShow.RemoveAt(0);

		GameObjectUtils.SetActiveRecursively(nextPanel, true);
		nextPanel.SendMessage("OnShow", this);
	}
	
	public int GetWarPoints()
	{
		return m_warPoints;
	}
	
	public void SetWarPoints( int points ) 
	{
		// Only the difference is awarded to the player, so callers may pass a running total every
		// frame; going from 120 to 150 awards 30.
		PlayerData15.Instance().AwardPoints( points - m_warPoints );
		m_warPoints = points;
		m_warpointsLabel.text = NGUIUtils.GetNiceNumber(Mathf.CeilToInt((float)points));
	}
	
	public void AddWarPoints( int points ) 
	{
		UILabelNumberTicker ticker = m_warpointsLabel.GetComponent<UILabelNumberTicker>();
		// The label ticks from the old total to the new one while the player gets the points at
		// once. IsWarPointsTicking lets a panel wait for the ticker.
		ticker.Go(m_warPoints, m_warPoints + points);
		
		m_warPoints += points;
		PlayerData15.Instance().AwardPoints(points);
	}
	
	public bool IsWarPointsTicking() 
	{
		UILabelNumberTicker ticker = m_warpointsLabel.GetComponent<UILabelNumberTicker>();
		return ticker.IsUpdating();
	}
	
	//==============================
	// API for Panels
	//==============================
	//-------------------------------
	# region API for Panels
	public GameObject AddWidget( string widgetName )
	{
		GameObject widget = m_prefabs.Instantiate(widgetName, transform, Vector3.zero, Quaternion.identity, Vector3.one);
		// Spawned under the screen, then reparented beside the list rather than into it, so it
		// stays outside the list layout. Unlike queued panels, these widgets need not handle
		// OnShow.
		widget.transform.parent = m_list.transform.parent;
		
		widget.SetActive(true);
		widget.SendMessage("OnShow", this, SendMessageOptions.DontRequireReceiver);

		return widget;
	}

	public GameObject AddWidgetToList( string widgetName, float spacing ) 
	{
		GameObject widget = m_prefabs.Instantiate(widgetName, transform, Vector3.zero, Quaternion.identity, Vector3.one);
		m_list.AddElement(widget.transform, spacing);
		return widget;
	}
	
	public void AddWidgetToList(GameObject widgetGO, float spacing)
	{
		m_list.AddElement(widgetGO.transform, spacing);
	}

	public void PanelFinished()
	{
		if (m_panelsToShow.Count > 0)
		{
			// Emptied so each panel starts from a fresh list layout.
			m_list.Clear();
			StartNextPanel();
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(m_continueButton, true);
		}
	}
	#endregion
	
	//==============================
	// Button messages
	//==============================
	private void OnContinueClicked() 
	{
		// Turning off the collider keeps a second tap from applying the results again.
		m_continueButton.collider.enabled = false;

		CurrentMissionResults.Instance().ApplyResults();
		FlowController.Instance().LoadFrontEnd();
	}
}
