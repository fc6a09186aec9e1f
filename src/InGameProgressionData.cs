using UnityEngine;

/// <summary>
/// How far the player has come and how hard the missions should be. Every mission started counts
/// as played. When a mission's results are applied, a failure is counted and the difficulty moves
/// by DifficultySettings' curve of the squad's average health loss, so a squad that comes back
/// hurt gets easier missions and one that comes back whole gets harder ones. Saved with the
/// profile under "InGameProgressionData".
/// </summary>
public class InGameProgressionData : MonoBehaviour
{
    public float m_startDifficulty = 0.0f;

    /// <summary>
    /// Missions played at which the progression level reaches 1.
    /// </summary>
    public int m_numMissionsForMaxProgression = 40;

    /// <summary>
    /// Difficulty from which enemies and weapons switch to their hardcore values.
    /// </summary>
    public float m_hardcoreDifficulty = 0.95f;

    private int m_numMissionsPlayed = 0;
    private int m_numMissionsFailed = 0;
    private float m_difficulty = 0.0f;

    private static InGameProgressionData g_instance = null;

    public static InGameProgressionData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    void Start()
    {
        SigslotController.RegisterSlot(this, "OnMissionStarted");
        SigslotController.RegisterSlot(this, "OnMissionFinished");
    }

    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnMissionStarted");
        SigslotController.UnRegisterSlot(this, "OnMissionFinished");
    }

    public int GetNumMissionsPlayed()
    {
        return m_numMissionsPlayed;
    }

    public int GetNumMissionsFailed()
    {
        return m_numMissionsFailed;
    }

    /// <summary>
    /// 0 (easiest) to 1 (hardest).
    /// </summary>
    public float GetDifficulty()
    {
        return m_difficulty;
    }

    /// <summary>
    /// 0 at the start of the game, 1 once m_numMissionsForMaxProgression missions are played.
    /// </summary>
    public float GetNormalisedProgressionLevel()
    {
        return Mathf.Clamp01((float)m_numMissionsPlayed / Mathf.Max(1, m_numMissionsForMaxProgression));
    }

    public bool IsHardcoreMode()
    {
        return m_difficulty >= m_hardcoreDifficulty;
    }

    private void OnMissionStarted()
    {
        ++m_numMissionsPlayed;
    }

    /// <summary>
    /// Sent for the location whose mission ended. Only a ground mission with a squad has results
    /// to judge (CurrentMissionResults is cleared only after this signal).
    /// </summary>
    private void OnMissionFinished(object location)
    {
        CurrentMissionResults results = CurrentMissionResults.Instance();
        if (results == null || results.GetNumSoldiers() == 0)
        {
            return;
        }

        if (!results.IsSuccess())
        {
            ++m_numMissionsFailed;
        }

        if (DifficultySettings.Instance() != null)
        {
            float averageHealthLoss = results.GetSoldierHealthLoss() / results.GetNumSoldiers();
            float delta = DifficultySettings.Instance().m_averageHealthLossToDifficultyDelta.Evaluate(averageHealthLoss);
            m_difficulty = Mathf.Clamp01(m_difficulty + delta);
        }
    }

    private void OnResetProfile()
    {
        m_numMissionsPlayed = 0;
        m_numMissionsFailed = 0;
        m_difficulty = Mathf.Clamp01(m_startDifficulty);
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("InGameProgressionData");
        profile.SerialiseValue("m_numMissionsPlayed", ref m_numMissionsPlayed);
        profile.SerialiseValue("m_numMissionsFailed", ref m_numMissionsFailed);
        profile.SerialiseValue("m_difficulty", ref m_difficulty);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("InGameProgressionData");
        profile.SerialiseValue("m_numMissionsPlayed", ref m_numMissionsPlayed);
        profile.SerialiseValue("m_numMissionsFailed", ref m_numMissionsFailed);
        profile.SerialiseValue("m_difficulty", ref m_difficulty);
        profile.PopPath();
    }
}
