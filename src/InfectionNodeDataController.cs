/*
 * Keeps a fixed pool of 256 InfectionNodeData objects, built once in Awake, each disabled and
 * given its array index as ID. Creating an infection claims the first inactive node in index order
 * and returns null when all are active. OnResetScenario disables every node, which frees the whole
 * pool at once.
 */
using UnityEngine;

public class InfectionNodeDataController : MonoBehaviour
{
  private static InfectionNodeDataController g_instance = null;
  public static InfectionNodeDataController Instance() { return g_instance; }
  private InfectionNodeData[] m_infectionNodes = new InfectionNodeData[256];

	void Awake()
	{
		g_instance = this;

    GameObject infectionDataPool = new GameObject( "InfectionDataPool" );
    infectionDataPool.transform.parent = transform;

    for( int i = 0; i < m_infectionNodes.Length; ++i )
    {
      InfectionNodeData data = new InfectionNodeData();
      data.Disable();
      data.Init( i );

      m_infectionNodes[i] = data;
    }
	}


  void OnResetScenario()
  {
    for( int i = 0; i < m_infectionNodes.Length; ++i )
    {
      m_infectionNodes[i].Disable();
    }
  }

  public int GetMaxNumNodes()
  {
    return m_infectionNodes.Length;
  }

  public InfectionNodeData GetNode( int i )
  {
    return m_infectionNodes[i];
  }

  public InfectionNodeData CreateInfection( int linkID, float speed, float startHealth, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords, bool createdByZomPod )
  {
    foreach( var infection in m_infectionNodes )
    {
      if( !infection.IsActive() )
      {
        infection.Create( speed, startHealth, startLocationID, startCoords, targetLocationID, targetCoords, createdByZomPod );
        return infection;
      }
    }

    return null;
  }

  /// <summary>
  /// Uses the same first-free search but fills the node from the profile; LoadFromProfile marks it
  /// active again.
  /// </summary>
  public InfectionNodeData CreateInfection( LoadProfileUtil profile )
  {
    foreach( var infection in m_infectionNodes )
    {
      if( !infection.IsActive() )
      {
        infection.LoadFromProfile( profile );
        return infection;
      }
    }

    return null;
  }
}
