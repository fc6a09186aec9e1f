/*
 * Draws an equipment's research tree as pooled icons and connecting lines. Awake builds 32 icons
 * from m_nodeWidget and finds the BatchLineRenderer. SetEquipment hides the pool, finds the
 * ResearchTree15 under the equipment, and walks its child transforms depth first, placing one icon
 * per node and adding parent-child lines. A second pass adds lines for auxiliary unlocks by
 * finding their icons among those the first pass placed, so it must run after that pass.
 */
using UnityEngine;

// Create a upgrade tree graphic
class UpgradeTreeWidget : MonoBehaviour
{
	public GameObject m_nodeWidget;

	private ResearchTree15 m_researchTree;
	/// <summary>
	/// Caps the nodes in one tree; a 33rd node indexes past the array and throws
	/// IndexOutOfRangeException.
	/// </summary>
	private const int MAX_ICONS = 32;
	private UpgradeTreeNodeWidget[] m_iconPool = new UpgradeTreeNodeWidget[MAX_ICONS];
	private int m_numUsedIcons = 0;

	private BatchLineRenderer m_lineRenderer;

	void Awake()
	{
		for( int idx = 0; idx < m_iconPool.Length; idx++ )
		{
			GameObject newIconObj = GameObjectUtils.InstanitateUnderParent( transform, m_nodeWidget );
			m_iconPool[idx] = newIconObj.GetComponent<UpgradeTreeNodeWidget>();
		}
		m_lineRenderer = gameObject.GetComponentInChildren<BatchLineRenderer>();
	}

	// Set equipment, build tree of nodes appropriately
	public void SetEquipment( Equipment equip )
	{
		// Resetting the count reuses the pool from index 0 for each tree.
		m_numUsedIcons = 0;
		for( int idx = 0; idx < m_iconPool.Length; idx++ )
		{
			GameObjectUtils.SetActiveRecursively( m_iconPool[idx].gameObject, false );
		}

		// find research tree
		m_researchTree = equip.GetComponentInChildren<ResearchTree15>();

		// Without a tree the icons stay hidden and only a warning is logged.
		if( m_researchTree == null )
		{
			Debug.LogWarning( "no upgrade tree for " + equip.name, equip );
			return;
		}

		if( m_lineRenderer )
			m_lineRenderer.Clear();

		// Each direct child of the tree root starts a branch that CreateNode follows recursively.
		foreach( Transform node in m_researchTree.transform )
		{
			CreateNode( node, m_researchTree.transform.position );
		}

		foreach( Transform node in m_researchTree.transform )
		{
			CreateAuxiliaryLines( node, m_researchTree.transform.position );
		}
	}

	// create upgrade tree node
	private Transform CreateNode( Transform parentNode, Vector3 treeMarkupOffset )
	{
		// create new upgrade item
		Researchable item = parentNode.GetComponent<Researchable>();
		GameObjectUtils.SetActiveRecursively( m_iconPool[m_numUsedIcons].gameObject, true );
		// The node's offset from the tree root becomes the icon's local position.
		m_iconPool[m_numUsedIcons].transform.localPosition = parentNode.position - treeMarkupOffset;
		m_iconPool[m_numUsedIcons].Init( item );

		Transform newTransform = m_iconPool[m_numUsedIcons].transform;
		m_numUsedIcons = m_numUsedIcons + 1;

		foreach(Transform child in parentNode)
		{
			// The child is built first so its icon position is known when the line is drawn.
			Transform childTransform = CreateNode( child, treeMarkupOffset );

			Researchable childItem = child.GetComponent<Researchable>();
			// A child with a Researchable but no item is a grouping node: lines skip it and go
			// from the parent to each grandchild. Otherwise a direct line is drawn, but only if
			// the parent has an item.
			if( childItem == null || childItem.m_itemToResearch != null )
			{
				if( item.m_itemToResearch != null )
					if( m_lineRenderer )
						m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, childTransform.transform.localPosition );
			}
			else
			{
				foreach( Transform grandchild in child )
				{
					if( m_lineRenderer )
						m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, grandchild.position - treeMarkupOffset );
				}
			}
			// link parent node to child
		}

		return newTransform;
	}

	private void CreateAuxiliaryLines( Transform parentNode, Vector3 treeMarkupOffset )
	{
		Researchable researchable = parentNode.GetComponent<Researchable>();
		// Icons are matched by Researchable among the icons used in this build; the line rules are
		// the same as in CreateNode.
		foreach( Researchable unlock in researchable.m_auxiliaryUnlocks )
		{
			for( int idx = 0; idx < m_numUsedIcons; ++idx )
			{
				if( m_iconPool[idx].m_reserachable == unlock )
				{
					if( unlock.m_itemToResearch != null )
					{
						if( m_lineRenderer )
							m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, m_iconPool[idx].transform.localPosition );
					}
					else
					{
						foreach( Transform grandchild in unlock.transform )
						{
							if( m_lineRenderer )
								m_lineRenderer.AddLine( parentNode.position - treeMarkupOffset, grandchild.position - treeMarkupOffset );
						}
					}
				}
			}
		}

		// Recurses so every node's auxiliary unlocks get lines.
		foreach( Transform child in parentNode )
		{
			CreateAuxiliaryLines( child, treeMarkupOffset );
		}
	}
}
