using UnityEngine;

/// <summary>
/// Sets up the nodes of the old mission map once MissionMap has built them: each node offers one
/// mission, picked at random among the five kinds it has blips for, and shows only that blip. Ready
/// once every node is set up.
/// </summary>
public class MissionMapNodeController : MonoBehaviour
{
	/// <summary>
	/// Blip names in eMode order, RESCUE to REINFORCEMENT.
	/// </summary>
	private static readonly string[] BLIP_NAMES = { "Rescue", "Escort", "Repair", "Exterminate", "Reinforcement" };

	private bool m_isReady = false;

	private static MissionMapNodeController g_instance = null;

	public static MissionMapNodeController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Runs after MissionMap's Awake has added every node.
	/// </summary>
	void Start()
	{
		MissionMapNode[] nodes = GetComponentsInChildren<MissionMapNode>( true );
		foreach( MissionMapNode node in nodes )
		{
			int offered = Random.Range( 0, BLIP_NAMES.Length );
			for( int i = 0; i < BLIP_NAMES.Length; ++i )
			{
				Transform blip = node.transform.Find( BLIP_NAMES[i] );
				if( blip != null )
				{
					GameObjectUtils.SetActiveRecursively( blip.gameObject, i == offered );
				}
			}
		}

		m_isReady = true;
	}

	public bool IsReady()
	{
		return m_isReady;
	}
}
