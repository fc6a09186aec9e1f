using UnityEngine;

/// <summary>
/// Screen of the selected outpost's helicopter: while it is the current screen, a location chosen
/// on the globe sends the helicopter there. When the fuel left is short of the flight, the refuel
/// dialog is offered, and a refuel sends it.
/// </summary>
class OutPostControlScreen : MonoBehaviour
{
	/// <summary>
	/// Only the outpost's location is selected when the screen is reached from the outpost's node
	/// or its helicopter, so the helicopter is the one at that outpost.
	/// </summary>
	private void OnTransitionToScreenStarted()
	{
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(FrontEndStateController.Instance().GetSelectedLocation());
		GlobeOutPostTowerData outpost = locationData.GetComponent<GlobeTowerLocationData>().GetTower().GetComponent<GlobeOutPostTowerData>();
		FrontEndStateController.Instance().SetSelectedHelicopter(outpost.GetHelicopter());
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
		if ( !helicopter.SendToLocation(locationData, out fuelShort) && fuelShort && helicopter.GetFuelNeeded(locationData) <= helicopter.m_maxFuel )
		{
			DialogManager.Instance().ShowRefuelDialog(OnHelicopterRefueled, locationData);
		}
	}

	private void OnHelicopterRefueled(GlobeLocationData locationData)
	{
		bool fuelShort;
		FrontEndStateController.Instance().GetSelectedHelicopter().SendToLocation(locationData, out fuelShort);
	}
}
