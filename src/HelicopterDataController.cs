/*
 * Owns every helicopter as a child GameObject of this controller: it creates them from a prefab,
 * gives out sequential IDs and destroys them on removal or reset. Awake sets a single static
 * instance so other code can reach it. Saving writes a count, then one "Helicopter{i}" section per
 * helicopter holding its equipment ID. Loading rebuilds each helicopter through CreateHelicopter
 * and then lets it restore its own fields. Mission signals registered in Start look up the
 * helicopter assigned to a location and send it back to base.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HelicopterDataController : MonoBehaviour
{
  /// <summary>
  /// Assigned in Awake, so Instance() returns null until this component has woken.
  /// </summary>
  private static HelicopterDataController g_instance = null;
  public static HelicopterDataController Instance() { return g_instance; }

  /// <summary>
  /// Incremented once per CreateHelicopter call, including calls made while loading, so after a
  /// load it ends past the saved value by the number of helicopters rebuilt.
  /// </summary>
  private int m_nextHelicopterID;

  private List<HelicopterData> m_helicopters = new List<HelicopterData>( 16 );

  /////////////////////////
  /// MonoBehaviour class
  void Awake()
  {
    g_instance = this;
  }


  void Start()
  {
    // Slot names match the handler methods below and are unregistered again in OnDestroy.
    SigslotController.RegisterSlot( this, "OnMissionCancelled" );
    SigslotController.RegisterSlot( this, "OnMissionFinished" );
  }


	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnMissionCancelled" );
		SigslotController.UnRegisterSlot( this, "OnMissionFinished" );
	}

  private void OnResetProfile()
  {
    Clear();
  }

  private void OnSaveProfile( SaveProfileUtil profile )
  {
    profile.SerialiseValue( "m_nextHelicopterID", ref m_nextHelicopterID );

    // The count goes first so OnLoadProfile knows how many sections to read; each section index is
    // the list position, not the helicopter ID.
    profile.AddInt( "m_helicoptersCount", m_helicopters.Count );
    for( int i = 0; i < m_helicopters.Count; ++i )
    {
      profile.PushPath( "Helicopter" + i );

			HelicopterData helicopterData = m_helicopters[i];
			if( helicopterData != null )
			{
				// The equipment ID is written before the helicopter's own data because loading
				// needs it to pick the prefab before any helicopter exists.
				profile.AddString( "helicopterEquipID", helicopterData.GetEquipmentID() );
			}
			helicopterData.SaveToProfile( profile );

			profile.PopPath();
    }
  }

  private void OnLoadProfile( LoadProfileUtil profile )
  {
    // Existing helicopters are destroyed first so loaded ones do not add to them.
    Clear();

    profile.SerialiseValue( "m_nextHelicopterID", ref m_nextHelicopterID );

    int helicopterCount = profile.GetInt( "m_helicoptersCount", 0 );
    for( int i = 0; i < helicopterCount; ++i )
    {
      profile.PushPath( "Helicopter" + i );

			string helicopterEquipID = profile.GetString( "helicopterEquipID" );
			Equipment helicopterEquip = EquipmentDatabase.Instance().FindEquipment( helicopterEquipID );
			// An equipment ID the database cannot find skips that section, but PopPath still runs,
			// so later sections stay on the right path.
			if( helicopterEquip != null )
			{
				HelicopterEquipment helicopterEquipment = helicopterEquip.GetComponent<HelicopterEquipment>();
				// Created with an empty squad name, outpost ID -1 and identity rotation;
				// LoadFromProfile then runs on the same profile path, after OnHelicopterCreated
				// has already been sent.
				HelicopterData helicopter = CreateHelicopter( string.Empty, -1, Quaternion.identity, helicopterEquipment.m_helicopterDataPrefab, helicopterEquip );
				if( helicopter != null )
				{
					helicopter.LoadFromProfile( profile );
				}
			}
      profile.PopPath();
    }
  }

  void OnResetGlobe()
  {
    Clear();
  }

	void OnResetScenario()
	{
    // Helicopters already at base are left alone; every other one is recalled.
    foreach( var helicopter in m_helicopters )
    {
      if( !helicopter.IsAtBase() )
      {
        helicopter.ReturnToBase();
      }
		}
	}

  void OnStartScenario()
  {
  }

  void Clear()
  {
    // Removes from the front one at a time; unlike RemoveHelicopter, no OnHelicopterRemoved signal
    // is sent.
    while( m_helicopters.Count > 0 )
    {
      Object.Destroy( m_helicopters[0].gameObject );
      m_helicopters.RemoveAt( 0 );
    }
  }

  /// <summary>
  /// The prefab must carry a HelicopterData component. The local transform is reset so the
  /// helicopter sits at this controller's origin. The signal is sent after the list add, so
  /// listeners can already find it through GetHelicopter.
  /// </summary>
  public HelicopterData CreateHelicopter( string squadName, int outpostLocationID, Quaternion outpostCoords, GameObject helicopterPrefab, Equipment equip )
  {
    GameObject helicopterObject = Object.Instantiate( helicopterPrefab ) as GameObject;
    HelicopterData helicopterData = helicopterObject.GetComponent<HelicopterData>();

    helicopterData.m_niceName = equip.GetNiceName();

    helicopterData.transform.parent = transform;
    helicopterData.transform.localScale = Vector3.one;
    helicopterData.transform.localPosition = Vector3.zero;
    helicopterData.transform.localRotation = Quaternion.identity;

    // The current counter is used as the ID before it is incremented, so with a counter of 3 this
    // helicopter gets ID 3 and the next one gets 4.
    helicopterData.Init( squadName, m_nextHelicopterID, equip.name, outpostLocationID, outpostCoords );

    m_nextHelicopterID++;

    m_helicopters.Add( helicopterData );

    SigslotController.SendSignal( "OnHelicopterCreated", helicopterData );

    return helicopterData;
  }

  public void RemoveHelicopter( int id )
  {
    HelicopterData heli = GetHelicopter( id );
    RemoveHelicopter( heli );
  }

  public void RemoveHelicopter( HelicopterData helicopter )
  {
    // The helicopter leaves the list before the signal and is destroyed only after it, so
    // listeners see it gone from the list but can still read it.
    m_helicopters.Remove( helicopter );

    SigslotController.SendSignal( "OnHelicopterRemoved", helicopter );

    Object.Destroy( helicopter.gameObject );
  }

  public HelicopterData GetHelicopterByIndex( int i )
  {
    return m_helicopters[i];
  }

  /// <summary>
  /// Linear search by ID; when nothing matches, it logs an error and returns null.
  /// </summary>
  public HelicopterData GetHelicopter( int id )
  {
    foreach( var helicopter in m_helicopters )
    {
      if( helicopter.GetID() == id )
      {
        return helicopter;
      }
    }

    Debug.LogError( "Couldn't find helicopter with ID " + id );
    return null;
  }

  public int GetNumHelicopters()
  {
    return m_helicopters.Count;
  }

  public int GetNumFreeHelicopters()
  {
    int count = 0;
    foreach( var helicopter in m_helicopters )
    {
      if( helicopter.IsAtBase() )
      {
        count++;
      }
    }

    return count;
  }

	public bool IsAHelicopterOnRoute()
	{
		foreach( var helicopter in m_helicopters )
		{
			if( helicopter.IsOnRouteToMission() )
			{
				return true;
			}
		}

		return false;
	}

  /// <summary>
  /// Each helicopter's equipment is looked up in the equipment database by ID, and its selling
  /// price is added to the total.
  /// </summary>
  public int GetTotalResourceValue()
  {
    int total = 0;

    foreach( var helicopter in m_helicopters )
    {
      Equipment equip = EquipmentDatabase.Instance().FindEquipment( helicopter.GetEquipmentID() );
			total += equip.GetSellingPrice();
    }

    return total;
  }

  void OnApplyTimeLapse( float dt )
  {
    foreach( var helicopter in m_helicopters )
    {
      helicopter.ApplyTimeLapse( dt );
    }
  }

  /////////////////////////
  /// signals

  void OnMissionCancelled( GlobeLocationData location )
  {
    int helicopterID = location.GetHelicopterID();
    // -1 means no helicopter is assigned to the location.
    if( helicopterID != -1 )
    {
      HelicopterData helicopterData = GetHelicopter( helicopterID );
      helicopterData.ReturnToBase();
    }
  }

  void OnMissionFinished( GlobeLocationData location )
  {
    int helicopterID = location.GetHelicopterID();
    if( helicopterID != -1 )
    {
      HelicopterData helicopterData = GetHelicopter( helicopterID );

      // The helicopter is recalled only once the location's infection is zero or below;
      // OnMissionFinished is called on it either way, after any recall.
      if( location.GetInfectionLevel() <= 0.0f )
      {
        helicopterData.ReturnToBase();
      }
      helicopterData.OnMissionFinished();
    }
  }
}
