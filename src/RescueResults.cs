using System.Collections.Generic;

/// <summary>
/// Results of a rescue or escort mission: how many of the civilians were brought out.
/// </summary>
public class RescueResults : ModeResults
{
	public int m_numSaved;
	public int m_numCivilians;

	public RescueResults( int numSaved, int numCivilians )
	{
		m_numSaved = numSaved;
		m_numCivilians = numCivilians;
	}

	/// <summary>
	/// A mission with no civilians to save counts as complete.
	/// </summary>
	protected override float GetCompletedShare()
	{
		if( m_numCivilians <= 0 )
		{
			return 1.0f;
		}

		return (float)m_numSaved / (float)m_numCivilians;
	}

	public override void GetPanelsList( ref List<string> panels )
	{
		panels.Add( "RescueResultsPanel" );
	}
}
