using UnityEngine;

/// <summary>
/// Screen of the selected outpost's helicopter: while it is the current screen, a location chosen
/// on the globe sends the helicopter there. When the fuel left is short of the flight, the refuel
/// dialog is offered, and a refuel sends it. The helicopter's route lines show while the screen is up.
/// </summary>
class OutPostControlScreen : MonoBehaviour
{
	private GlobeOutPostTowerData m_outpost;

	/// <summary>
	/// Only the outpost's location is selected when the screen is reached from the outpost's node
	/// or its helicopter, so the helicopter is the one at that outpost.
	/// </summary>
	private void OnTransitionToScreenStarted()
	{
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(FrontEndStateController.Instance().GetSelectedLocation());
		m_outpost = locationData.GetComponent<GlobeTowerLocationData>().GetTower().GetComponent<GlobeOutPostTowerData>();
		FrontEndStateController.Instance().SetSelectedHelicopter(m_outpost.GetHelicopter());
		ShowRoute();
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		HelicopterLineRenderer.Instance().Hide();
	}

	private void ShowRoute()
	{
		HelicopterLineRenderer.Instance().Show(FrontEndStateController.Instance().GetSelectedHelicopter(), m_outpost);
	}

	private void OnInfectedNodeSelected(GlobeLocationData locationData)
	{
		SendHelicopter(locationData);
	}

	private void OnLocationNodeSelected(GlobeLocationData locationData)
	{
		SendHelicopter(locationData);
	}

	/// <summary>
	/// A refuel is offered only when the fuel alone stops the send and a full tank would make the flight.
	/// </summary>
	private void SendHelicopter(GlobeLocationData locationData)
	{
		HelicopterData helicopter = FrontEndStateController.Instance().GetSelectedHelicopter();
		bool fuelShort;
		if ( helicopter.SendToLocation(locationData, out fuelShort) )
		{
			ShowRoute();
		}
		else if ( fuelShort && helicopter.GetFuelNeeded(locationData) <= helicopter.m_maxFuel )
		{
			DialogManager.Instance().ShowRefuelDialog(OnHelicopterRefueled, locationData);
		}
	}

	private void OnHelicopterRefueled(GlobeLocationData locationData)
	{
		bool fuelShort;
		FrontEndStateController.Instance().GetSelectedHelicopter().SendToLocation(locationData, out fuelShort);
		ShowRoute();
	}
}
