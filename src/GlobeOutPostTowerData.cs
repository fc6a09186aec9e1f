using UnityEngine;

/// <summary>
/// An outpost tower: the base of one helicopter and its squad. Buying a helicopter for the outpost
/// replaces the one there, which is sold.
/// </summary>
public class GlobeOutPostTowerData : MonoBehaviour
{
	private static readonly string[] g_squadNames = { "ALPHA", "BRAVO", "CHARLIE", "DELTA", "ECHO", "FOXTROT", "GOLF", "HOTEL",
		"INDIA", "JULIET", "KILO", "LIMA", "MIKE", "NOVEMBER", "OSCAR", "PAPA" };

	private int m_helicopterID = -1;
	private string m_squadName = string.Empty;

	public int GetLocationID()
	{
		return gameObject.GetComponent<GlobeTowerData>().GetLocationID();
	}

	/// <summary>
	/// The squad is named after the first call sign no other outpost has.
	/// </summary>
	public string GetSquadName()
	{
		if( m_squadName == string.Empty )
		{
			GlobeOutPostTowerData[] outposts = Object.FindObjectsOfType( typeof( GlobeOutPostTowerData ) ) as GlobeOutPostTowerData[];
			foreach( string squadName in g_squadNames )
			{
				bool used = false;
				foreach( GlobeOutPostTowerData outpost in outposts )
				{
					if( outpost != this && outpost.m_squadName == squadName )
					{
						used = true;
					}
				}

				if( !used )
				{
					m_squadName = squadName;
					break;
				}
			}
		}
		return m_squadName;
	}

	/// <summary>
	/// The outpost's helicopter; null when it has none or it has been removed.
	/// </summary>
	public HelicopterData GetHelicopter()
	{
		if( m_helicopterID == -1 )
		{
			return null;
		}

		HelicopterDataController helicopters = HelicopterDataController.Instance();
		for( int i = 0; i < helicopters.GetNumHelicopters(); ++i )
		{
			HelicopterData helicopter = helicopters.GetHelicopterByIndex( i );
			if( helicopter.GetID() == m_helicopterID )
			{
				return helicopter;
			}
		}

		m_helicopterID = -1;
		return null;
	}

	/// <summary>
	/// Puts a new helicopter of the given equipment at the outpost. One already there is sold for
	/// its selling price and removed.
	/// </summary>
	public HelicopterData CreateHelicopter( Equipment equipment )
	{
		HelicopterData oldHelicopter = GetHelicopter();
		if( oldHelicopter != null )
		{
			Equipment oldEquipment = EquipmentDatabase.Instance().FindEquipment( oldHelicopter.GetEquipmentID() );
			if( oldEquipment != null )
			{
				PlayerData15.Instance().AwardCredits( oldEquipment.GetSellingPrice() );
			}
			HelicopterDataController.Instance().RemoveHelicopter( oldHelicopter );
		}

		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( GetLocationID() );
		HelicopterEquipment helicopterEquipment = equipment.GetComponent<HelicopterEquipment>();
		HelicopterData helicopter = HelicopterDataController.Instance().CreateHelicopter( GetSquadName(), GetLocationID(), location.GetCoords(),
			helicopterEquipment.m_helicopterDataPrefab, equipment );

		m_helicopterID = helicopter.GetID();
		return helicopter;
	}

	/// <summary>
	/// What the outpost itself sells for.
	/// </summary>
	public int GetSellingPrice()
	{
		Equipment equipment = EquipmentDatabase.Instance().FindEquipment( gameObject.GetComponent<GlobeTowerData>().GetEquipmentID() );
		return ( equipment != null ) ? equipment.GetSellingPrice() : 0;
	}

	private void OnSaveTowerState( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_helicopterID", ref m_helicopterID );
		profile.SerialiseValue( "m_squadName", ref m_squadName );
	}

	private void OnLoadTowerState( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_helicopterID", ref m_helicopterID );
		profile.SerialiseValue( "m_squadName", ref m_squadName );
	}
}
