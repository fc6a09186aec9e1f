using UnityEngine;

/// <summary>
/// Tweaks for the research points found in missions: each research pickup collected is worth
/// m_researchPointsPerPickup points.
/// </summary>
public class ResearchPot : MonoBehaviour
{
	public int m_researchPointsPerPickup = 10;

	private static ResearchPot g_instance = null;

	public static ResearchPot Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}
}
