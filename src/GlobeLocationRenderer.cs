/*
 * Singleton set in Start. It collects the active child locations and links, sorts each by name so
 * indices act as stable IDs, then initialises locations, then links (which need location IDs),
 * then calls PostLinkInit on each location. It creates a base marker and registers sigslot
 * handlers. The handlers use each event's data ID to index the arrays and forward the event to the
 * matching location or link, mostly by SendMessage. OnDestroy unregisters the same ten slots.
 */
using UnityEngine;

public class GlobeLocationRenderer : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so Instance() returns null before this renderer has started.
	/// </summary>
	static private GlobeLocationRenderer g_instance = null;

	static public GlobeLocationRenderer Instance()
	{
		return g_instance;
	}

	void Start()
	{
		g_instance = this;

		// Copies the inspector material into the static field that GlobeLocationLink exposes.
		GlobeLocationLink.g_protectedMaterial = m_protectedMaterial;

		// Passing false leaves out inactive children, so they get no ID or data.
		m_locations = gameObject.GetComponentsInChildren<GlobeLocation>(false);

		// The sorted index becomes the location ID and keys its GlobeDataController record, so
		// renaming children can change which record a location gets.
		System.Array.Sort(m_locations, LocationCompare);
		for(int i = 0; i < m_locations.Length; ++i)
		{
			m_locations[i].Init(i);
		}
		
		m_links = gameObject.GetComponentsInChildren<GlobeLocationLink>(false);

		System.Array.Sort(m_links, LinkCompare);

		//init links
		for(int i = 0; i < m_links.Length; ++i)
		{
			m_links[i].SetID(i);
			// Needs both end locations' IDs, which the location Init loop above has already set.
			GlobeLocationLinkData data = GlobeDataController.Instance().FindOrCreateGlobeLocationLinkData(i,m_links[i].name,m_links[i].m_locationA.GetID(), m_links[i].m_locationB.GetID() );
			m_links[i].Init( data );
		}

		// Runs only after every link record exists, so OnInit handlers on the locations see a
		// fully linked world.
		for(int i = 0; i < m_locations.Length; ++i)
		{
			m_locations[i].PostLinkInit();
		}


		// Empty marker that OnProfileUpdated moves to the base coordinates on the globe.
		m_base = new GameObject("Temp Base");
		m_base.transform.parent = transform;
		m_base.transform.localScale = Vector3.one;


		// Brings all locations, links and the base marker up to date before any sigslot events are
		// registered.
		OnProfileUpdated();

		//register for link events
		SigslotController.RegisterSlot(this, "OnLinkInfectionUpdated");
		SigslotController.RegisterSlot(this, "OnLocationInfectionUpdated");
		SigslotController.RegisterSlot(this, "OnInfectionMissionUpdated");
		SigslotController.RegisterSlot(this, "OnLocationDoomsdayProtected");
		SigslotController.RegisterSlot(this, "OnProfileUpdated");
		SigslotController.RegisterSlot(this, "OnLocationSignedUp");
		SigslotController.RegisterSlot(this, "OnLocationPaydayReady");
		
		SigslotController.RegisterSlot(this, "OnMissionCreated");
		SigslotController.RegisterSlot(this, "OnMissionCancelled");
		SigslotController.RegisterSlot(this, "OnMissionFinished");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnLinkInfectionUpdated");
		SigslotController.UnRegisterSlot(this, "OnLocationInfectionUpdated");
		SigslotController.UnRegisterSlot(this, "OnInfectionMissionUpdated");
		SigslotController.UnRegisterSlot(this, "OnLocationDoomsdayProtected");
		SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
		SigslotController.UnRegisterSlot(this, "OnLocationSignedUp");
		SigslotController.UnRegisterSlot(this, "OnLocationPaydayReady");

		SigslotController.UnRegisterSlot(this, "OnMissionCreated");
		SigslotController.UnRegisterSlot(this, "OnMissionCancelled");
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");
	}

	/// <summary>
	/// Returns CITY if the location has an infection component, SIDE_MISSION if it has a
	/// side-mission component, and TOWER otherwise.
	/// </summary>
	private GlobeLocationData.eLocationType GetLocationType( GlobeLocation location )
	{
		if( location.GetComponent<GlobeInfectionLocation>() != null )
		{
			return(GlobeLocationData.eLocationType.CITY);
		}
		else if( location.GetComponent<GlobeSideMissionLocation>() != null )
		{
			return( GlobeLocationData.eLocationType.SIDE_MISSION);
		}

		return(GlobeLocationData.eLocationType.TOWER);
	}

	/// <summary>
	/// Indexes the sorted array directly, so the ID must be a valid index into it.
	/// </summary>
	public GlobeLocation GetLocation( int id )
	{
		return( m_locations[id] );
	}

	private int LocationCompare( GlobeLocation a, GlobeLocation b)
	{
		return(string.Compare(a.name,b.name));
	}
	
	private int LinkCompare(GlobeLocationLink a, GlobeLocationLink b)
	{
		return(string.Compare(a.name,b.name));
	}
	
	private GlobeLocationLink[] m_links = null;
	private GlobeLocation[] m_locations = null;
	public Material m_protectedMaterial = null;
	private GameObject m_base = null;

	private void OnLinkInfectionUpdated(GlobeLocationLinkData data)
	{
		m_links[data.GetID()].UpdateLink();
	}

	private void OnLocationInfectionUpdated(GlobeLocationData data)
	{
		// DontRequireReceiver is needed because not every location handles this message;
		// GlobeSideMissionLocation has no OnInfectionUpdated.
		m_locations[data.GetID()].gameObject.SendMessage( "OnInfectionUpdated", SendMessageOptions.DontRequireReceiver );
	}

	private void OnInfectionMissionUpdated(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage( "OnInfectionMissionUpdated", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// A location can be the A end of some links and the B end of others, so both lists are walked
	/// to reach every attached link.
	/// </summary>
	private void OnLocationDoomsdayProtected(GlobeLocationData data)
	{
		for(int i=0;i<data.GetNumLinksA();i++)
		{
			int id = data.GetLinkA(i).GetID();
			m_links[id].OnDoomsdayProtected();
		}
		
		for(int i=0;i<data.GetNumLinksB();i++)
		{
			int id = data.GetLinkB(i).GetID();
			m_links[id].OnDoomsdayProtected();
		}
	}

	public void UpdateAllSurroundingLinks( GlobeLocationData data )
	{
		for(int i=0;i<data.GetNumLinksA();i++)
		{
			int id = data.GetLinkA(i).GetID();
			m_links[id].UpdateLink();
		}
		
		for(int i=0;i<data.GetNumLinksB();i++)
		{
			int id = data.GetLinkB(i).GetID();
			m_links[id].UpdateLink();
		}
	}

	private void OnLocationSignedUp( GlobeLocationData data )
	{
		m_locations[data.GetID()].gameObject.SendMessage( "OnLocationSignedUp", SendMessageOptions.DontRequireReceiver );
		// Signing up can change the surrounding links, so they are refreshed too.
		UpdateAllSurroundingLinks( data );
	}

	private void OnLocationPaydayReady( GlobeLocationData data )
	{
		m_locations[data.GetID()].gameObject.SendMessage( "OnLocationPaydayReady", SendMessageOptions.DontRequireReceiver );
	}
	
	private void OnProfileUpdated()
	{
		//update all locations
		for(int i = 0; i < m_locations.Length; ++i)
		{
			// Sent without DontRequireReceiver; GlobeLocation's empty OnProfileUpdated ensures
			// every location has a receiver.
			m_locations[i].gameObject.SendMessage("OnProfileUpdated");
		}

		//update all links
		for(int i = 0; i < m_links.Length; ++i)
		{
			m_links[i].UpdateLink();
		}

		// Repositions the base marker each time the profile changes.
		Globe.Instance().SetOnGlobe(GlobeDataController.Instance().GetBaseCoords(), m_base.transform );
	}

	private void OnMissionCreated(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionCreated", SendMessageOptions.DontRequireReceiver);
	}

	private void OnMissionCancelled(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionCancelled", SendMessageOptions.DontRequireReceiver);
	}

	private void OnMissionFinished(GlobeLocationData data)
	{
		m_locations[data.GetID()].gameObject.SendMessage("OnMissionFinished", SendMessageOptions.DontRequireReceiver);
	}
}
