/*
 * Keeps the game's PlayerInfo components, each on its own child GameObject, in a list sorted by
 * actor number. It answers lookups on that list with linear scans, and registers itself as a
 * static instance in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// handles the list of players in the game
/// NB: inefficient functions e.g.    
///            IsActorNumberInList(), GetLocalPlayerIndexInList() etc.
///            but the list of players should be small and so the time taken in these functions should be negligible
/// </summary>
public class PlayerInfoManager : MonoBehaviour
{
    public List<PlayerInfo> m_players = new List<PlayerInfo>(4);  

    private const byte REMOTE_ACTOR_KEY = 202;

    private static PlayerInfoManager g_instance = null;
    public static PlayerInfoManager Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void CreatePlayer(string name, int actorNumber, bool isLocal)
    {
        GameObject playerGo = new GameObject("Actor" + actorNumber);
        playerGo.transform.parent = transform;
        PlayerInfo playerInfo = playerGo.AddComponent<PlayerInfo>();
        playerInfo.m_name = name;
        playerInfo.m_actorNumber = actorNumber;
        playerInfo.m_isLocal = isLocal;

        // add to list so that they're in order of actor number
        //
        int insertIndex = 0;
        for (; insertIndex < m_players.Count; insertIndex++)
        {
            if (m_players[insertIndex].m_actorNumber >= actorNumber)
            {
                break;
            }
        }

        m_players.Insert(insertIndex, playerInfo);
    }

    public bool IsActorNumberInList(int actorNumber)
    {
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i].m_actorNumber == actorNumber)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes only the first list entry with this actor number, and does nothing if no entry
    /// matches.
    /// </summary>
    public void PlayerDisconnected(int actorNumber)
    {
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i].m_actorNumber == actorNumber)
            {
                m_players.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the actor number of the first local entry, or -1 when no entry is local.
    /// </summary>
    public int GetLocalPlayerActorNumber()
    {
        foreach (PlayerInfo info in m_players)
        {
            if (info.m_isLocal)
            {
                return info.m_actorNumber;
            }
        }
        return -1;
    }

    public int GetLocalPlayerIndexInList()
    {
        for (int i = 0; i < m_players.Count; i++)
        {
            if (m_players[i].m_isLocal)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns true for an empty list, because no entry fails the check.
    /// </summary>
    public bool AllPlayersReady()
    {
        for (int i = 0; i < m_players.Count; i++)
        {
            if (!m_players[i].IsReady())
            {
                return false;
            }
        }
        return true;
    }
} 
