using UnityEngine;

/// <summary>
/// Finds the mission spec for a mode. Its own specs are the MissionSpecs under it; the stage being
/// played can override them with its own (GameStateDataController, when it creates the stage).
/// </summary>
public class MissionSpecController : MonoBehaviour
{
	private MissionSpec[] m_specs = new MissionSpec[0];
	private MissionSpec[] m_overrideSpecs = new MissionSpec[0];

	private static MissionSpecController g_instance = null;

	public static MissionSpecController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		m_specs = GetComponentsInChildren<MissionSpec>( true );
	}

	/// <summary>
	/// The stage's specs replace those of an earlier stage. A stage without a spec for a mode leaves
	/// that mode to the controller's own spec, as does a stage that has since been destroyed.
	/// </summary>
	public void OverrideSpecs( MissionSpec[] specs )
	{
		m_overrideSpecs = ( specs != null ) ? specs : new MissionSpec[0];
	}

	/// <summary>
	/// The stage's spec for the mode if it has one, else the controller's; null, with an error
	/// logged, when neither has one.
	/// </summary>
	public MissionSpec GetSpecForMode( eMode mode )
	{
		MissionSpec spec = FindSpec( m_overrideSpecs, mode );
		if( spec == null )
		{
			spec = FindSpec( m_specs, mode );
		}

		if( spec == null )
		{
			Debug.LogError( "No mission spec for mode " + mode );
		}
		return spec;
	}

	private static MissionSpec FindSpec( MissionSpec[] specs, eMode mode )
	{
		foreach( MissionSpec spec in specs )
		{
			// A destroyed stage's specs compare equal to null.
			if( spec != null && spec.m_mode == mode )
			{
				return spec;
			}
		}
		return null;
	}
}
