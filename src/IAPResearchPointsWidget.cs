/*
 * Shows and sells one research points pack. It mirrors the credit pack widget: OnEnable fills the
 * amount label and, except for RESEARCH_PACK_1, sets the savings sticker against that first pack.
 * The gold and money purchase paths both end by sending "OnInit" so that the shared purchase
 * widget redraws.
 */
using UnityEngine;

internal class IAPResearchPointsWidget : MonoBehaviour
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
    private int m_numResearchPoints;
	
	private void Awake()
	{
		if (!Purchases.IsResearchPointsPack(m_productID))
		{
		    Debug.LogError("IAPResearchPointsWidget: Product ID is not a research points pack on: " + name);
		}
	}

	private void OnEnable()
	{
	    if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_numResearchPoints = InAppPurchaseParams.Instance().GetResearchPointsInPack(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			label.text = NGUIUtils.GetNiceNumber(m_numResearchPoints);

			// RESEARCH_PACK_1 is the reference rate for savings, so it gets no savings sticker of
			// its own.
			if (m_productID != Purchases.eProduct.RESEARCH_PACK_1)
			{
				int baseAmount = InAppPurchaseParams.Instance().GetResearchPointsInPack(Purchases.eProduct.RESEARCH_PACK_1);
				IAPPurchaseWidget.SetExtraFreeSticker(transform, baseAmount, Purchases.eProduct.RESEARCH_PACK_1, m_numResearchPoints, m_productID);
			}
	    }
	}

	private void OnBuyWithMoneyClicked() 
	{
		if (Purchases.IsResearchPointsPack(m_productID))
		{
			PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
		}
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// The product-type check ignores successes reported for other kinds of product.
		if (success && Purchases.IsResearchPointsPack(product))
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

		gameObject.SendMessage("OnInit");
	}
}
