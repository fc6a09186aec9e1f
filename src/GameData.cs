using UnityEngine;

/// <summary>
/// The older mission-map game's data, still used by the boss mode and the mission map: the
/// player's progression through the map levels and money earnt, the mission in play, and which
/// special weapons have been used. BossMode creates it from the "GameData" prefab when there is
/// none; it lives across scenes. The static accessors give null while there is no instance.
/// </summary>
public class GameData : MonoBehaviour
{
    public class PlayerData
    {
        private int m_progressionLevel = 0;
        private bool m_didProgressionLevelUp = false;
        private int m_earntMoney = 0;

        /// <summary>
        /// The highest map level unlocked, zero-based.
        /// </summary>
        public int GetProgressionLevel()
        {
            return m_progressionLevel;
        }

        /// <summary>
        /// True when the last mission unlocked a new level, so the map can show it opening.
        /// </summary>
        public bool DidProgressionLevelUp()
        {
            return m_didProgressionLevelUp;
        }

        public void AddEarntMoney(int money)
        {
            m_earntMoney += money;
        }

        public void ProgressionLevelUp()
        {
            ++m_progressionLevel;
            m_didProgressionLevelUp = true;
        }
    }

    public class MissionData
    {
        /// <summary>
        /// Beating the boss unlocks the next map level.
        /// </summary>
        public void OnBossMissionSuccessfull()
        {
            GetPlayerData().ProgressionLevelUp();
        }

        /// <summary>
        /// Plays the mission again from the start by loading its scene afresh.
        /// </summary>
        public void RestartMission()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }

    public class Inventory
    {
        private int m_specialWeaponsUsed = 0;

        /// <summary>
        /// Records that the special weapon has been used once, so its first-use prompt is done.
        /// </summary>
        public void SetSpecialWeaponUsed(int index)
        {
            if (index >= 0 && index < 32)
            {
                m_specialWeaponsUsed |= 1 << index;
            }
        }
    }

    private PlayerData m_playerData = new PlayerData();
    private MissionData m_missionData = new MissionData();
    private Inventory m_inventory = new Inventory();

    private static GameData g_instance = null;

    public static GameData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static PlayerData GetPlayerData()
    {
        return g_instance != null ? g_instance.m_playerData : null;
    }

    public static MissionData GetMissionData()
    {
        return g_instance != null ? g_instance.m_missionData : null;
    }

    public static Inventory GetInventory()
    {
        return g_instance != null ? g_instance.m_inventory : null;
    }

    public static bool IsMarketingBuild()
    {
        return BuildSettings.IsMarketingBuild();
    }
}
