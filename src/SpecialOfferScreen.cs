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
			UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "PriceLabel");
			childComponent.text = instance.GetCurrencySymbol() + instance.GetProductPrice(m_offer.m_productID);
			int num = 0;
			if (m_offer.m_gold > 0)
			{
				num++;
			}
			if (m_offer.m_credits > 0)
			{
				num++;
			}
			if (m_offer.m_rp > 0)
			{
				num++;
			}
			Transform transform = GameObjectUtils.FindChildTransform(base.transform, num + "Items");
			List<Transform> list = new List<Transform>(3);
			for (int i = 0; i < transform.childCount; i++)
			{
				list.Add(transform.GetChild(i));
			}
			if (num != 3)
			{
				SetupItem("GoldWidget", m_offer.m_gold, ref list);
				SetupItem("CreditsWidget", m_offer.m_credits, ref list);
				SetupItem("RPWidget", m_offer.m_rp, ref list);
			}
			else
			{
				SetupItem("CreditsWidget", m_offer.m_credits * 1000, ref list);
				SetupItem("GoldWidget", m_offer.m_gold, ref list);
				SetupItem("RPWidget", m_offer.m_rp, ref list);
			}
		}
		else
		{
			OnCancelClicked();
		}
	}

	private void SetLabel(string labelName, string localisedKey, string unlocalisedString)
	{
		UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "TypeLabel");
		if (BuildSettings.UseLocalisedStrings())
		{
			childComponent.text = Localization.instance.Get(localisedKey);
		}
		else
		{
			childComponent.text = unlocalisedString;
		}
	}

	private void SetupItem(string widgetName, int num, ref List<Transform> markers)
	{
		GameObject gameObject = GameObjectUtils.FindChildGameObject(base.transform, widgetName);
		if (num <= 0)
		{
			GameObjectUtils.SetActiveRecursively(gameObject, false);
			return;
		}
		UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
		componentInChildren.text = string.Empty + NGUIUtils.GetNiceNumber(num);
		gameObject.transform.position = markers[0].position;
		gameObject.transform.rotation = markers[0].rotation;
		markers.RemoveAt(0);
	}

	private void OnBuyClicked()
	{
		PurchaseController.Instance().Purchase(m_offer.m_productID, PurchaseCallback);
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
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
