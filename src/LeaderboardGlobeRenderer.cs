/*
 * Displays a region leaderboard on the globe using pools of marker objects built in advance. Awake
 * instantiates one player marker, then fills two pools up to their initial list capacities: 64
 * score flares and 8 activity markers, all parented here and deactivated. ShowLeaderboard returns
 * the in-use flares to the free list and hands one flare to each score in score order. The
 * index-based methods therefore address flares in the order of the board's m_scores at that time.
 */
using UnityEngine;
using System.Collections.Generic;

class LeaderboardGlobeRenderer : MonoBehaviour
{
    public GameObject m_playerScorePrefab;
    public GameObject m_otherPlayerScorePrefab;
    public GameObject m_activityPrefab;

    private List<ScoreFlare> m_usedPlayerScores = new List<ScoreFlare>(64);
    private List<ScoreFlare> m_availablePlayerScores = new List<ScoreFlare>(64);

    private List<ScoreActivity> m_activity = new List<ScoreActivity>(8);

    private static LeaderboardGlobeRenderer g_instance = null;

    public static LeaderboardGlobeRenderer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;

        GameObject go;

        // Player score
        go = Instantiate(m_playerScorePrefab) as GameObject;
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        GameObjectUtils.SetActiveRecursively(go, false);

        // Other player scores
        while (m_availablePlayerScores.Count < m_availablePlayerScores.Capacity)
        {
            go = Instantiate(m_otherPlayerScorePrefab) as GameObject;
            go.transform.parent = transform;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // Copies this object's layer onto the whole marker hierarchy.
            GameObjectUtils.SetLayersRecursive(go.transform, gameObject.layer);

            m_availablePlayerScores.Add(go.GetComponent<ScoreFlare>());
            GameObjectUtils.SetActiveRecursively(go, false);
        }

        // Activity
        while (m_activity.Count < m_activity.Capacity)
        {
            go = Instantiate(m_activityPrefab) as GameObject;
            go.transform.parent = transform;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            GameObjectUtils.SetLayersRecursive(go.transform, gameObject.layer);

            m_activity.Add(go.GetComponent<ScoreActivity>());
            GameObjectUtils.SetActiveRecursively(go, false);
        }
    }

    /// <summary>
    /// Needs at least as many free flares as there are scores. Each score takes the first free
    /// flare, and Init places it at that score's coordinates or at the region's coordinates.
    /// </summary>
    public void ShowLeaderboard(LeaderboardData.RegionLeaderboard leaderboard)
    {
        Clear();

        foreach (LeaderboardData.Score score in leaderboard.m_scores)
        {
            ScoreFlare flare = m_availablePlayerScores[0];
            m_availablePlayerScores.RemoveAt(0);
            m_usedPlayerScores.Add(flare);

            GameObjectUtils.SetActiveRecursively(flare.gameObject, true);
            flare.Init(score, leaderboard.m_id);
        }
    }

    /// <summary>
    /// Uses the first inactive activity marker. If all eight are active, the score is not shown.
    /// </summary>
    public void ShowActivity(LeaderboardData.Score score)
    {
        foreach (ScoreActivity activity in m_activity)
        {
            if (!activity.gameObject.activeInHierarchy)
            {
                GameObjectUtils.SetActiveRecursively(activity.gameObject, true);
                activity.Init(score);
                return;
            }
        }
    }

    /// <summary>
    /// Deactivates each used flare and appends it to the free list, then empties the used list.
    /// </summary>
    public void Clear()
    {
        foreach (ScoreFlare flare in m_usedPlayerScores)
        {
            GameObjectUtils.SetActiveRecursively(flare.gameObject, false);
            m_availablePlayerScores.Add(flare);
        }
        m_usedPlayerScores.Clear();
    }

    public int GetNumScores()
    {
        return m_usedPlayerScores.Count;
    }

    /// <summary>
    /// i follows the order flares were assigned in ShowLeaderboard, with a valid range of 0 to
    /// GetNumScores() - 1; the same applies to the blip and scale methods below.
    /// </summary>
    public Vector3 GetScorePosition(int i)
    {
        return m_usedPlayerScores[i].transform.position;
    }

    public void ShowBlip(int i)
    {
        m_usedPlayerScores[i].ShowBlip();
    }

    public void HideBlip(int i)
    {
        m_usedPlayerScores[i].HideBlip();
    }

    public void SetFOVScale(int i, float scale)
    {
        m_usedPlayerScores[i].SetFOVScale(scale);
    }
}
