/*
 * Shows and sells a piece of time-limited equipment by name. OnEnable fills the duration label and
 * hides the widget when there is no item name, no equipment database, or the item is already
 * owned. A money purchase is requested only for a known, unowned item. On success the item gets
 * its expiry, is marked owned and is removed from the grid.
 */
using UnityEngine;

internal class IAPSpecialItemWidget : MonoBehaviour
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
	public string m_itemName;
	private Equipment m_item;

	private float m_expiryInDays;

	private void Awake()
	{
		// NUM_PRODUCTS is the unset default, so this only reports a product that was never
		// assigned.
		if (m_productID == Purchases.eProduct.NUM_PRODUCTS)
		{
		    Debug.LogError("IAPSpecialItemWidget: Product ID is not setup on: " + name);
		}
	}

	private void OnEnable()
	{
		if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			// The expiry stored here is later applied to the item in OnSuccessfullPurchase, so
			// OnEnable must have run with both singletons present.
			m_expiryInDays = InAppPurchaseParams.Instance().GetExpiryInDays(m_productID);
			
			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			if (BuildSettings.UseLocalisedStrings())
			{
				label.text = string.Format(Localization.instance.Get("TEXT_Duration_Days"), (int)(m_expiryInDays));
			}
			else
			{
				label.text = ((int)(m_expiryInDays)).ToString() + " days";
			}
		}

		if (string.IsNullOrEmpty(m_itemName) || EquipmentDatabase.Instance() == null || EquipmentDatabase.Instance().IsOwned(m_itemName))
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
		else
		{
			GameObjectUtils.SetActiveRecursively(gameObject, true);
		}
	}
	
	private void OnBuyWithMoneyClicked()
	{
		if (!string.IsNullOrEmpty(m_itemName))
		{
			m_item = EquipmentDatabase.Instance().FindEquipment(m_itemName);
			// The purchase is requested only for an item that exists in the database and is not
			// yet owned.
			if (m_item && !EquipmentDatabase.Instance().IsOwned(m_itemName))
			{
				PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
			}
		}
	}
	
	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
	    if (success && m_productID == product)
	    {
	        OnSuccessfullPurchase();
		}
	}

	private void OnSuccessfullPurchase()
	{
		// The item is looked up again because the callback may arrive after m_item was set.
		m_item = EquipmentDatabase.Instance().FindEquipment(m_itemName);
		// The expiration is set before MakeOwned, so the item is owned with its time limit already
		// in place.
		m_item.SetExpiration(m_expiryInDays);
		EquipmentDatabase.Instance().MakeOwned(m_item);

		MusicManager.Instance().OnIAP();
		
		RemoveFromList();
	}

	private void RemoveFromList()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);

		SRUIGrid grid = transform.parent.GetComponent<SRUIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}
	}
}
