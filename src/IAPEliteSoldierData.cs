/*
 * Holds the configuration for one elite soldier product and creates that soldier on demand. Awake
 * caches the mission count, level and both weapons from InAppPurchaseParams. Create then either
 * builds a new roster soldier with that loadout, or adds premium missions to an existing soldier
 * with the same name.
 */
using UnityEngine;

internal class IAPEliteSoldierData : MonoBehaviour
{
	/// <summary>
	/// The soldier is identified in the roster by this name, so two products that share a name add
	/// to the same soldier.
	/// </summary>
	public string m_soldierName = "Bob";
	public int m_modelID = 5;
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;

	private int m_numMissions;
	private int m_soldierLevel;
	private string m_primaryWeapon = "M60";
	private string m_secondaryWeapon = "SteyrAug";

	private void Awake()
	{
		if (!Purchases.IsSoldier(m_productID))
		{
		    Debug.LogError("IAPEliteSoldierData: Product ID is not a soldier on: " + name);
		    // The early return leaves the default level, missions and weapons in place for a
		    // product that is not a soldier.
		    return;
		}
		m_numMissions = InAppPurchaseParams.Instance().GetExpiryInMissions(m_productID);
        m_soldierLevel = InAppPurchaseParams.Instance().GetSoldierLevel(m_productID);
        m_primaryWeapon = InAppPurchaseParams.Instance().GetSoldierPrimaryWeapon(m_productID);
        m_secondaryWeapon = InAppPurchaseParams.Instance().GetSoldierSecondaryWeapon(m_productID);
    }

    public int GetNumMissions()
    {
        return m_numMissions;
    }

    public int GetSoldierLevel()
    {
        return m_soldierLevel;
    }

    /// <summary>
    /// The gold cost is read fresh each time rather than cached in Awake.
    /// </summary>
    public int GetGoldCost()
    {
        return InAppPurchaseParams.Instance().GetGoldCost(m_productID);
    }

    public SoldierData Create(int outpostID)
    {
        SoldierData soldier = SoldierRoster.Instance().FindSoldierByName( m_soldierName );
        if (soldier == null)
        {
            soldier = SoldierRoster.Instance().CreateNewSoldier(m_soldierName, m_soldierLevel, outpostID);
            soldier.SetPremiumMissions(m_numMissions);
            // Each weapon is bought before it is equipped; the flag passed to SetWeapon picks the
            // primary (true) or secondary (false) slot.
            soldier.BuyWeapon(m_primaryWeapon);
            soldier.BuyWeapon(m_secondaryWeapon);
            soldier.SetWeapon(m_primaryWeapon, true);
            soldier.SetWeapon(m_secondaryWeapon, false);
            soldier.SetModelID(m_modelID);
            
        }
        else
        {
            // Buying again for an existing soldier only extends the premium missions; the level
            // and weapons stay unchanged.
            soldier.AddPremiumMissions(m_numMissions);
        }

        MusicManager.Instance().OnIAP();

		return soldier;
	}
}
