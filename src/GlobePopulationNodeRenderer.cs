/*
 * Builds a fixed pool of hidden population node map objects at start, one per node slot, indexed
 * by node ID. Sigslot events show a node when it is created and hide it when it reaches a
 * location. A profile update makes every pooled node re-check its own state. OnDestroy unregisters
 * the three slots that Start registers.
 */
using UnityEngine;

public class GlobePopulationNodeRenderer : MonoBehaviour
{
	private PopulationNodeMapObject[] m_nodes;
	
	private void Awake()
	{	
	}
	
	private void Start ()
	{
		// The pool size is fixed here; handlers index m_nodes by node ID, so every ID must be
		// below this count.
		int numNodes = PopulationNodeDataController.Instance().GetMaxNumNodes();
		GameObject go = Resources.Load("Frontend15/MapObjects/PopulationNodeMapObject", typeof(GameObject)) as GameObject;
		
		m_nodes = new PopulationNodeMapObject[numNodes];
		
		for(int i=0;i<numNodes;i++)
		{
			GameObject nodeGO = Instantiate(go.gameObject) as GameObject;
			nodeGO.name = "PopulationNodeMapObject " + i;
			nodeGO.transform.parent = transform;
			nodeGO.transform.localScale = Vector3.one;
			
			// Pooled objects start inactive until an event or the node's own state check shows
			// them.
			GameObjectUtils.SetActiveRecursively( nodeGO, false );
			
			PopulationNodeMapObject nodeMapObject = nodeGO.GetComponent<PopulationNodeMapObject>();
			nodeMapObject.Init( PopulationNodeDataController.Instance().GetNode(i) );
			m_nodes[i] = nodeMapObject;
		}
		
		// Runs once before the slots are registered so the pool reflects the loaded profile before
		// any events arrive.
		OnProfileUpdated();
		
		SigslotController.RegisterSlot(this,"OnPopulationNodeCreated");
		SigslotController.RegisterSlot(this,"OnPopulationNodeHitLocation");
		
		SigslotController.RegisterSlot(this,"OnProfileUpdated");
	}
	
	private void OnDestroy()
	{		
		SigslotController.UnRegisterSlot(this,"OnPopulationNodeCreated");
		SigslotController.UnRegisterSlot(this,"OnPopulationNodeHitLocation");
		
		SigslotController.UnRegisterSlot(this,"OnProfileUpdated");
	}
	
	private void OnProfileUpdated()
	{
		for(int i=0;i<m_nodes.Length;i++)
		{
			m_nodes[i].CheckState();
		}
	}
	
	/// <summary>
	/// Shows the pooled object whose index matches the created node's ID.
	/// </summary>
	private void OnPopulationNodeCreated(PopulationNodeData data)
	{
		PopulationNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, true );
	}
	
	private void OnPopulationNodeKilled(PopulationNodeData data)
	{
		PopulationNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, false );
	}
	
	/// <summary>
	/// Reaching a location hides the node by deactivating its pooled object.
	/// </summary>
	private void OnPopulationNodeHitLocation(PopulationNodeData data)
	{
		PopulationNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, false );
	}
}
