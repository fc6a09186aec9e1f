using UnityEngine;

/// <summary>
/// War points (the leaderboard score) given for mission results, set in the inspector.
/// </summary>
public class WarPointParams : MonoBehaviour
{
    public int m_warPointsPerMissionObjective = 100;
    public int m_warPointsPerPickup = 50;
    public int m_warpointsPerProtectionMission = 250;

    private static WarPointParams g_instance = null;

    public static WarPointParams Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }
}
