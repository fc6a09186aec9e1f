/*
 * Shows and sells the HEALTH_PACK_1 product. OnEnable shows the number of packs from
 * InAppPurchaseParams on the "Button" label. The gold path hands the product to
 * Purchases.ProcessPurchaseComplete, while the money path waits for PurchaseController to report
 * success for this product.
 */
using UnityEngine;

internal class IAPHealthPackWidget : MonoBehaviour
{
	private Purchases.eProduct m_productID = Purchases.eProduct.HEALTH_PACK_1;
    /// <summary>
    /// The default of 5 is replaced whenever both singletons exist at OnEnable.
    /// </summary>
    private int m_numPacks = 5;

	private void OnEnable()
	{
	    if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
	        m_numPacks = InAppPurchaseParams.Instance().GetNumHealthPacks(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
	        label.text = m_numPacks.ToString();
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
		Purchases.Instance().ProcessPurchaseComplete(m_productID);

		OnSuccessfullPurchase();
	}
	
	private void OnSuccessfullPurchase()
	{
		MusicManager.Instance().OnIAP();
	}
}
