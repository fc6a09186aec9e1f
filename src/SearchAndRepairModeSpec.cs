using UnityEngine;

/// <summary>
/// Tuning of the repair mission, on the REPAIR mission spec: the curve maps the mission's infection
/// level to the enemies each installation calls up while it is being repaired.
/// </summary>
public class SearchAndRepairModeSpec : MonoBehaviour
{
	public NormalisedIntCurve m_numOfEnemiesToSpawn = new NormalisedIntCurve( 10.0f, 30.0f );
}
