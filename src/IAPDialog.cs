/*
 * Drives the store dialog. Awake hides the purchase widgets found under the parent and keeps them
 * as templates. Setup clones the templates that match the chosen category into a grid sorted by
 * sort score, then selects the matching tab. Init is the entry point: it sets up now if the dialog
 * is active, otherwise it stores the category until OnEnable. It also logs an analytics event and
 * asks PurchaseController to enter the purchase screen, showing a busy dialog until BillingReady
 * reports the products.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPDialog : MonoBehaviour
{
	/// <summary>
	/// The values index OPEN_DIALOG_EVENT_NAMES, and ALL doubles as the marker for "no pending
	/// setup".
	/// </summary>
	public enum ePurchaseType
	{
		CREDITS = 0,
		ZOMBERRIES,
		RESEARCH_POINTS,
		SPECIALS,
		ALL, 
		NUM_TYPES,
	};

	public UITab m_goldTab;
	public UITab m_creditsTab;
	public UITab m_researchPointsTab;
	public UITab m_specialsTab;

	private GameObject m_offerWallButton;

	private IAPPurchaseWidget[] m_purchases;
	private SRUIGrid m_grid;
	private UITabGroup m_tabGroup;
	private ePurchaseType m_filter = ePurchaseType.ALL;
	private ePurchaseType m_pendingPurchaseType = ePurchaseType.ALL;

	/// <summary>
	/// Sorts the grid in ascending order of sort score, so a widget scoring 1 comes before one
	/// scoring 5; equal scores compare as 0.
	/// </summary>
	public static int SortPurchases(Transform a, Transform b)
	{
		IAPPurchaseWidget aa = a.GetComponent<IAPPurchaseWidget>();
		IAPPurchaseWidget bb = b.GetComponent<IAPPurchaseWidget>();
		
		if (aa.GetSortScore() < bb.GetSortScore())
		{
			return -1;
		}
		if (aa.GetSortScore() > bb.GetSortScore())
		{
			return 1;
		}
		return 0;
	}

	private void Awake()
	{
		// Indexing [0] assumes that at least one SRUIGrid exists under the dialog, even an
		// inactive one.
		m_grid = gameObject.GetComponentsInChildren<SRUIGrid>(true)[0];
		m_grid.SetSortFunction(SortPurchases);
		
		// The widgets are searched from the parent, so templates can sit outside the dialog. They
		// are hidden because they are only ever shown as clones.
		m_purchases = transform.parent.gameObject.GetComponentsInChildren<IAPPurchaseWidget>(true);
		foreach (IAPPurchaseWidget purchase in m_purchases)
		{
			GameObjectUtils.SetActiveRecursively(purchase.gameObject, false);
		}
		
		m_tabGroup = gameObject.GetComponentInChildren<UITabGroup>();
		
		m_offerWallButton = GameObjectUtils.FindChildGameObject(transform, "EarnButton");
	}
	
	private void OnEnable()
	{
		// A category stored by Init while the dialog was inactive is applied here. ALL is never
		// stored this way because it is the marker value.
		if (m_pendingPurchaseType != ePurchaseType.ALL)
		{
			Setup(m_pendingPurchaseType);
		}

		GameObjectUtils.SetActiveRecursively(m_offerWallButton, false);
	}

	/// <summary>
	/// Holds one name per category value before NUM_TYPES; a value of NUM_TYPES would index past
	/// the end.
	/// </summary>
	private string[] OPEN_DIALOG_EVENT_NAMES = new string [] 
	{
		"IAP Credits Tab",
		"IAP Gold Tab",
		"IAP Boost Tab",
		"IAP Special Tab",
		"IAP All Tab"
	};

	public void Init(ePurchaseType purchaseType)
	{
		// Setup only runs while the dialog is active. Otherwise the category waits in
		// m_pendingPurchaseType for OnEnable.
		if (enabled && gameObject.activeInHierarchy)
		{
			Setup(purchaseType);
		}
		else
		{
			m_pendingPurchaseType = purchaseType;
		}

		// Analytics
		var analyticsParamsList = AnalyticsTracker.Instance().GetParamsDictionary();		
		analyticsParamsList.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		analyticsParamsList.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
		AnalyticsTracker.Instance().LogEvent(OPEN_DIALOG_EVENT_NAMES[(int)purchaseType], analyticsParamsList);

		// kick off loading products
		if (!PurchaseController.Instance().IsBillingEnabled())
		{
		    BusyDialog.Instance().StartBeingBusy(Localization.instance.Get("TEXT_Store_Connecting"));	
		}
		
		PurchaseController.Instance().EnterPurchaseScreen(BillingReady, "IAPDialog");
	}
	
	private void BillingReady(List<string> availableProducts)
	{
		// With no products, the busy dialog shows the "store unavailable" text and the store
		// closes itself.
		if (availableProducts == null || availableProducts.Count == 0)
		{
			BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Unavailable"), false);

			OnCancelClicked();
		}
		else
		{
			BusyDialog.Instance().EndBeingBusy(null, false);
		}
	}

	private void Setup(ePurchaseType purchaseType)
	{
		// Guards against Setup running before Awake has cached the grid and the template widgets.
		if (m_grid == null)
		{
			Awake();
		}

		m_filter = purchaseType;
		
		// Clones from an earlier call are destroyed first, so switching tabs never duplicates
		// entries.
		m_grid.DestroyItems();

		foreach (IAPPurchaseWidget purchase in m_purchases)
		{
			if (purchase.GetPurchaseType() == m_filter || m_filter == ePurchaseType.ALL)
			{
				GameObject newObject = Instantiate(purchase.gameObject) as GameObject;
				GameObjectUtils.SetActiveRecursively(newObject, true);
				// A clone can deactivate itself from its own OnEnable (for example a soldier
				// already owned). Such a clone gets no OnInit but is still added to the grid.
				if (newObject.activeInHierarchy)
				{
					newObject.BroadcastMessage("OnInit");
				}
				m_grid.AddItem(newObject.transform);
			}
		}
		
		m_grid.Refresh(true);
		
		switch (purchaseType)
		{
		case ePurchaseType.ZOMBERRIES:
			m_tabGroup.SelectTab(m_goldTab);
			break;
		case ePurchaseType.CREDITS:
			m_tabGroup.SelectTab(m_creditsTab);
			break;
		case ePurchaseType.RESEARCH_POINTS:
			m_tabGroup.SelectTab(m_researchPointsTab);
			break;
		case ePurchaseType.SPECIALS:
			m_tabGroup.SelectTab(m_specialsTab);
			break;
		}

		// Clears the pending category so that a later OnEnable does not rebuild the grid again.
		m_pendingPurchaseType = ePurchaseType.ALL;
	}

	private void OnCancelClicked()
	{
		GameObjectUtils.SetActiveRecursively(gameObject, false);
		GameCurrencyController.Instance().CloseBackground();
	}
	
	private void SetFilterCredits()
	{
		// Each filter handler goes through Init, so every tab change logs analytics and enters the
		// purchase screen again.
		Init(ePurchaseType.CREDITS);
	}
	
	private void SetFilterZomberries()
	{
		Init(ePurchaseType.ZOMBERRIES);
	}
	
	private void SetFilterResearchPoints()
	{
		Init(ePurchaseType.RESEARCH_POINTS);
	}

	private void SetFilterSpecials()
	{
	    Init(ePurchaseType.SPECIALS);
	}

	private void SetFilterAll()
	{
		Init(ePurchaseType.ALL);
	}
}
