/*
 * Shows one tower site on the globe as a buy button, a building-in-progress object or a spawned
 * tower model. OnInit marks the location as a tower site, gives the site's tower data its links,
 * and points child button messages at this object. GlobeTowerRenderer switches the states through
 * the public methods. Whether m_towerGameObject exists decides if the buy button may be toggled.
 */
using UnityEngine;

public class GlobeTowerLocation : MonoBehaviour
{
	public GlobeLocationLink[] m_links;

	private GlobeLocationData m_locationData = null;
	private GlobeTowerLocationData m_towerLocationData = null;
	private GameObject m_buyState = null;
	private GameObject m_buildingState = null;
	private GameObject m_towerGameObject = null;

	public void Awake()
	{
		// Both children must exist under these names; only the building state is hidden here.
		m_buyState = GameObjectUtils.FindChildGameObject(transform, "BuyState").gameObject;
		m_buildingState = GameObjectUtils.FindChildGameObject(transform, "BuildingState");
		GameObjectUtils.SetActiveRecursively(m_buildingState, false);
	}

	private void OnInit(GlobeLocationData data)
	{
		m_locationData = data;
		m_locationData.SetLocationType(GlobeLocationData.eLocationType.TOWER);
		// The tower data is found by this location's ID, or created if missing, before the links
		// are added to it.
		m_towerLocationData = TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(m_locationData.GetID());

		foreach(var link in m_links)
		    m_towerLocationData.AddTowerTargetLink(link.GetLinkData());

		//Hook up the UIButton events to point to our game object
		UIButtonMessage[] buttonMessages = this.gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage buttonMessage in buttonMessages)
		{
			// Retargeting the buttons sends their messages to this object's handlers, such as
			// OnBuyTowerClicked.
			buttonMessage.target = this.gameObject;
		}
	}

	private void OnProfileUpdated()
	{
	}

	private void OnBuyTowerClicked()
	{
		FrontEndStateController.Instance().SetSelectedLocation(m_locationData.GetID());
		FrontEndStateController.Instance().OnBuyTowerNodeSelected(m_locationData);
	}

	private void OnTowerPressed()
	{
	}

	private void OnTowerReleased()
	{
	}

	public void OnTowerAvailable()
	{
		GameObjectUtils.SetActiveRecursively(m_buyState, true);
	}

	public void EnableBuyButton()
	{
		// Once a tower model exists the buy state is left alone, so turning all buy buttons on or
		// off does not show one over a built tower.
		if (m_towerGameObject == null)
		{
			GameObjectUtils.SetActiveRecursively(m_buyState, true);
		}
	}

	public void DisableBuyButton()
	{
		if (m_towerGameObject == null)
		{
			GameObjectUtils.SetActiveRecursively(m_buyState, false);
		}
	}

	public void OnTowerBuilding()
	{
		GameObjectUtils.SetActiveRecursively(m_buildingState, true);
		GameObjectUtils.SetActiveRecursively(m_buyState, false);
	}

	public void OnTowerBuildingCanceled()
	{
		GameObjectUtils.SetActiveRecursively(m_buildingState, false);
		GameObjectUtils.SetActiveRecursively(m_buyState, false);
	}

	public void OnTowerCreated(GlobeTowerData tower)
	{
		// An existing model is replaced rather than stacked.
		if (m_towerGameObject != null)
		{
			GameObject.Destroy(m_towerGameObject);
			m_towerGameObject = null;
		}

		GameObjectUtils.SetActiveRecursively(m_buyState, false);
		GameObjectUtils.SetActiveRecursively(m_buildingState, false);
		// The model is loaded by the tower's model name from the TowerModels resources folder,
		// then parented here with an identity local transform so it sits exactly on the site.
		GameObject go = (GameObject)Resources.Load("Frontend15/TowerModels/" + tower.GetModelName(), typeof(GameObject));
		m_towerGameObject = GameObject.Instantiate(go) as GameObject;
		m_towerGameObject.transform.parent = transform;
		m_towerGameObject.transform.localPosition = Vector3.zero;
		m_towerGameObject.transform.localRotation = Quaternion.identity;
		m_towerGameObject.transform.localScale = Vector3.one;

		TowerMapObject towerMapObject = m_towerGameObject.GetComponent<TowerMapObject>();
		// TowerMapObject.Init passes the data on to the model's other components as an OnInit
		// message.
		towerMapObject.Init(tower);

		//Refresh the culling, else the tower doesn't come into view
		GlobeCulledObject culledObject = this.gameObject.GetComponent<GlobeCulledObject>();
		if (culledObject != null)
		{
			culledObject.Refresh();
		}
	}

	public void OnTowerRemoved()
	{
		DestroyTurret();
	}

	public void OnTowerDamaged()
	{
		// Assumes a tower model has been created.
		m_towerGameObject.SendMessage("OnTowerDamaged");
	}

	public void OnTowerRepaired()
	{
		m_towerGameObject.SendMessage("OnTowerRepaired");
	}

	public void DestroyTurret()
	{
		if (m_towerGameObject != null)
		{
			GameObject.Destroy(m_towerGameObject);
			m_towerGameObject = null;
		}

		// Clearing a tower always shows the buy state; GlobeTowerRenderer reapplies its own
		// visibility setting afterwards.
		GameObjectUtils.SetActiveRecursively(m_buyState, true);
	}
}
