/*
 * Shows and sells grenades under the fixed GRENADES_1 product. OnEnable reads the expiry in days
 * for the duration label. A gold purchase adds m_numGrenades bonus grenades to the player
 * directly. A money purchase completes through the PurchaseController callback.
 */
using UnityEngine;

internal class IAPGrenadeWidget : MonoBehaviour
{
	public int m_numGrenades = 1;
	/// <summary>
	/// Unlike the other widgets, the product is fixed in code rather than set per instance.
	/// </summary>
	private Purchases.eProduct m_productID = Purchases.eProduct.GRENADES_1;
	private float m_expiryInDays;

	private void OnEnable()
	{
	    if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			// m_expiryInDays is set only here. If the singletons are absent, it stays 0 for
			// OnBuyWithGoldClicked.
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
	}
	
	private void OnBuyWithMoneyClicked() 
	{
		PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
	    if (success && product == m_productID)
	    {
			OnSuccessfullPurchase();
		}
	}

	private void OnBuyWithGoldClicked()
	{
		// Each grenade is added separately with the same expiry, so m_numGrenades = 3 makes three
		// calls.
		for (int i = 0; i < m_numGrenades; i++)
		{
	        PlayerData15.Instance().AddBonusGrenade(m_expiryInDays);
		}

		OnSuccessfullPurchase();
	}
	
	private void OnSuccessfullPurchase()
	{
		MusicManager.Instance().OnIAP();
	}
}
