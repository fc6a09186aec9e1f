/*
 * Keeps the tower sites on the globe in step with the tower data. Awake collects every
 * GlobeTowerLocation among its children. Start publishes the instance and subscribes to the tower
 * signals. Each handler maps a location ID through GlobeLocationRenderer to that site's component
 * and forwards the event. Sites holding a tower are tracked, so a profile update can clear them
 * all and rebuild from the active tower list. The buy-button setting is remembered so rebuilt or
 * emptied sites follow it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerRenderer : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, not Awake, so Instance returns null until this object's Start has run.
	/// </summary>
	private static GlobeTowerRenderer g_instance = null;

	public static GlobeTowerRenderer Instance()
	{
		return g_instance;
	}

	private GlobeLocationRenderer	m_locationRenderer	= null;
	private GlobeTowerLocation[]	m_towerLocations	= null;
	private List<GlobeTowerLocation> m_usedLocations	= new List<GlobeTowerLocation>(16);

	private bool					m_towerBuyButtonsVisible = false;

	private void Awake()
	{
		m_locationRenderer = gameObject.GetComponent<GlobeLocationRenderer>();
		m_towerLocations = gameObject.GetComponentsInChildren<GlobeTowerLocation>();
	}

	private void Start()
	{
		g_instance = this;

		// Each signal must already have been registered with ResisterSignal, because RegisterSlot
		// looks it up directly. SendSignal then finds the private handler of the same name by
		// reflection.
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
		SigslotController.RegisterSlot(this, "OnTowerAvailable");
		SigslotController.RegisterSlot(this, "OnTowerCreated");
		SigslotController.RegisterSlot(this, "OnTowerRemoved");
		SigslotController.RegisterSlot(this, "OnTowerDamaged");
		SigslotController.RegisterSlot(this, "OnTowerRepaired");
		SigslotController.RegisterSlot(this, "OnTowerBuilding");
		SigslotController.RegisterSlot(this, "OnTowerBuildingCanceled");

		// Buttons start hidden, then OnProfileUpdated builds the current towers and reapplies that
		// hidden state.
		TurnOffTowerBuyButtons();
		OnProfileUpdated();
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
		SigslotController.UnRegisterSlot(this, "OnTowerAvailable");
		SigslotController.UnRegisterSlot(this, "OnTowerCreated");
		SigslotController.UnRegisterSlot(this, "OnTowerRemoved");
		SigslotController.UnRegisterSlot(this, "OnTowerDamaged");
		SigslotController.UnRegisterSlot(this, "OnTowerRepaired");
		SigslotController.UnRegisterSlot(this, "OnTowerBuilding");
		SigslotController.UnRegisterSlot(this, "OnTowerBuildingCanceled");
	}

	public void TurnOnTowerBuyButtons()
	{
		foreach (GlobeTowerLocation towerLocation in m_towerLocations)
		{
			towerLocation.EnableBuyButton();
		}

		m_towerBuyButtonsVisible = true;
	}

	public void TurnOffTowerBuyButtons()
	{
		foreach (GlobeTowerLocation towerLocation in m_towerLocations)
		{
			towerLocation.DisableBuyButton();
		}

		m_towerBuyButtonsVisible = false;
	}

	private void OnProfileUpdated()
	{
		// Every tracked site loses its model first, so towers no longer in the profile do not
		// linger. OnTowerCreated then re-adds the active ones to the list.
		for (int i = 0; i < m_usedLocations.Count; i++)
		{
			m_usedLocations[i].DestroyTurret();
		}
		m_usedLocations.Clear();

		TowerLocationDataController towerData = TowerLocationDataController.Instance();

		List<GlobeTowerData> towersToBuild = towerData.GetActiveTowers();

		for (int i = 0; i < towersToBuild.Count; i++)
		{
			OnTowerCreated(towersToBuild[i]);
		}

		if (towerData.IsBuilding())
		{
			// A tower under construction gets its building state after the finished towers are
			// placed.
			OnTowerBuilding(towerData.GetBuildLocation());
		}

		// This step comes last because DestroyTurret switched the buy state back on for each
		// cleared site.
		if (m_towerBuyButtonsVisible)
		{
			TurnOnTowerBuyButtons();
		}
		else
		{
			TurnOffTowerBuyButtons();
		}
	}

	private void OnTowerAvailable(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerAvailable();
	}

	private void OnTowerBuilding(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerBuilding();
	}

	private void OnTowerBuildingCanceled(GlobeTowerLocationData locationData)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(locationData.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerBuildingCanceled();
	}

	private void OnTowerCreated(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerCreated(tower);
		// Tracked so the next OnProfileUpdated can clear this site.
		m_usedLocations.Add(towerLocation);
	}

	private void OnTowerRemoved(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerRemoved();
		m_usedLocations.Remove(towerLocation);

		// OnTowerRemoved just turned the buy state on; this brings the site back in line with the
		// current setting.
		if (m_towerBuyButtonsVisible)
		{
			towerLocation.EnableBuyButton();
		}
		else
		{
			towerLocation.DisableBuyButton();
		}
	}

	private void OnTowerDamaged(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerDamaged();
	}

	private void OnTowerRepaired(GlobeTowerData tower)
	{
		GlobeLocation location = m_locationRenderer.GetLocation(tower.GetLocationID());
		GlobeTowerLocation towerLocation = location.GetComponent<GlobeTowerLocation>();
		towerLocation.OnTowerRepaired();
	}
}
