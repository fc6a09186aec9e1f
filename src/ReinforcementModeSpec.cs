using UnityEngine;

/// <summary>
/// Tuning of the reinforcement mission, on the REINFORCEMENT mission spec: each curve maps the
/// mission's infection level to the soldiers to protect, the waves, the enemies in a wave and the
/// seconds between spawns (by default 2 at no infection, down to half a second at full).
/// </summary>
public class ReinforcementModeSpec : MonoBehaviour
{
	public NormalisedIntCurve m_numOfSoldiers = new NormalisedIntCurve( 3.0f, 6.0f );
	public NormalisedIntCurve m_numOfWaves = new NormalisedIntCurve( 2.0f, 6.0f );
	public NormalisedIntCurve m_numEnemiesPerWaves = new NormalisedIntCurve( 10.0f, 30.0f );
	public NormalisedAnimationCurve m_timeBetweenSpawns = new NormalisedAnimationCurve { m_minY = 2.0f, m_maxY = 0.5f };
}
