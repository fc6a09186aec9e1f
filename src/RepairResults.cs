using System.Collections.Generic;

/// <summary>
/// Results of a repair mission: how many of the installations were repaired.
/// </summary>
public class RepairResults : ModeResults
{
	public int m_numRepaired;
	public int m_numInstallations;

	public RepairResults( int numRepaired, int numInstallations )
	{
		m_numRepaired = numRepaired;
		m_numInstallations = numInstallations;
	}

	/// <summary>
	/// Each installation repaired is a mission objective.
	/// </summary>
	public int GetWarPointsPerRepaired()
	{
		return WarPointParams.Instance().m_warPointsPerMissionObjective;
	}

	/// <summary>
	/// A mission with nothing to repair counts as complete.
	/// </summary>
	protected override float GetCompletedShare()
	{
		if( m_numInstallations <= 0 )
		{
			return 1.0f;
		}

		return (float)m_numRepaired / (float)m_numInstallations;
	}

	public override void GetPanelsList( ref List<string> panels )
	{
		panels.Add( "RepairResultsPanel" );
	}
}
