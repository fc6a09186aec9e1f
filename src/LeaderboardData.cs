/*
 * Caches region leaderboards and merges queued score activity into ranked score lists. Awake sets
 * the singleton and adds the LeaderboardController. Initialise must then pass the player name and
 * app uid before any read or write. RequestLeaderboard stores one callback, which each
 * AddLeaderboard call fires. Two dictionaries keyed by region id hold all boards and the boards
 * the player belongs to; the second supplies the player's own score and widens GetMaxBounds.
 * RegionLeaderboard applies activity in queue order, replacing any score that has the same player
 * token, then sorts the list and renumbers the ranks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LeaderboardData : MonoBehaviour
{
    /// <summary>
    /// One player's entry. Only the rank can change after construction, and
    /// RegionLeaderboard.SortScores rewrites it. The player token identifies the entry when
    /// activity is matched. The long/lat values mean something only when hasLongLat is true.
    /// </summary>
    public class Score
    {
        private string m_playerName;
        private string m_playerToken;

        private int m_rank;
        private int m_score;

        private float m_long;
        private float m_lat;
        private bool m_hasLongLat;

        public Score(string playerToken, string playerName, int rank, int score, float longC, float latC, bool hasLongLat)
        {
            m_playerToken = playerToken;
            m_playerName = playerName;
            m_score = score;
            m_rank = rank;

            m_long = longC;
            m_lat = latC;
            m_hasLongLat = hasLongLat;
        }

        public string GetPlayerToken()
        {
            return m_playerToken;
        }

        public string GetPlayerName()
        {
            return m_playerName;
        }

        public int GetRank()
        {
            return m_rank;
        }

        public void SetRank(int rank)
        {
            m_rank = rank;
        }

        public int GetScore()
        {
            return m_score;
        }

        public float GetLat()
        {
            return m_lat;
        }

        public float GetLong()
        {
            return m_long;
        }

        public bool HasLongLat()
        {
            return m_hasLongLat;
        }
    }

    /// <summary>
    /// One region's scores plus a first-in, first-out queue of pending score updates in m_activity
    /// that have not yet been merged into m_scores.
    /// </summary>
    public class RegionLeaderboard
    {
        public enum eScoreType
        {
            WAR_POINTS = 0,
            UNKNOWN
        }

        public int m_id = -1;               // The region id for this set of scores
        public eScoreType m_scoreType;           // war points, etc.
        public string m_name = "unnamed";
        public string m_desc = "nodesc";
        public int m_timestamp = -1;
        public List<Score> m_scores = new List<Score>(16);
        public Score m_playerScore;           // The player score in this region.
        public List<Score> m_activity = new List<Score>(128);	// The activity feed for this region. Scores to be applied.

        public int GetNumActivityToApply()
        {
            return m_activity.Count;
        }

        public void ApplyAllActivity()
        {
            ApplyActivity(m_activity.Count);
        }

        /// <summary>
        /// Applies the first num queued entries in order and then sorts once. num must not exceed
        /// the queue length, because ApplyNextActivity reads m_activity[0] without checking that
        /// the queue has entries.
        /// </summary>
        public void ApplyActivity(int num)
        {
            for (int i = 0; i < num; ++i)
            {
                ApplyNextActivity();
            }
            SortScores();
        }

        /// <summary>
        /// Pops the oldest queued score and merges it: a score with the same player token is
        /// overwritten in place, otherwise the new score is appended. Ranks stay stale until
        /// SortScores runs. Example: scores [A, B] with queue [B', C] become [A, B'] after one call
        /// and [A, B', C] after two.
        /// </summary>
        public Score ApplyNextActivity()
        {
            int index = FindPlayerScoreIndex(m_activity[0].GetPlayerToken());
            Score score = m_activity[0];
            if (index != -1)
            {
                m_scores[index] = score;
            }
            else
            {
                m_scores.Add(score);
            }

            m_activity.RemoveAt(0);

            return score;
        }

        /// <summary>
        /// Linear search using ordinal string equality on the token; returns the first match or -1.
        /// </summary>
        private int FindPlayerScoreIndex(string playerToken)
        {
            int count = m_scores.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_scores[i].GetPlayerToken() == playerToken)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Orders scores highest first, then sets each rank to its zero-based position, so the top
        /// score gets rank 0. List.Sort is unstable, so equal scores can change order between
        /// calls.
        /// </summary>
        public void SortScores()
        {
            m_scores.Sort(SortScores);

            int c = m_scores.Count;
            for (int i = 0; i < c; ++i)
            {
                m_scores[i].SetRank(i);
            }
        }

        /// <summary>
        /// Scans every score's coordinates, including scores whose HasLongLat is false. With no
        /// scores, the mins stay at float.MaxValue and the maxes at float.MinValue.
        /// </summary>
        public void GetLongLatBounds(out float minLong, out float maxLong, out float minLat, out float maxLat)
        {
            minLong = float.MaxValue;
            maxLong = float.MinValue;
            minLat = float.MaxValue;
            maxLat = float.MinValue;

            int c = m_scores.Count;
            for (int i = 0; i < c; ++i)
            {
                Score score = m_scores[i];
                minLong = Mathf.Min(minLong, score.GetLong());
                maxLong = Mathf.Max(maxLong, score.GetLong());
                minLat = Mathf.Min(minLat, score.GetLat());
                maxLat = Mathf.Max(maxLat, score.GetLat());
            }
        }

        /// <summary>
        /// Comparison for List.Sort that returns 1 when a scores lower, which gives descending
        /// order. Example: a=500 and b=900 returns 1, so b sorts before a.
        /// </summary>
        private static int SortScores(Score a, Score b)
        {
            int aScore = a.GetScore();
            int bScore = b.GetScore();
            if (aScore < bScore)
            {
                return 1;
            }
            else if (aScore > bScore)
            {
                return -1;
            }
            return 0;
        }
    }

    public delegate void RequestLeaderboardCallback(RegionLeaderboard leaderboard);
    public delegate void RequestActivityCallback(RegionLeaderboard leaderboard);

    /// <summary>
    /// Added to this GameObject in Awake; every read, write and region refresh goes through it.
    /// </summary>
    private LeaderboardController m_leaderboardController;

    /// <summary>
    /// Holds only the most recent RequestLeaderboard callback; a new request replaces the previous
    /// one.
    /// </summary>
    private LeaderboardData.RequestLeaderboardCallback m_readCallback;

    /// <summary>
    /// Every received board, keyed by m_id. A later board with the same id replaces the earlier
    /// one.
    /// </summary>
    private Dictionary<int, RegionLeaderboard> m_leaderboards = new Dictionary<int, RegionLeaderboard>(32);
    /// <summary>
    /// Boards for regions the player has a score in. IsPlayerInRegion checks this dictionary, and
    /// the player's own score is read from it.
    /// </summary>
    private Dictionary<int, RegionLeaderboard> m_playerLeaderboards = new Dictionary<int, RegionLeaderboard>(32);

    private static LeaderboardData g_instance = null;

    public static LeaderboardData Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;

        m_leaderboardController = gameObject.AddComponent<LeaderboardController>();
    }

    public void Initialise(string playerName)
    {
        LeaderboardController.InitData initData = new LeaderboardController.InitData();
        initData.name = playerName;
        initData.identity = R2Settings.Instance().AppUid();

        m_leaderboardController.Init(initData);
    }

    /// <summary>
    /// Uploads nothing unless the GPS controller reports success. Coordinates are formatted with
    /// the invariant culture, so the decimal separator does not depend on device locale. The x of
    /// GetLonLat is written as longitude and y as latitude.
    /// </summary>
    public void UploadNewScore(int score)
    {
        if (GPSController.Instance().GetSuccessful() == false)
        {
            Debug.Log("UploadNewScore - not uploading as we don't have a real location to use");
            return;
        }

        LeaderboardController.WriteData data = new LeaderboardController.WriteData();
        data.type = "level_complete";
        data.timeStamp = CurrentTime.GetCurrentTimeInSecondsUnsafe().ToString();
        data.experience = "0";
        data.war_points = score.ToString();
        data.latitude = GPSController.Instance().GetLonLat().y.ToString(System.Globalization.CultureInfo.InvariantCulture);
        data.longitude = GPSController.Instance().GetLonLat().x.ToString(System.Globalization.CultureInfo.InvariantCulture);

        m_leaderboardController.Write(data);
    }

    /// <summary>
    /// The callback is stored before the read, so boards arriving later through AddLeaderboard,
    /// including answers to earlier requests, go to this callback.
    /// </summary>
    public void RequestLeaderboard(RegionData region, LeaderboardData.RequestLeaderboardCallback callback)
    {
        m_readCallback = callback;
        m_leaderboardController.Read(region);
    }

    public bool IsBusy()
    {
        return m_leaderboardController.IsBusy;
    }

    public void RefreshPlayerRegions()
    {
        m_leaderboardController.RefreshPlayerRegions();
    }

    /// <summary>
    /// Works only on a board already cached in m_leaderboards. For an unknown id it logs the cached
    /// ids and never calls the callback. Otherwise five generated entries are queued on the board
    /// before the callback runs.
    /// </summary>
    public void RequestActivity(int id, LeaderboardData.RequestActivityCallback callback)
    {
        RegionLeaderboard leaderboard;
        if (m_leaderboards.TryGetValue(id, out leaderboard))
        {
            CreateFakeActivity(leaderboard);

            if (callback != null)
            {
                callback(leaderboard);
            }
        }
        else
        {
            Debug.LogWarning("Leaderboard " + id + " doesn't exist. Leaderboards in cache are:");
            foreach (KeyValuePair<int, RegionLeaderboard> pair in m_leaderboards)
            {
                Debug.LogWarning("  " + pair.Key + " = " + pair.Value.m_id);
            }
        }
    }

    // Create some fake activity for testing purposes
    private void CreateFakeActivity(LeaderboardData.RegionLeaderboard leaderboard)
    {
        RegionData rd = WorldLocationData.Instance().GetRegion(leaderboard.m_id);

        // Regions with no child regions get no generated activity.
        if (rd.GetChildCount() == 0)
        {
            return;
        }

        int totalScore = 0;
        // The tokens "0" to "4" repeat on every call, so applying the entries overwrites earlier
        // ones with the same token. totalScore accumulates, so each entry is higher than the one
        // before; increments of 20000 and 50000 give 20000 then 70000. The name uses the current
        // m_scores count, so all five entries share one name.
        for (int j = 0; j < 5; ++j)
        {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to
            // GetChildCount() - 2, and is 0 when there is a single child.
            int index = UnityEngine.Random.Range(0, rd.GetChildCount() - 1);
            RegionData childRd = rd.GetChild(index);
            float l, la;
            // If the child lookup returns null, the parent region's coordinates are used instead.
            if (childRd != null)
            {
                l = childRd.m_long;
                la = childRd.m_lat;
            }
            else
            {
                l = rd.m_long;
                la = rd.m_lat;
            }

            totalScore += UnityEngine.Random.Range(10000, 100000);
            Score s = new Score(j.ToString(), "Player " + leaderboard.m_scores.Count, -1, totalScore, l, la, true);
            leaderboard.m_activity.Add(s);
        }
    }

    /// <summary>
    /// Stores or replaces the board by id, then passes it to the stored read callback if one is
    /// set.
    /// </summary>
    public void AddLeaderboard(RegionLeaderboard lb)
    {
        m_leaderboards[lb.m_id] = lb;

        if (m_readCallback != null)
        {
            m_readCallback(lb);
        }
    }

    public void AddPlayerLeaderboard(RegionLeaderboard leaderboard)
    {
        m_playerLeaderboards[leaderboard.m_id] = leaderboard;
    }

    public bool IsPlayerInRegion(int id)
    {
        return m_playerLeaderboards.ContainsKey(id);
    }

    /// <summary>
    /// Looks up by the board's id rather than by the object, so any board for a region the player
    /// is in returns the player's stored score; otherwise returns null.
    /// </summary>
    public Score GetPlayersScore(RegionLeaderboard leaderboard)
    {
        RegionLeaderboard regionLb;
        if (m_playerLeaderboards.TryGetValue(leaderboard.m_id, out regionLb))
        {
            return regionLb.m_playerScore;
        }
        return null;
    }

    public RegionLeaderboard GetRandomPlayerLeadederboard()
    {
        if (m_playerLeaderboards.Count == 0)
        {
            return null;
        }

        // Integer Random.Range makes the index span 0 to Count - 1; the values are then copied
        // into a list so they can be indexed.
        int index = UnityEngine.Random.Range(0, m_playerLeaderboards.Count);

        List<RegionLeaderboard> temp = new List<RegionLeaderboard>(m_playerLeaderboards.Values);
        RegionLeaderboard leaderboard = temp[index];

        return leaderboard;
    }

    /// <summary>
    /// Returns the larger of the longitude span and the latitude span. The spans cover the region's
    /// scores plus the player's own score when the player is in that region. Example: longitudes 10
    /// to 30 and latitudes 5 to 12 give max(20, 7) = 20.
    /// </summary>
    public float GetMaxBounds(int id)
    {
        float minLong = float.MaxValue;
        float maxLong = float.MinValue;
        float minLat = float.MaxValue;
        float maxLat = float.MinValue;

        RegionLeaderboard regionLb;
        if (m_leaderboards.TryGetValue(id, out regionLb))
        {
            regionLb.GetLongLatBounds(out minLong, out maxLong, out minLat, out maxLat);
        }

        RegionLeaderboard playerLb;
        if (m_playerLeaderboards.TryGetValue(id, out playerLb))
        {
            // Read without a null check, so every board passed to AddPlayerLeaderboard needs
            // m_playerScore set.
            Score playerScore = playerLb.m_playerScore;
            minLong = Mathf.Min(minLong, playerScore.GetLong());
            maxLong = Mathf.Max(maxLong, playerScore.GetLong());
            minLat = Mathf.Min(minLat, playerScore.GetLat());
            maxLat = Mathf.Max(maxLat, playerScore.GetLat());
        }

        return Mathf.Max(maxLong - minLong, maxLat - minLat);
    }

    public string LastKnownPlayerToken()
    {
        return m_leaderboardController.LastKnownPlayerToken();
    }
}
