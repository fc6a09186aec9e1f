using UnityEngine;

/// <summary>
/// A tower standing on the globe. It is the tower equipment's data prefab, made by
/// TowerLocationDataController when a build finishes; what kind of tower it is comes from the
/// components beside it (GlobeGunTurretTowerData, GlobeOutPostTowerData).
/// </summary>
public class GlobeTowerData : MonoBehaviour
{
	/// <summary>
	/// Name of the model prefab under Frontend15/TowerModels that shows this tower.
	/// </summary>
	public string m_modelName = string.Empty;

	private int m_locationID = -1;
	private string m_equipmentID = string.Empty;

	public void Init( int locationID, string equipmentID )
	{
		m_locationID = locationID;
		m_equipmentID = equipmentID;
	}

	public int GetLocationID()
	{
		return m_locationID;
	}

	public string GetModelName()
	{
		return m_modelName;
	}

	/// <summary>
	/// Name of the equipment the tower was built from.
	/// </summary>
	public string GetEquipmentID()
	{
		return m_equipmentID;
	}

	/// <summary>
	/// The components beside this one save their own state through the OnSaveTowerState and
	/// OnLoadTowerState messages.
	/// </summary>
	public void SaveState( SaveProfileUtil profile )
	{
		gameObject.SendMessage( "OnSaveTowerState", profile, SendMessageOptions.DontRequireReceiver );
	}

	public void LoadState( LoadProfileUtil profile )
	{
		gameObject.SendMessage( "OnLoadTowerState", profile, SendMessageOptions.DontRequireReceiver );
	}
}
