using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's wallet and standing: credits, zomberries (gold), research points, war points,
/// health packs, bonus grenades, timed boosts and how often each mission mode has been played.
/// The currencies are held as SecureInt. Saved with the profile under "PlayerData15".
/// </summary>
public class PlayerData15 : MonoBehaviour
{
    /// <summary>
    /// BOOST_XP is the name the notifications use for the XP boost.
    /// </summary>
    public enum eBoostType
    {
        XP = 0,
        WAR_POINTS,
        RESEARCH_POINTS,
        NUM_BOOST_TYPES,

        BOOST_XP = XP
    }

    // Starting values, given on a profile reset
    public int m_startCredits = 100;
    public int m_startZomberries = 10;
    public int m_startResearchPoints = 0;
    public int m_startHealthPacks = 1;

    private SecureInt m_credits = 0;
    private SecureInt m_zomberries = 0;
    private SecureInt m_researchPoints = 0;
    private SecureInt m_points = 0;

    /// <summary>
    /// Set when points are awarded and cleared when the leaderboard reports a score at least as
    /// high, so only points not yet on the server make it dirty.
    /// </summary>
    private bool m_pointsDirty = false;

    private int m_numHealthPacks = 0;

    /// <summary>
    /// Expiry times (CurrentTime seconds) of the bonus grenades bought.
    /// </summary>
    private List<double> m_bonusGrenadeExpiryTimes = new List<double>();

    private float[] m_boostAmounts = new float[(int)eBoostType.NUM_BOOST_TYPES];
    private double[] m_boostExpiryTimes = new double[(int)eBoostType.NUM_BOOST_TYPES];

    /// <summary>
    /// Plays per mission mode, indexed by the mode's value.
    /// </summary>
    private int[] m_numPlays = new int[0];

    private static PlayerData15 g_instance = null;

    public static PlayerData15 Instance()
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
    }

    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnMissionStarted");
    }

    #region Profile
    private void OnResetProfile()
    {
        m_credits = m_startCredits;
        m_zomberries = m_startZomberries;
        m_researchPoints = m_startResearchPoints;
        m_points = 0;
        m_pointsDirty = false;
        m_numHealthPacks = m_startHealthPacks;
        m_bonusGrenadeExpiryTimes = new List<double>();
        m_boostAmounts = new float[(int)eBoostType.NUM_BOOST_TYPES];
        m_boostExpiryTimes = new double[(int)eBoostType.NUM_BOOST_TYPES];
        m_numPlays = new int[0];
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("PlayerData15");

        profile.AddInt("m_credits", m_credits);
        profile.AddInt("m_zomberries", m_zomberries);
        profile.AddInt("m_researchPoints", m_researchPoints);
        profile.AddInt("m_points", m_points);
        profile.SerialiseValue("m_pointsDirty", ref m_pointsDirty);
        profile.SerialiseValue("m_numHealthPacks", ref m_numHealthPacks);
        profile.SerialiseValue("m_bonusGrenadeExpiryTimes", ref m_bonusGrenadeExpiryTimes);
        profile.SerialiseValue("m_boostAmounts", ref m_boostAmounts);
        profile.SerialiseValue("m_boostExpiryTimes", ref m_boostExpiryTimes);
        profile.SerialiseValue("m_numPlays", ref m_numPlays);

        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("PlayerData15");

        m_credits = profile.GetInt("m_credits", m_credits);
        m_zomberries = profile.GetInt("m_zomberries", m_zomberries);
        m_researchPoints = profile.GetInt("m_researchPoints", m_researchPoints);
        m_points = profile.GetInt("m_points", m_points);
        profile.SerialiseValue("m_pointsDirty", ref m_pointsDirty);
        profile.SerialiseValue("m_numHealthPacks", ref m_numHealthPacks);
        profile.SerialiseValue("m_bonusGrenadeExpiryTimes", ref m_bonusGrenadeExpiryTimes);
        profile.SerialiseValue("m_boostAmounts", ref m_boostAmounts);
        profile.SerialiseValue("m_boostExpiryTimes", ref m_boostExpiryTimes);
        profile.SerialiseValue("m_numPlays", ref m_numPlays);

        profile.PopPath();
    }
    #endregion

    #region Credits
    public int GetNumCredits()
    {
        return m_credits;
    }

    public void AwardCredits(int credits)
    {
        m_credits = m_credits + credits;
    }

    public void AwardIAPCredits(int credits, Purchases.eProduct product)
    {
        m_credits = m_credits + credits;
        LogCurrencyEvent("CreditsPurchased", product.ToString(), credits);
    }

    /// <summary>
    /// Refused (false, nothing taken) when the player has fewer credits than asked.
    /// </summary>
    public bool SpendCredits(int credits, string description)
    {
        if (credits < 0 || credits > m_credits)
        {
            return false;
        }

        m_credits = m_credits - credits;
        LogCurrencyEvent("CreditsSpent", description, credits);
        return true;
    }
    #endregion

    #region Zomberries
    public int GetNumZomberries()
    {
        return m_zomberries;
    }

    /// <summary>
    /// Free gold: it is taken from the zomberry pot (OnZomberriesRewarded).
    /// </summary>
    public void AwardZomberries(int zomberries, string reason)
    {
        m_zomberries = m_zomberries + zomberries;
        LogCurrencyEvent("GoldAwarded", reason, zomberries);
        SigslotController.SendSignal("OnZomberriesRewarded", zomberries);
    }

    /// <summary>
    /// Bought gold: not taken from the pot, and recorded on the server inventory.
    /// </summary>
    public void AwardIAPZomberries(int zomberries, Purchases.eProduct product)
    {
        m_zomberries = m_zomberries + zomberries;
        LogCurrencyEvent("GoldPurchased", product.ToString(), zomberries);

        if (PlayerInventory.Instance() != null)
        {
            PlayerInventory.Instance().AddTransaction(PlayerInventory.GOLD_ITEM, zomberries, false);
        }
    }

    /// <summary>
    /// Refused (false, nothing taken) when the player has fewer zomberries than asked.
    /// </summary>
    public bool SpendZomberries(int zomberries, string itemDescription)
    {
        if (zomberries < 0 || zomberries > m_zomberries)
        {
            return false;
        }

        m_zomberries = m_zomberries - zomberries;
        LogCurrencyEvent("GoldSpent", itemDescription, zomberries);

        if (PlayerInventory.Instance() != null && zomberries > 0)
        {
            PlayerInventory.Instance().AddTransaction(PlayerInventory.GOLD_ITEM, zomberries, true);
        }
        return true;
    }
    #endregion

    #region Research points
    public int GetNumResearchPoints()
    {
        return m_researchPoints;
    }

    /// <summary>
    /// A research points boost adds its share on top (rounded up) and reports it.
    /// </summary>
    public void AwardResearchPoints(int researchPoints)
    {
        int bonus = GetBoostBonus(eBoostType.RESEARCH_POINTS, researchPoints);
        m_researchPoints = m_researchPoints + researchPoints + bonus;

        SigslotController.SendSignal("OnResearchPointsRewarded", researchPoints + bonus);
        if (bonus > 0)
        {
            SigslotController.SendSignal("OnResearchPointsBoostAwarded", bonus);
        }
    }

    public void AwardIAPResearchPoints(int researchPoints, Purchases.eProduct product)
    {
        m_researchPoints = m_researchPoints + researchPoints;
        LogCurrencyEvent("ResearchPointsPurchased", product.ToString(), researchPoints);
        SigslotController.SendSignal("OnResearchPointsRewarded", researchPoints);
    }

    /// <summary>
    /// Pays the researchable's cost. Refused (false, nothing taken) when the player has fewer
    /// points than it costs.
    /// </summary>
    public bool SpendResearchPoints(Researchable researchable)
    {
        int cost = researchable.m_researchPoints;
        if (cost < 0 || cost > m_researchPoints)
        {
            return false;
        }

        m_researchPoints = m_researchPoints - cost;
        SigslotController.SendSignal("OnResearchPointsSpent", cost);
        return true;
    }
    #endregion

    #region War points
    public int GetPoints()
    {
        return m_points;
    }

    public bool GetPointsDirty()
    {
        return m_pointsDirty;
    }

    /// <summary>
    /// A war points boost adds its share on top (rounded up) and reports it.
    /// </summary>
    public void AwardPoints(int points)
    {
        if (points == 0)
        {
            return;
        }

        int bonus = GetBoostBonus(eBoostType.WAR_POINTS, points);
        m_points = m_points + points + bonus;
        m_pointsDirty = true;

        SigslotController.SendSignal("OnPointsRewarded", points + bonus);
        if (bonus > 0)
        {
            SigslotController.SendSignal("OnWarPointsBoostAwarded", bonus);
        }
    }

    /// <summary>
    /// The leaderboard's score for this player. A higher score than held here (points earned on
    /// another install) is taken over; points are dirty only while the server has fewer.
    /// </summary>
    public void PointsSyncedFromServer(int serverPoints)
    {
        if (serverPoints > m_points)
        {
            m_points = serverPoints;
        }

        m_pointsDirty = m_points > serverPoints;
    }
    #endregion

    #region Items
    public int GetNumHealthPacks()
    {
        return m_numHealthPacks;
    }

    public void AddHealthPacks(int num)
    {
        m_numHealthPacks += num;
    }

    /// <summary>
    /// Refused (false) when there is no pack left.
    /// </summary>
    public bool SpendHealthPack()
    {
        if (m_numHealthPacks <= 0)
        {
            return false;
        }

        --m_numHealthPacks;
        return true;
    }

    /// <summary>
    /// Adds one bonus grenade that lasts for the given number of days; expired ones are dropped.
    /// </summary>
    public void AddBonusGrenade(float expiryInDays)
    {
        double now = CurrentTime.GetCurrentTimeInSeconds();
        m_bonusGrenadeExpiryTimes.RemoveAll(delegate (double expiry) { return expiry <= now; });
        m_bonusGrenadeExpiryTimes.Add(now + expiryInDays * 24.0 * 60.0 * 60.0);
    }
    #endregion

    #region Boosts
    /// <summary>
    /// Starts a boost of the given fraction (0.25 gives 25% more) for the given number of days.
    /// Awarding a boost that is still running keeps the larger amount and adds the time on.
    /// </summary>
    public void AwardBoost(eBoostType type, float amount, float expiryInDays)
    {
        double now = CurrentTime.GetCurrentTimeInSeconds();
        double duration = expiryInDays * 24.0 * 60.0 * 60.0;
        int index = (int)type;

        if (m_boostExpiryTimes[index] > now)
        {
            m_boostAmounts[index] = Mathf.Max(m_boostAmounts[index], amount);
            m_boostExpiryTimes[index] += duration;
        }
        else
        {
            m_boostAmounts[index] = amount;
            m_boostExpiryTimes[index] = now + duration;
        }

        if (NotificationManager.Instance() != null)
        {
            NotificationManager.Instance().SetBoostExpireTime(type, m_boostExpiryTimes[index] - now);
        }
    }

    /// <summary>
    /// The fraction the boost adds while it runs, 0 once it has expired.
    /// </summary>
    public float GetBoostAmount(eBoostType type)
    {
        // Asked for every kill, so the clock's unsafe form (no warning before the time sync).
        int index = (int)type;
        if (m_boostExpiryTimes[index] > CurrentTime.GetCurrentTimeInSecondsUnsafe())
        {
            return m_boostAmounts[index];
        }

        return 0.0f;
    }

    public float GetXPMultiplier()
    {
        return 1.0f + GetBoostAmount(eBoostType.XP);
    }

    private int GetBoostBonus(eBoostType type, int amount)
    {
        float boost = GetBoostAmount(type);
        if (boost <= 0.0f || amount <= 0)
        {
            return 0;
        }

        return Mathf.CeilToInt(amount * boost);
    }
    #endregion

    #region Plays
    public int GetNumPlays(eMode mode)
    {
        int index = (int)mode;
        if (index < 0 || index >= m_numPlays.Length)
        {
            return 0;
        }

        return m_numPlays[index];
    }

    /// <summary>
    /// A mission has been set up and is about to load: it counts as a play of its mode.
    /// </summary>
    private void OnMissionStarted()
    {
        if (CurrentMissionSetup.Instance() == null)
        {
            return;
        }

        int index = (int)CurrentMissionSetup.Instance().GetMode();
        if (index < 0)
        {
            return;
        }

        if (index >= m_numPlays.Length)
        {
            System.Array.Resize(ref m_numPlays, index + 1);
        }

        ++m_numPlays[index];
    }
    #endregion

    private void LogCurrencyEvent(string eventName, string item, int amount)
    {
        if (AnalyticsTracker.Instance() == null)
        {
            return;
        }

        Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
        parameters.Add("Item", item ?? string.Empty);
        parameters.Add("Amount", amount.ToString());
        AnalyticsTracker.Instance().LogEvent(eventName, parameters);
    }
}
