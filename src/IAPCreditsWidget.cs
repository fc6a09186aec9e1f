/*
 * Shows and sells one credit pack. OnEnable fills the "Button" label from the pack size and, for
 * every pack except the first, sets the savings sticker by comparing against CREDITS_PACK_1. A
 * purchase with money goes through PurchaseController and finishes in PurchaseCallback; a gold
 * purchase completes immediately. Either path then sends "OnInit" so that the shared purchase
 * widget on the same object redraws its price and stickers.
 */
using UnityEngine;

internal class IAPCreditsWidget : MonoBehaviour
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
    private int m_numCredits;
	
	private void Awake()
	{
		if (!Purchases.IsCreditPack(m_productID))
		{
		    Debug.LogError("IAPCreditsWidget: Product ID is not a credits pack on: " + name);
		}
	}

	private void OnEnable()
	{
	    if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_numCredits = InAppPurchaseParams.Instance().GetCreditsInPack(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			label.text = NGUIUtils.GetNiceCredits(m_numCredits);

			// CREDITS_PACK_1 is the reference rate for savings, so it never shows a savings
			// sticker of its own.
			if (m_productID != Purchases.eProduct.CREDITS_PACK_1)
			{
				int baseAmount = InAppPurchaseParams.Instance().GetCreditsInPack(Purchases.eProduct.CREDITS_PACK_1);
				IAPPurchaseWidget.SetExtraFreeSticker(transform, baseAmount, Purchases.eProduct.CREDITS_PACK_1, m_numCredits, m_productID);
			}
		}
	}

	private void OnBuyWithMoneyClicked() 
	{
		if (Purchases.IsCreditPack(m_productID))
		{
			PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
		}
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// The callback also checks the reported product type, so a success for a non-credit
		// product is ignored.
		if (success && Purchases.IsCreditPack(product))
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

		// SendMessage reaches private methods of any component on this object, including
		// IAPPurchaseWidget.OnInit.
		gameObject.SendMessage("OnInit");
	}
}
