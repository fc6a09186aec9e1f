/*
 * When the screen's transition finishes, the globe grid is shown and a coroutine launches one
 * missile at each infected city, 0.25 seconds apart. Each missile starts from the start marker
 * whose position has the smallest angle to that city. The coroutine then waits until every spawned
 * missile reports finished and pads the sequence to a minimum length. It then moves to the results
 * or stage-select screen, depending on the remaining time. Spawned missiles are kept in a list so
 * OnDisable can destroy them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class DoomsdayScreen : MonoBehaviour
{
	public GameObject m_missilePrefab;

	/// <summary>
	/// Holds each missile spawned by UpdateDoomsday; 128 is only the starting capacity, so more
	/// infected cities still fit.
	/// </summary>
	List<DoomsdayMissileMapObject> m_missiles = new List<DoomsdayMissileMapObject>(128);

	void OnDisable()
	{
		foreach (DoomsdayMissileMapObject missile in m_missiles)
		{
			// Unity's overloaded null check also skips missiles that were already destroyed
			// elsewhere.
			if (missile != null)
			{
				GameObject.Destroy(missile.gameObject);
			}
		}
	}

	void OnTransitionToScreenStarted()
	{
	
	}
	
	void OnTransitionToScreenFinished()
	{
		GlobeController.Instance().ShowGrid();
		// Runs the whole launch-and-wait sequence over many frames, so this handler returns at
		// once.
		StartCoroutine(UpdateDoomsday());
	}
	
	IEnumerator	 UpdateDoomsday()
	{
		MusicManager.Instance().OnDoomsday();
		GlobeController.Instance().SetTargetZoomScale(0.0f);

		float startTime = Time.time;

		// The array is fetched once and then re-sorted in place for each city, so its order
		// changes between iterations.
		GlobeDoomsdayMissileLocation[]	missileStartLocations = GlobeLocationRenderer.Instance().GetComponentsInChildren<GlobeDoomsdayMissileLocation>();
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();

		foreach (GlobeLocationData location in locations)
		{
			if (location.GetLocationType() == GlobeLocationData.eLocationType.CITY && 
				location.IsInfected())
			{
				// get location
				Vector3 locationPosition = Globe.Instance().GetPosition(location.GetCoords());

				// find the best start location
				System.Array.Sort(missileStartLocations, (GlobeDoomsdayMissileLocation a, GlobeDoomsdayMissileLocation b) =>
					{
	                    // Orders markers by ascending angle between the marker's position vector
	                    // and the city's position vector, so index 0 ends up as the closest marker
	                    // by angle.
	                    float aToLocationAngle = Vector3.Angle(a.transform.position, locationPosition);
						float bToLocationAngle = Vector3.Angle(b.transform.position, locationPosition);
	                    if (aToLocationAngle < bToLocationAngle)
	                    {
							return -1;
						}
	                    else if (bToLocationAngle < aToLocationAngle)
	                    {
							return 1;
						}
						return 0;
					});

				// create missile
				GameObject missileGO = Instantiate(m_missilePrefab, Vector3.zero, Quaternion.identity) as GameObject;
				DoomsdayMissileMapObject missile = missileGO.GetComponent<DoomsdayMissileMapObject>();
				
				// start in the first start location
				missile.Init(missileStartLocations[0].transform.position, location);

				// store
				m_missiles.Add(missile);

				// Staggers launches. With 8 infected cities, the last missile starts about 1.75
				// seconds after the first.
				yield return new WaitForSeconds(0.25f);
			}
		}
		
		// Polls once per frame until every missile in the list reports finished.
		while (!IsFinished())
		{
			yield return 0;
		}
		
		float timePassed = Time.time - startTime;

		// Pads the sequence to at least five seconds. A run of 3 seconds waits 2 more; a run of 7
		// seconds still waits a fixed 2.
		if (timePassed < 5.0f)
		{
			yield return new WaitForSeconds(5.0f - timePassed);
		}
		else 
		{
			yield return new WaitForSeconds(2.0f);
		}

		// are we victorious ?

		if (TimeData.Instance().GetTimeRemaining() <= 0.0f)
		{
			// No time remaining leads to the results screen; any time left returns to stage
			// selection.
			FrontEndStateController.Instance().TransitionToNewScreen("StageResultsScreen");
		}
		else
		{
			FrontEndStateController.Instance().TransitionToNewScreen("StageSelectScreen");	
		}
	}

	bool IsFinished()
	{
		foreach (DoomsdayMissileMapObject missile in m_missiles)
		{
			// An empty list counts as finished, so with no infected cities the coroutine goes
			// straight to the timing step.
			if (!missile.IsFinished())
			{
				return false;
			}
		}
		return true;
	}
}
