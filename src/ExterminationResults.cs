using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Results of a mission against the infection itself (extermination, reinforcement): the
/// location's infection level when the squad went in and what the squad left of it. Clearing it
/// all earns gold and rids the location of the infection.
/// </summary>
public class ExterminationResults : ModeResults
{
	/// <summary>
	/// Each tenth of infection level cleared is worth one mission objective's war points.
	/// </summary>
	private const float INFECTION_PER_OBJECTIVE = 0.1f;

	public float m_startPercentage;
	public float m_endPercentage;

	/// <summary>
	/// War points for the infection cleared, paid while the results panel burns the meter down.
	/// </summary>
	public int m_warPoints;

	public ExterminationResults( float startPercentage, float endPercentage )
	{
		m_startPercentage = startPercentage;
		m_endPercentage = endPercentage;

		float cleared = Mathf.Max( 0.0f, startPercentage - endPercentage );
		m_warPoints = Mathf.RoundToInt( cleared / INFECTION_PER_OBJECTIVE * WarPointParams.Instance().m_warPointsPerMissionObjective );
	}

	/// <summary>
	/// The share of the starting infection cleared; a location with none counts as cleared when
	/// none is left.
	/// </summary>
	protected override float GetCompletedShare()
	{
		if( m_startPercentage <= 0.0f )
		{
			return IsCleared() ? 1.0f : 0.0f;
		}

		return Mathf.Clamp01( ( m_startPercentage - m_endPercentage ) / m_startPercentage );
	}

	public override void GetPanelsList( ref List<string> panels )
	{
		panels.Add( "ExterminateResultsPanel" );
	}

	/// <summary>
	/// Infection cleared to nothing leaves the location free of it, whether or not the squad got
	/// out: the pods it destroyed stay destroyed.
	/// </summary>
	public override void ApplyResults( bool teamExtracted )
	{
		if( IsCleared() )
		{
			CurrentMissionSetup.Instance().GetLocation().Disinfect();
		}
	}

	private bool IsCleared()
	{
		return m_endPercentage < float.Epsilon;
	}
}
