/*
 * Shows and sells one boost product. OnEnable reads the boost's duration and amount from
 * InAppPurchaseParams into the "Button" and "Amount" labels. The buy handlers are reached by
 * message from the shared purchase widget on the same object. A gold purchase completes at once. A
 * money purchase completes only when PurchaseController reports success. Both paths then refresh
 * the boost status display and notify the music manager.
 */
using UnityEngine;

internal class IAPBoostWidget : MonoBehaviour
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
	
	private float m_expiryInDays;
	private float m_boostAmount;
	
	private void Awake()
	{
		// Only logs a misconfigured product ID; the widget stays usable, and OnBuyWithMoneyClicked
		// repeats the check before buying.
		if (!Purchases.IsABoost(m_productID))
		{
		    Debug.LogError("IAPBoostWidget: Product ID is not a boost on: " + name);
		}
	}

	private void OnEnable()
	{
	    if (InAppPurchaseParams.Instance())
		{
			m_expiryInDays = InAppPurchaseParams.Instance().GetExpiryInDays(m_productID);
			m_boostAmount = InAppPurchaseParams.Instance().GetBoostAmount(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			if (BuildSettings.UseLocalisedStrings())
			{
			    // The cast truncates the expiry, so 2.9 days is shown as 2.
			    label.text = string.Format(Localization.instance.Get("TEXT_Duration_Days"), (int)(m_expiryInDays));
			}
			else
			{
			    label.text = ((int)(m_expiryInDays)).ToString() + " days";
			}

			UILabel amount = GameObjectUtils.GetChildComponent<UILabel>(transform, "Amount");
			// The boost amount is a fraction: 0.5 is shown as "+50%".
			amount.text = "+" + ((int)(m_boostAmount*100.0f)).ToString() + "%";
		}
	}
	
	private void OnBuyWithMoneyClicked() 
	{
		if (Purchases.IsABoost(m_productID))
		{
			PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
		}
	}
	
	private void OnBuyWithGoldClicked()
	{
		Purchases.Instance().ProcessPurchaseComplete(m_productID);
		
		OnSuccessfullPurchase();
	}
	
	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
	    if (success)
	    {
	        OnSuccessfullPurchase();
	    }
	}

	private void OnSuccessfullPurchase()
	{
        // The status widget may not exist in every scene, so it is refreshed only when present.
        if (BoostStatusWidget.Instance()) { BoostStatusWidget.Instance().Refresh(); }

		MusicManager.Instance().OnIAP();
	}
}
