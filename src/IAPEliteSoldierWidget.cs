/*
 * Shows and sells an elite soldier from the store grid. OnEnable fills the mission-count label and
 * hides the widget entirely if the roster already has a soldier of this name. A gold purchase
 * creates the soldier or extends its missions directly. A money purchase goes through
 * PurchaseController. After either path, OnSuccessfullPurchase removes the widget from the grid
 * once the roster holds the soldier.
 */
using UnityEngine;

internal class IAPEliteSoldierWidget : MonoBehaviour
{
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
		    Debug.LogError("IAPEliteSoldierWidget: Product ID is not a soldier on: " + name);
		}
	}

	private void OnEnable()
	{
	    if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_numMissions = InAppPurchaseParams.Instance().GetExpiryInMissions(m_productID);
	        m_soldierLevel = InAppPurchaseParams.Instance().GetSoldierLevel(m_productID);
            m_primaryWeapon = InAppPurchaseParams.Instance().GetSoldierPrimaryWeapon(m_productID);
            m_secondaryWeapon = InAppPurchaseParams.Instance().GetSoldierSecondaryWeapon(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			if (BuildSettings.UseLocalisedStrings())
			{
				label.text = string.Format(Localization.instance.Get("TEXT_Duration_Missions"), m_numMissions);
			}
			else
			{
				label.text = m_numMissions.ToString() + " Missions";
			}
		}

		// A missing roster counts as "no soldier", so the widget is still shown.
		SoldierData existingSoldier = SoldierRoster.Instance() == null ? null : SoldierRoster.Instance().FindSoldierByName(m_soldierName);
		if (existingSoldier == null)
		{
			GameObjectUtils.SetActiveRecursively(gameObject, true);
		}
		else
		{
			// Deactivating the object from its own OnEnable means that a soldier can be offered
			// only while unowned.
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
	}

	private void OnBuyWithMoneyClicked() 
	{
		if (Purchases.IsSoldier(m_productID))
		{
			PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
		}
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		if (success && Purchases.IsSoldier(product))
		{
			OnSuccessfullPurchase();
		}
	}

	private void OnBuyWithGoldClicked()
	{
		SoldierData soldier = SoldierRoster.Instance().FindSoldierByName( m_soldierName );
		if (soldier == null)
		{
			// -1 is passed as the outpost ID for soldiers bought with gold here.
			soldier = SoldierRoster.Instance().CreateNewSoldier(m_soldierName, m_soldierLevel, -1);
			soldier.SetPremiumMissions(m_numMissions);
			soldier.BuyWeapon(m_primaryWeapon);
			soldier.BuyWeapon(m_secondaryWeapon);
			soldier.SetWeapon(m_primaryWeapon, true);
			soldier.SetWeapon(m_secondaryWeapon, false);
			soldier.SetModelID(m_modelID);
		}
		else
		{
			soldier.AddPremiumMissions(m_numMissions);
		}
			
		OnSuccessfullPurchase();
	}
	
	private void OnSuccessfullPurchase()
	{
		SoldierData soldierData = SoldierRoster.Instance().FindSoldierByName(m_soldierName);
		// The widget is removed only when the roster now holds the soldier; otherwise it stays in
		// the grid.
		if (soldierData != null)
		{
			RemoveFromList();
		}

		MusicManager.Instance().OnIAP();
	}

	private void RemoveFromList()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);

		// Repositioning closes the gap left by the hidden widget. A parent without SRUIGrid is
		// skipped.
		SRUIGrid grid = transform.parent.GetComponent<SRUIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}
}
