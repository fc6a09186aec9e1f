using UnityEngine;

/// <summary>
/// War points paid when a stage ends, set on the stage prefab: one award for the share of the
/// stage's cities saved and one for the share of the world's population saved. Each pays, in
/// proportion to the share saved, a flat amount plus a share of the war points the player held
/// when the stage ended.
/// </summary>
public class StageRewards : MonoBehaviour
{
	public int m_pointsForAllCities = 5000;
	public float m_shareOfPointsForAllCities = 0.25f;
	public int m_pointsForAllPopulation = 5000;
	public float m_shareOfPointsForAllPopulation = 0.25f;

	public int GetPointsForCities( float citiesSaved, int warPoints )
	{
		return GetPoints( citiesSaved, warPoints, m_pointsForAllCities, m_shareOfPointsForAllCities );
	}

	public int GetPointsForPopulation( float populationSaved, int warPoints )
	{
		return GetPoints( populationSaved, warPoints, m_pointsForAllPopulation, m_shareOfPointsForAllPopulation );
	}

	/// <summary>
	/// A stage with no cities gives a share of NaN (0/0), which pays nothing.
	/// </summary>
	private static int GetPoints( float shareSaved, int warPoints, int pointsForAll, float shareOfPoints )
	{
		if( float.IsNaN( shareSaved ) )
		{
			return 0;
		}

		shareSaved = Mathf.Clamp01( shareSaved );
		return Mathf.RoundToInt( shareSaved * ( pointsForAll + shareOfPoints * Mathf.Max( 0, warPoints ) ) );
	}
}
