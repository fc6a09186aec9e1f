using UnityEngine;

/// <summary>
/// Meta-game rewards set in the inspector: credits given for each credits pickup found in a
/// mission.
/// </summary>
public class MetaGameParams : MonoBehaviour
{
    public int m_creditsPerPickup = 10;

    private static MetaGameParams g_instance = null;

    public static MetaGameParams Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }
}
