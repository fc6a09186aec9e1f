using UnityEngine;

/// <summary>
/// handles data for players, which can then be queried/used at other points in the system
/// </summary>
public class PlayerInfo : MonoBehaviour
{
    private bool m_isReady;
    private int m_seed = -1;
    
    public string m_name;
    public int m_actorNumber;
    public bool m_isLocal = true;

    /// <summary>
    /// Ready flag and seed are held per player so other systems can query them; the seed stays -1
    /// until SetSeed is called.
    /// </summary>
    public void SetIsReady(bool ready)
    {
        if (m_isReady != ready)
        {
            m_isReady = ready;
        }
    }

    public bool IsReady()
    {
        return m_isReady;
    }

    public void SetSeed(int seed)
    {
        if (m_seed != seed)
        {
            m_seed = seed;
        }
    }

    public int GetSeed()
    {
        return m_seed;
    }
}
