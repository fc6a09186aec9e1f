using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level's civilians: the level creator places them under this object before adding it,
/// and it gathers them when it wakes.
/// </summary>
public class CivilianController : MonoBehaviour
{
    private static CivilianController g_instance = null;

    public static CivilianController Instance()
    {
        return g_instance;
    }

    private List<Civilian> m_civilians;

    void Awake()
    {
        g_instance = this;

        m_civilians = new List<Civilian>( GetComponentsInChildren<Civilian>() );
    }

    public Civilian GetCivilian( int index )
    {
        return m_civilians[ index ];
    }

    /// <summary>
    /// Every civilian of the level, dead or alive.
    /// </summary>
    public int GetNumCivilians()
    {
        return m_civilians.Count;
    }

    public int GetNumCiviliansAlive()
    {
        int numAlive = 0;
        foreach( Civilian civilian in m_civilians )
        {
            if( !civilian.IsDead() )
            {
                numAlive++;
            }
        }

        return numAlive;
    }

    /// <summary>
    /// Civilians alive, in play and following the squad.
    /// </summary>
    public int GetNumFollowingCivilians()
    {
        int numFollowing = 0;
        foreach( Civilian civilian in m_civilians )
        {
            if( civilian.IsFollowing() && !civilian.IsDead() && civilian.gameObject.activeInHierarchy )
            {
                numFollowing++;
            }
        }

        return numFollowing;
    }
}
