/*
 * Builds a fixed pool of hidden infection node map objects at start, one per node slot, indexed by
 * node ID. Sigslot events then show a node when it is created and hide it when it is killed or
 * reaches a location. Profile updates make every pooled node re-check its own state. OnDestroy
 * unregisters the same four slots that Start registers.
 */
using UnityEngine;

public class GlobeInfectionNodeRenderer : MonoBehaviour
{
	private InfectionNodeMapObject[] m_nodes;

	private void Awake()
	{	
	}

	private void Start ()
	{
		// The pool size is fixed here; event handlers index m_nodes by node ID, so every ID must
		// be below this count.
		int numNodes = InfectionNodeDataController.Instance().GetMaxNumNodes();
		GameObject go = Resources.Load("Frontend15/MapObjects/InfectionNodeMapObject", typeof(GameObject)) as GameObject;
		
		m_nodes = new InfectionNodeMapObject[numNodes];

		for(int i=0;i<numNodes;i++)
		{
			GameObject nodeGO = Instantiate(go.gameObject) as GameObject;
			nodeGO.name = "InfectionNodeMapObject " + i;
			nodeGO.transform.parent = transform;
			nodeGO.transform.localScale = Vector3.one;
			
			// Every pooled object starts inactive, and only the event handlers or the node's own
			// state check bring it back.
			GameObjectUtils.SetActiveRecursively( nodeGO, false );
			
			InfectionNodeMapObject nodeMapObject = nodeGO.GetComponent<InfectionNodeMapObject>();
			nodeMapObject.Init( InfectionNodeDataController.Instance().GetNode(i) );
			m_nodes[i] = nodeMapObject;
		}
		
		// Runs once before the slots are registered so the pool reflects the loaded profile before
		// any events arrive.
		OnProfileUpdated();

		SigslotController.RegisterSlot(this,"OnInfectionNodeCreated");
		SigslotController.RegisterSlot(this,"OnInfectionNodeKilled");
		SigslotController.RegisterSlot(this,"OnInfectionNodeHitLocation");

		SigslotController.RegisterSlot(this,"OnProfileUpdated");
	}

	private void OnDestroy()
	{		
		SigslotController.UnRegisterSlot(this,"OnInfectionNodeCreated");
		SigslotController.UnRegisterSlot(this,"OnInfectionNodeKilled");
		SigslotController.UnRegisterSlot(this,"OnInfectionNodeHitLocation");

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
	private void OnInfectionNodeCreated(InfectionNodeData data)
	{
		InfectionNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, true );
	}

	private void OnInfectionNodeKilled(InfectionNodeData data)
	{
		InfectionNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, false );
	}

	/// <summary>
	/// Reaching a location hides the node exactly as being killed does.
	/// </summary>
	private void OnInfectionNodeHitLocation(InfectionNodeData data)
	{
		InfectionNodeMapObject nodeMapObject = m_nodes[data.GetID()];
		GameObjectUtils.SetActiveRecursively(nodeMapObject.gameObject, false );
	}
}
