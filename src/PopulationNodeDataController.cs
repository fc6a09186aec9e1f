/*
 * Keeps a fixed pool of 256 PopulationNodeData objects, cloned in Awake from a template child and
 * placed under a "PopulationDataPool" GameObject. A node whose GameObject is active in the
 * hierarchy is in use. CreateNode activates the first inactive node, nodes deactivate themselves
 * on arrival, and resets deactivate them all. Saving writes an "Active" flag per slot, plus the
 * node's data when it is active; loading restores and activates those slots. Time lapses reach
 * only active nodes.
 */
using UnityEngine;

public class PopulationNodeDataController : MonoBehaviour
{
  private static PopulationNodeDataController g_instance = null;
  public static PopulationNodeDataController Instance() { return g_instance; }
  PopulationNodeData[] m_populationNodes = new PopulationNodeData[256];

	void Awake()
	{
    g_instance = this;

    // The template is looked up before the pool object exists, so clones are never picked up in
    // its place; it must be present under this object.
    PopulationNodeData populationNode = gameObject.GetComponentInChildren<PopulationNodeData>();
    
    GameObject populationDataPool = new GameObject( "PopulationDataPool" );
    populationDataPool.transform.parent = transform;
    
    for( int i = 0; i < m_populationNodes.Length; ++i )
    {
      GameObject newPopulationNodeObject = Object.Instantiate( populationNode.gameObject ) as GameObject;
      newPopulationNodeObject.transform.parent = populationDataPool.transform;
      // Clones start inactive, so every slot begins free.
      GameObjectUtils.SetActiveRecursively( newPopulationNodeObject, false );
      PopulationNodeData populationNodeData = newPopulationNodeObject.GetComponent<PopulationNodeData>();
      populationNodeData.Init( i );

      m_populationNodes[i] = populationNodeData;
    }
	}

  void OnResetProfile()
  {
    for( int i = 0; i < m_populationNodes.Length; ++i )
    {
      GameObject nodeObject = m_populationNodes[i].gameObject;
      GameObjectUtils.SetActiveRecursively( nodeObject, false );
    }
  }

  private void OnSaveProfile( SaveProfileUtil profile )
  {
    for( int i = 0; i < m_populationNodes.Length; ++i )
    {
      profile.PushPath( "popNode" + i );

      // activeInHierarchy also depends on parent objects, so a deactivated controller object would
      // save every node as inactive.
      bool isActive = m_populationNodes[i].gameObject.activeInHierarchy;
      profile.AddValue( "Active", isActive );

      if( isActive )
      {
        if( m_populationNodes[i] != null )
        {
          m_populationNodes[i].SaveToProfile( profile );
        }
      }

      profile.PopPath();
    }
  }

  private void OnLoadProfile( LoadProfileUtil profile )
  {
    for( int i = 0; i < m_populationNodes.Length; ++i )
    {
      profile.PushPath( "popNode" + i );

      if( m_populationNodes[i] != null )
      {
        // A missing flag reads as false. Slots saved as inactive are not touched here and keep
        // whatever state they had before loading.
        bool isActive = (bool)profile.GetValue( "Active", typeof( bool ), false );
        if( isActive )
        {
          m_populationNodes[i].LoadFromProfile( profile );
          // Data is loaded before activation.
          GameObjectUtils.SetActiveRecursively( m_populationNodes[i].gameObject, true );
        }
      }

      profile.PopPath();
    }
  }

  void OnResetScenario()
  {
    for( int i = 0; i < m_populationNodes.Length; ++i )
    {
      GameObject nodeObject = m_populationNodes[i].gameObject;
      GameObjectUtils.SetActiveRecursively( nodeObject, false );
    }
  }

  public int GetMaxNumNodes()
  {
    return m_populationNodes.Length;
  }

  public PopulationNodeData GetNode( int i )
  {
    return m_populationNodes[i];
  }

  public bool CreateNode( int linkID, float speed, float population, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords )
  {
    foreach( var node in m_populationNodes )
    {
      if( !node.gameObject.activeInHierarchy )
      {
        // Activated before Create, so OnPopulationNodeCreated listeners see an active object;
        // returns false when all 256 slots are in use.
        GameObjectUtils.SetActiveRecursively( node.gameObject, true );
        node.Create( linkID, speed, population, startLocationID, startCoords, targetLocationID, targetCoords );
        return true; 
      }
    }

    return false;
  }

  public void OnApplyTimeLapse( float dt )
  {
    foreach( var population in m_populationNodes )
    {
      // Active state is checked when each node is reached; a node that arrives deactivates itself
      // during its own update.
      if( population.gameObject.activeInHierarchy )
      {
        population.ApplyTimeLapse( dt );
      }
    }
  }
}
