/*
 * Plays the stage-opening briefing on the globe. The first time the screen finishes its transition
 * after Reset, UpdateShowOutbreaks pans across potential outbreak locations during a dialogue. It
 * then chains to UpdateShowInfections, which tours clusters of linked infected cities and pushes
 * the mission screen. Later arrivals push the mission screen at once. m_shownBriefing decides
 * whether the briefing plays and is cleared by Reset. m_createdOutpostID records an outpost built
 * instantly by OnBuyTowerNodeSelected, so it can be removed if this screen is entered again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class StageIntroScreen : MonoBehaviour
{
	private bool m_shownBriefing;

	/// <summary>
	/// -1 means no instantly built outpost is waiting to be removed.
	/// </summary>
	private int m_createdOutpostID = -1;

	public void Reset()
	{
		m_shownBriefing = false;
	}

	private void OnTransitionToScreenFinished()
	{
		GlobeController.Instance().ShowGrid();
		// Stops any briefing coroutine left from an earlier visit before deciding what to run.
		StopAllCoroutines();
		if (m_createdOutpostID != -1)
		{
			// Arriving here again after OnBuyTowerNodeSelected undoes that outpost and clears the
			// marker.
			TowerLocationDataController.Instance().RemoveTower(m_createdOutpostID);
			m_createdOutpostID = -1;
		}
		if (!m_shownBriefing)
		{
			m_shownBriefing = true;
			StartCoroutine(UpdateShowOutbreaks());
		}
		else
		{
			FrontEndStateController.Instance().PushScreen("MissionScreen");
		}
	}

	private IEnumerator UpdateShowOutbreaks()
	{
		yield return new WaitForSeconds(3f);
		while (RandomZomberryRewardWidget.Instance().IsShowing())
		{
			yield return 0;
		}
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Number_Of_New_Locations"), true, 0f);
		}
		else
		{
			DialogManager.Instance().ShowCharacter("Sir, We have a number of new locations where new cases have been reported.\nThe local authorities are working hard to keep the situation under control but we need to be prepared for more Outbreaks.", true, 0f);
		}
		// While the dialogue stays open, the loop visits each potential location for 3 seconds.
		// The inner check stops early when the dialogue closes, and the outer loop starts again
		// from the first location. With no locations, it just yields once per frame until the
		// dialogue closes.
		while (DialogManager.Instance().IsShowing())
		{
			for (int i = 0; i < OutbreakDataController.Instance().GetNumPotentialOutbreakLocations() && DialogManager.Instance().IsShowing(); i++)
			{
				GlobeLocationData location = OutbreakDataController.Instance().GetPotentialOutbreakLocation(i);
				GlobeController.Instance().SetTarget(location.GetCoords(), Time.deltaTime * 5f);
				GlobeController.Instance().SetTargetZoomScale(0.4f);
				yield return new WaitForSeconds(3f);
			}
			yield return 0;
		}
		StartCoroutine(UpdateShowInfections());
	}

	private IEnumerator UpdateShowInfections()
	{
		GlobeDataController globeData = GlobeDataController.Instance();
		List<GlobeLocationData> infectedLocations = new List<GlobeLocationData>(64);
		foreach (GlobeLocationData location in globeData.GetLocations())
		{
			if (location.IsInfected())
			{
				infectedLocations.Add(location);
			}
		}
		if (infectedLocations.Count > 0)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Locations_Showing_You"), true, 0f);
			}
			else
			{
				DialogManager.Instance().ShowCharacter("The locations I'm showing you are already infected and needs our help immediately.\nThe civilians are evacuating but there are increasing casualties.", true, 0f);
			}
			List<GlobeLocationData> currentCluster = new List<GlobeLocationData>(64);
			// Each pass grows a cluster from the first remaining infected location. The for loop
			// re-reads Count, so cities added by AddFullyInfectedLinkedCitiesToList are expanded
			// as well.
			while (infectedLocations.Count > 0)
			{
				currentCluster.Clear();
				currentCluster.Add(infectedLocations[0]);
				for (int i = 0; i < currentCluster.Count; i++)
				{
					currentCluster[i].AddFullyInfectedLinkedCitiesToList(ref currentCluster);
				}
				Quaternion mostInfectedCoord = Quaternion.identity;
				int mostLinks = -1;
				for (int j = 0; j < currentCluster.Count; j++)
				{
					int numFullyInfectedLinks = currentCluster[j].GetNumFullyInfectedLinks();
					// The strict comparison keeps the earlier member when two have the same number
					// of fully infected links.
					if (numFullyInfectedLinks > mostLinks)
					{
						mostLinks = numFullyInfectedLinks;
						mostInfectedCoord = currentCluster[j].GetCoords();
					}
				}
				// Tilts the chosen city's rotation by −5 degrees about the X axis before it
				// becomes the camera target.
				mostInfectedCoord *= Quaternion.Euler(-5f, 0f, 0f);
				GlobeController.Instance().SetTarget(mostInfectedCoord, Time.deltaTime * 5f);
				// Larger clusters zoom in further. A single city gives 0.7 − 0.4/6 ≈ 0.63, and 6
				// or more cities reach 0.3 because Lerp clamps.
				GlobeController.Instance().SetTargetZoomScale(Mathf.Lerp(0.7f, 0.3f, (float)currentCluster.Count / 6f));
				while (!GlobeController.Instance().IsAtTarget())
				{
					yield return 0;
				}
				// If the player closed the dialogue, the remaining clusters are skipped and the
				// final message follows.
				if (!DialogManager.Instance().IsShowing())
				{
					break;
				}
				yield return new WaitForSeconds(3f);
				for (int k = 0; k < currentCluster.Count; k++)
				{
					// The cluster always contains infectedLocations[0], so each full pass shrinks
					// the list and the loop ends.
					infectedLocations.Remove(currentCluster[k]);
				}
			}
		}
		while (DialogManager.Instance().IsShowing())
		{
			yield return 0;
		}
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Clock_Is_Ticking"), true, 0f);
		}
		else
		{
			DialogManager.Instance().ShowCharacter("The clock is ticking towards Doomsday, when all remaining infections will be nuked. Our success will be judged on how many people we keep alive.", true, 0f);
		}
		// The mission screen is pushed straight after the last message opens, without waiting for
		// it to close.
		FrontEndStateController.Instance().PushScreen("MissionScreen");
	}

	private IEnumerator UpdateCreateOutpost()
	{
		// Waits for any open dialogue to close before turning on the tower buy buttons and
		// prompting for a first outpost.
		while (DialogManager.Instance().IsShowing())
		{
			yield return 0;
		}
		GlobeTowerRenderer.Instance().TurnOnTowerBuyButtons();
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Select_First_Outpost"), true, 0f);
		}
		else
		{
			DialogManager.Instance().ShowCharacter("Scroll the globe and select a location for our first Outpost so we can put a squad together.", true, 0f);
		}
	}

	private void OnBuyTowerNodeSelected(GlobeLocationData locationData)
	{
		// The ID is stored before building, so entering this screen again removes the outpost.
		m_createdOutpostID = locationData.GetID();
		GlobeTowerRenderer.Instance().TurnOffTowerBuyButtons();
		TowerLocationDataController instance = TowerLocationDataController.Instance();
		Equipment equipment = EquipmentDatabase.Instance().FindEquipment("OutpostTower");
		GlobeTowerData tower = instance.InstantBuildTower(m_createdOutpostID, equipment);
		FrontEndStateController.Instance().SetSelectedLocation(m_createdOutpostID);
		FrontEndStateController.Instance().SetSelectedTower(tower);
		FrontEndScreen screen = FrontEndStateController.Instance().FindScreen("SquadSelectScreen");
		SquadSelectScreen squadSelectScreen = screen.GetComponent<SquadSelectScreen>();
		// Squad selection is told to return to the mission screen. The helicopter selection screen
		// is pushed next.
		squadSelectScreen.ForceNextReturnScreen("MissionScreen");
		GlobeController.Instance().SetTarget(locationData.GetCoords(), Time.deltaTime * 5f);
		FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
	}
}
