using System;
using UnityEngine;

/// <summary>
/// Prices in zomberries (gold), set in the inspector. Level-based prices are lists by soldier
/// level; a level past the end of a list pays its last price.
/// </summary>
public class ZomberryParams : MonoBehaviour
{
    [Serializable]
    public class EquipmentCost
    {
        public string m_equipmentName;
        public int m_cost;
    }

    public int m_fillAccelerationBarCost = 10;
    public int m_fillHeloicopterFuelCost = 5;
    public int m_goldForAmmoRefill = 2;
    public int m_goldForGrenadesRefill = 2;

    /// <summary>
    /// Price to finish a tower that is being built at once.
    /// </summary>
    public int m_towerBuildCost = 5;

    public int[] m_healSoldierAtBaseCosts = new int[] { 1 };
    public int[] m_healSoldierOnHelicopterCosts = new int[] { 2 };
    public int[] m_killedSoldierCosts = new int[] { 5 };

    /// <summary>
    /// Price of each premium recruit slot in the list, plus m_premiumRecruitCostPerLevel for each
    /// level of the recruit.
    /// </summary>
    public int[] m_premiumRecruitCosts = new int[] { 10 };
    public int m_premiumRecruitCostPerLevel = 5;

    /// <summary>
    /// Equipment that can be bought with gold; anything not listed has no gold price (0).
    /// </summary>
    public EquipmentCost[] m_equipmentCosts = new EquipmentCost[0];

    private static ZomberryParams g_instance = null;

    public static ZomberryParams Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public int GetTowerBuildCost()
    {
        return m_towerBuildCost;
    }

    public int GetHealSoldierAtBaseCost(int soldierLevel)
    {
        return GetCostForLevel(m_healSoldierAtBaseCosts, soldierLevel);
    }

    public int GetHealSoldierOnHelicopterCost(int soldierLevel)
    {
        return GetCostForLevel(m_healSoldierOnHelicopterCosts, soldierLevel);
    }

    /// <summary>
    /// Price to revive a killed soldier or bring back a missing one.
    /// </summary>
    public int GetKilledSoldierCost(int soldierLevel)
    {
        return GetCostForLevel(m_killedSoldierCosts, soldierLevel);
    }

    public int GetPremiumRecruitCost(int recruitIndex, int soldierLevel)
    {
        return GetCostForLevel(m_premiumRecruitCosts, recruitIndex) + Mathf.Max(0, soldierLevel) * m_premiumRecruitCostPerLevel;
    }

    public int GetEquipmentCost(string equipmentName)
    {
        foreach (EquipmentCost equipmentCost in m_equipmentCosts)
        {
            if (equipmentCost != null && equipmentCost.m_equipmentName == equipmentName)
            {
                return equipmentCost.m_cost;
            }
        }

        return 0;
    }

    private static int GetCostForLevel(int[] costs, int level)
    {
        if (costs == null || costs.Length == 0)
        {
            return 0;
        }

        return costs[Mathf.Clamp(level, 0, costs.Length - 1)];
    }
}
