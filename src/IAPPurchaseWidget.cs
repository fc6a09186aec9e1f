/*
 * Implements the shared price, title and sticker logic for every store entry, alongside a
 * product-specific widget on the same object. OnInit decides between a gold price and a money
 * price, then fills the labels and stickers. OnBuyClicked either spends zomberries or requests a
 * money purchase, sending a message that the sibling widget handles. The widget subscribes to the
 * purchase-complete event while enabled so that it can redraw. SetExtraFreeSticker is also called
 * by the pack widgets to show savings against a base pack.
 */
using UnityEngine;

internal class IAPPurchaseWidget : MonoBehaviour 
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
	
	private bool m_isGoldPurchase;
	private int m_goldCost;

	/// <summary>
	/// Shows how much more the pack gives than the base pack would at the same price. Example: base
	/// 100 for price 1, this pack 600 for price 5. Then baseRate = 100, amountAtBaseRate = 500 and
	/// saving = 100. A credit pack scales this to 100000 before formatting.
	/// </summary>
	public static void SetExtraFreeSticker(Transform widget, int baseAmount, Purchases.eProduct baseProduct, int packAmount, Purchases.eProduct product)
	{
		GameObject sticker = GameObjectUtils.FindChildGameObject(widget, "Sticker");
		if (sticker != null)
		{
			UILabel amount = GameObjectUtils.GetChildComponent<UILabel>(sticker.transform, "AmountLabel");
			if (amount != null)
			{
				float price;
				float basePrice;
					
				int goldCost = InAppPurchaseParams.Instance().GetGoldCost(product);
				// Gold cost takes precedence; when it is 0 or less, both prices come from the
				// store product prices instead.
				if (goldCost > 0)
				{
					price = goldCost;
					basePrice = InAppPurchaseParams.Instance().GetGoldCost(baseProduct);
				}
				else
				{
					price = Purchases.Instance().GetProductPrice(product);
					basePrice = Purchases.Instance().GetProductPrice(baseProduct);
				}
					
				float baseRate = baseAmount / basePrice;
				float amountAtBaseRate = baseRate * price;
					
				float saving = packAmount - amountAtBaseRate;
				// A pack that is no better than the base rate loses its sticker entirely.
				if (saving <= 0)
				{
					GameObjectUtils.SetActiveRecursively(sticker, false);
					return;
				}
					
				if (Purchases.IsCreditPack(product))
				{
					saving *= 1000.0f;	// credit packs have lost their 3 zeroes
					// Large credit savings are shown in millions: 3,200,000 gives "3 mill".
					if (saving > 1000000.0f)
					{
						float millions = (saving / 1000000.0f);
						amount.text = string.Format("{0:0} mill", millions);
						return;
					}
				}

				amount.text = NGUIUtils.GetNiceNumber(Mathf.CeilToInt(saving));
			}
		}
	}


	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps inactive clones from
		// reacting to purchases.
		Purchases.Instance().m_purchaseCompleteEvent += OnPurchaseComplete;
	}
	
	private void OnDisable()
	{
		Purchases.Instance().m_purchaseCompleteEvent -= OnPurchaseComplete;
	}
	
	private void OnPurchaseComplete() 
	{
		if (gameObject != null && gameObject.activeInHierarchy)
		{
			OnInit();
		}
	}

    public IAPDialog.ePurchaseType GetPurchaseType()
    {
        return Purchases.GetPurchaseType(m_productID);
    }

	public int GetSortScore()
    {
        return InAppPurchaseParams.Instance().GetSortScore(m_productID);
    }

	private void OnInit()
	{
		UILabel price = GameObjectUtils.GetChildComponent<UILabel>(transform, "Price");
		GameObject goldCostGameObject = GameObjectUtils.FindChildGameObject(transform, "GoldCost");

		m_goldCost = InAppPurchaseParams.Instance().GetGoldCost(m_productID);
		// Gold pricing needs both a positive gold cost and a "GoldCost" child. Without the child,
		// the money price is shown even if a gold cost is configured.
		m_isGoldPurchase = m_goldCost > 0 && goldCostGameObject != null;
		
		if (m_isGoldPurchase)
		{
			if (price != null)
			{
				GameObjectUtils.SetActiveRecursively(price.gameObject, false);
			}

			UILabel goldLabel = goldCostGameObject.GetComponentInChildren<UILabel>();
			goldLabel.text = "" + m_goldCost;
		}
		else
		{
			if (goldCostGameObject != null)
			{
				GameObjectUtils.SetActiveRecursively(goldCostGameObject, false);
			}

			if (price != null)
			{
				price.text = Purchases.Instance().GetCurrencySymbol() + Purchases.Instance().GetProductPrice(m_productID);
			}
		}

		UILabel title = GameObjectUtils.GetChildComponent<UILabel>(transform, "Title");
		if (title != null)
		{
			title.text = Purchases.Instance().GetProductTitle(m_productID);
		}

		GameObject mostPopular = GameObjectUtils.FindChildGameObject(transform, "Sticker_MostPopular");
		if (mostPopular != null)
		{
			GameObjectUtils.SetActiveRecursively(mostPopular, InAppPurchaseParams.Instance().IsMostPopular(m_productID));
		}

		GameObject specialOffer = GameObjectUtils.FindChildGameObject(transform, "Sticker_SpecialOffer");
		if (specialOffer != null)
		{
			// The fraction becomes a whole percent: 0.25 gives 25, shown as "25%".
			int percent = (int)(InAppPurchaseParams.Instance().GetExtraPercentageFree(m_productID) * 100);
			if (percent <= 0)
			{
				GameObjectUtils.SetActiveRecursively(specialOffer, false);
			}
			else
			{	
				GameObject numFreeSticker = GameObjectUtils.FindChildGameObject(transform, "Sticker");
				if (numFreeSticker != null)
				{
				    // The special-offer sticker replaces the savings sticker, so only one of them
				    // is visible.
				    GameObjectUtils.SetActiveRecursively(numFreeSticker, false);
				}

				UILabel amount = GameObjectUtils.GetChildComponent<UILabel>(specialOffer.transform, "AmountLabel");
				amount.text = percent + "%";
				UILabel smallAmount = GameObjectUtils.GetChildComponent<UILabel>(specialOffer.transform, "SmallAmountLabel");
				smallAmount.text = GetBonusAmount(m_productID).ToString();
			}
		}
	}
	
	private void OnBuyClicked()
	{
		if (m_isGoldPurchase)
		{
		    // The gold handler is sent only when the spend succeeds. A failed spend does nothing
		    // here beyond the redraw below.
		    if (GameCurrencyController.Instance().SpendZomberries( m_goldCost, m_productID.ToString() ))
		    {
		        GameCurrencyController.Instance().ShowSuccessDialog();
				gameObject.SendMessage("OnBuyWithGoldClicked");
		    }
		}
		else
		{
			// The sibling widget receives this message and starts the store purchase.
			gameObject.SendMessage("OnBuyWithMoneyClicked");
		}
		
		// The redraw is skipped if the sibling deactivated the object (for example after removing
		// itself from the list).
		if (gameObject != null && gameObject.activeInHierarchy)
		{
			OnInit();
		}
	}

	/// <summary>
	/// The bonus is the pack size times the extra fraction, truncated: 400 gold at 0.25 gives 100.
	/// Products that are not packs give 0.
	/// </summary>
	private int GetBonusAmount(Purchases.eProduct product)
	{
		if (Purchases.IsGoldPack(product))
		{
		    return (int)(InAppPurchaseParams.Instance().GetGoldInPack(product) * InAppPurchaseParams.Instance().GetExtraPercentageFree(product));
		}
		else if (Purchases.IsCreditPack(product))
		{
		    return (int)(InAppPurchaseParams.Instance().GetCreditsInPack(product) * InAppPurchaseParams.Instance().GetExtraPercentageFree(product));
		}
		else if (Purchases.IsResearchPointsPack(product))
		{
		    return (int)(InAppPurchaseParams.Instance().GetResearchPointsInPack(product) * InAppPurchaseParams.Instance().GetExtraPercentageFree(product));
		}

		return 0;
	}
}
