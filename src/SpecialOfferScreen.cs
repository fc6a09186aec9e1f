/*
 * Presents the pending special offer. On opening, it turns off the front-end time manager until
 * the screen is left. It fills the type and price labels and places up to three reward widgets on
 * a marker set chosen by how many rewards are non-zero. A store purchase or the gold button marks
 * the offer accepted; cancelling, or finding no offer waiting, marks it rejected. Both paths move
 * to the mission screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialOfferScreen : MonoBehaviour
{
	private SpecialOfferData m_data;
	private SpecialOfferData.OfferDetails m_offer;

	private void OnTransitionToScreenStarted()
	{
		m_data = SpecialOfferData.Instance();
		m_offer = m_data.GetOfferDetails();
		FETimeManager.Instance().enabled = false;
		Init();
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		FETimeManager.Instance().enabled = true;
	}

	private void Init()
	{
		if (m_data.IsOfferWaiting())
		{
			if (m_data.IsStarterPack())
			{
				SetLabel("TypeLabel", "TEXT_Starter_Pack", "Starter Pack");
			}
			else
			{
				SetLabel("TypeLabel", "TEXT_Special_Offer", "Special Offer");
			}
			Purchases instance = Purchases.Instance();
			UILabel priceLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "PriceLabel");
			priceLabel.text = instance.GetCurrencySymbol() + instance.GetProductPrice(m_offer.m_productID);
			// Counts the non-zero rewards to pick the marker group named by that count; for
			// example, gold 0, credits 500 and rp 10 give 2 and the child "2Items".
			int numItems = 0;
			if (m_offer.m_gold > 0)
			{
				numItems++;
			}
			if (m_offer.m_credits > 0)
			{
				numItems++;
			}
			if (m_offer.m_rp > 0)
			{
				numItems++;
			}
			Transform itemMarkers = GameObjectUtils.FindChildTransform(base.transform, numItems + "Items");
			List<Transform> markers = new List<Transform>(3);
			for (int i = 0; i < itemMarkers.childCount; i++)
			{
				markers.Add(itemMarkers.GetChild(i));
			}
			// Each SetupItem call takes the next free marker, so the call order decides placement;
			// when all three rewards are present, credits take the first slot.
			if (numItems != 3)
			{
				SetupItem("GoldWidget", m_offer.m_gold, ref markers);
				SetupItem("CreditsWidget", m_offer.m_credits, ref markers);
				SetupItem("RPWidget", m_offer.m_rp, ref markers);
			}
			else
			{
				SetupItem("CreditsWidget", m_offer.m_credits * 1000, ref markers);
				SetupItem("GoldWidget", m_offer.m_gold, ref markers);
				SetupItem("RPWidget", m_offer.m_rp, ref markers);
			}
		}
		else
		{
			OnCancelClicked();
		}
	}

	private void SetLabel(string labelName, string localisedKey, string unlocalisedString)
	{
		UILabel typeLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "TypeLabel");
		if (BuildSettings.UseLocalisedStrings())
		{
			typeLabel.text = Localization.instance.Get(localisedKey);
		}
		else
		{
			typeLabel.text = unlocalisedString;
		}
	}

	private void SetupItem(string widgetName, int amount, ref List<Transform> markers)
	{
		GameObject widget = GameObjectUtils.FindChildGameObject(base.transform, widgetName);
		// A zero or negative amount hides the widget and leaves the marker list untouched, so the
		// next widget gets this slot.
		if (amount <= 0)
		{
			GameObjectUtils.SetActiveRecursively(widget, false);
			return;
		}
		UILabel amountLabel = widget.GetComponentInChildren<UILabel>();
		amountLabel.text = string.Empty + NGUIUtils.GetNiceNumber(amount);
		widget.transform.position = markers[0].position;
		widget.transform.rotation = markers[0].rotation;
		markers.RemoveAt(0);
	}

	private void OnBuyClicked()
	{
		PurchaseController.Instance().Purchase(m_offer.m_productID, PurchaseCallback);
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// The callback is ignored unless the purchase succeeded for this offer's own product.
		if (success && m_offer.m_productID == product)
		{
			OnSuccessfullPurchase();
		}
	}

	private void OnBuyWithGoldClicked()
	{
		OnSuccessfullPurchase();
	}

	private void OnSuccessfullPurchase()
	{
		m_data.OfferAccepted();
		MusicManager.Instance().OnIAP();
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}

	private void OnCancelClicked()
	{
		m_data.OfferRejected();
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}
}
