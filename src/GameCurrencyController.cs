/*
 * ConfirmIAPDialog places itself and shows a message. GameCurrencyController is a singleton that
 * shows and hides the purchase dialogs: confirmation, IAP store, shared background, success notice
 * and offer wall. The spend methods deduct when the balance is enough; otherwise they open the
 * confirmation with a purchase filter. Confirming opens the IAP dialog filtered to that type.
 * Awake caches the child dialogs and hides them.
 */
using UnityEngine;
using System.Collections;


class ConfirmIAPDialog : MonoBehaviour
{
	void OnEnable() 
	{
		// Each enable sets the local position to (0, 0, -150), which also resets x and y.
		transform.localPosition = Vector3.back * 150.0f;
	}

	public void Init( string message )
	{
		// Finds the child named MessageLabel on every call.
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>( transform, "MessageLabel" );
		label.text = message;
	}
}

class GameCurrencyController : MonoBehaviour
{
	private static GameCurrencyController g_instance = null;

	public static GameCurrencyController Instance()
	{
		return g_instance;
	}

	IAPDialog m_IAPDialog = null;
	ConfirmIAPDialog m_confirmIAP = null;
	Transform m_shared = null;
	GameObject m_successDialog;
	GameObject m_offerWall;

	/// <summary>
	/// Set by ShowConfirmPurchase and read when the player confirms, so the IAP dialog opens on the
	/// matching product type.
	/// </summary>
	IAPDialog.ePurchaseType m_purchaseFilter = IAPDialog.ePurchaseType.ALL;

	void Awake()
	{
		g_instance = this;
		// GetComponentInChildren skips inactive objects by default, so these dialogs must be
		// active when Awake runs; each is hidden right after lookup.
		m_confirmIAP = gameObject.GetComponentInChildren<ConfirmIAPDialog>();
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, false );

		m_IAPDialog = gameObject.GetComponentInChildren<IAPDialog>();
		GameObjectUtils.SetActiveRecursively( m_IAPDialog.gameObject, false );

		m_shared = GameObjectUtils.FindChildTransform( transform, "Shared" );
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, false );

		m_successDialog = GameObjectUtils.FindChildGameObject( transform, "GoldSuccess" );
		GameObjectUtils.SetActiveRecursively( m_successDialog, false );

		m_offerWall = GameObjectUtils.FindChildGameObject( transform, "OfferWall" );
		GameObjectUtils.SetActiveRecursively( m_offerWall, false );

		// Hidden here but not kept, so IsShowing and CloseAll do not cover it.
		GameObject purchasesDialog = GameObjectUtils.FindChildGameObject( transform, "Purchases" ); 
		GameObjectUtils.SetActiveRecursively( purchasesDialog, false );
	}

	public bool IsShowing()
	{
		// True when any of the five tracked dialog objects is active in the hierarchy.
		return ( m_confirmIAP.gameObject.activeInHierarchy
		        || m_IAPDialog.gameObject.activeInHierarchy
		        || m_successDialog.gameObject.activeInHierarchy
		        || m_shared.gameObject.activeInHierarchy
		        || m_offerWall.gameObject.activeInHierarchy );
	}

	public void CloseAll()
	{
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, false );
		GameObjectUtils.SetActiveRecursively( m_IAPDialog.gameObject, false );
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, false );
		GameObjectUtils.SetActiveRecursively( m_successDialog, false );
		GameObjectUtils.SetActiveRecursively( m_offerWall, false );
	}

	public void ShowOfferDialog()
	{
	}

	public void ShowConfirmCreditsPurchase()
	{
		// Uses the localisation key when the build asks for localised strings, otherwise fixed
		// English text.
		if(BuildSettings.UseLocalisedStrings())
		{
			ShowConfirmPurchase( Localization.instance.Get("TEXT_Purchase_More_Credits"), IAPDialog.ePurchaseType.CREDITS );
		}
		else
		{
			ShowConfirmPurchase( "You don't have enough credits, do you want to buy some more?", IAPDialog.ePurchaseType.CREDITS );
		}
	}

	public void ShowConfirmXPBoostPurchase()
	{
		if(BuildSettings.UseLocalisedStrings())
		{
			// XP boosts and aircraft both open the IAP dialog on the SPECIALS filter.
			ShowConfirmPurchase( Localization.instance.Get("TEXT_Purchase_More_XP"), IAPDialog.ePurchaseType.SPECIALS );
		}
		else
		{
			ShowConfirmPurchase( "The Soldier hasn't collected enough XP, get him into the field to earn more.\nDo you want to buy a boost to help?", IAPDialog.ePurchaseType.SPECIALS );
		}
	}
	public void ShowConfirmResearchPointPurchase()
	{
		if(BuildSettings.UseLocalisedStrings())
		{
			ShowConfirmPurchase( Localization.instance.Get("TEXT_Purchase_More_ResearchPoints"), IAPDialog.ePurchaseType.RESEARCH_POINTS );
		}
		else
		{
			ShowConfirmPurchase( "You need some more Research Points.\nWould you like to buy a pack?", IAPDialog.ePurchaseType.RESEARCH_POINTS );
		}
	}

	public void ShowConfirmAircraftPurchase()
	{
		if(BuildSettings.UseLocalisedStrings())
		{
			ShowConfirmPurchase( Localization.instance.Get("TEXT_Aircraft_Available_To_Buy"), IAPDialog.ePurchaseType.SPECIALS );
		}
		else
		{
			ShowConfirmPurchase( "This aircraft is available to buy in the Purchase screen.\nWould you like to buy it?", IAPDialog.ePurchaseType.SPECIALS );
		}
	}

	void ShowConfirmPurchase( string message, IAPDialog.ePurchaseType purchaseType )
	{
		// The shared background is shown along with the confirmation dialog.
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, true );
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, true );

		m_purchaseFilter = purchaseType;

		m_confirmIAP.Init( message );
	}

	void ShowOfferwall()
	{
		GameObjectUtils.SetActiveRecursively( m_offerWall, true );

		// The offer wall replaces the IAP dialog and the shared background.
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, false );
		GameObjectUtils.SetActiveRecursively( m_IAPDialog.gameObject, false );

		OfferWallList ancl = m_offerWall.GetComponentInChildren<OfferWallList>();
		if( ancl )
		{
			ancl.GetOffers();  // for the ancl we have to re-create it
		}
	}

	void CloseOfferwall()
	{
		GameObjectUtils.SetActiveRecursively( m_offerWall, false );
		// Going back opens the IAP screen, which resets the filter to ZOMBERRIES.
		ShowIAPScreen();
	}


	public bool SpendCredits( int credits, string description )
	{
		int numCredits = PlayerData15.Instance().GetNumCredits();
		// A balance equal to the cost is enough: with 50 credits, spending 50 returns true;
		// spending 60 deducts nothing, shows the prompt and returns false.
		if( credits <= numCredits )
		{
			PlayerData15.Instance().SpendCredits( credits, description );
			return true;
		}

		ShowConfirmCreditsPurchase();
		return false;
	}

	public bool SpendZomberries( int zombs, string itemDescription )
	{
		int numZomberries = PlayerData15.Instance().GetNumZomberries();
		// Same rule as SpendCredits, but the prompt opens on the ZOMBERRIES filter.
		if( zombs <= numZomberries )
		{
			PlayerData15.Instance().SpendZomberries( zombs, itemDescription );
			return true;
		}

		// show IAP dialog
		if(BuildSettings.UseLocalisedStrings())
		{
			ShowConfirmPurchase( Localization.instance.Get("TEXT_Purchase_More_Gold"), IAPDialog.ePurchaseType.ZOMBERRIES );
		}
		else
		{
			ShowConfirmPurchase( "You don't have enough Gold, do you want to buy some more?", IAPDialog.ePurchaseType.ZOMBERRIES );
		}
		return false;
	}

	/// <summary>
	/// Swaps the confirmation for the background and IAP dialog, filtered by the type stored in
	/// ShowConfirmPurchase.
	/// </summary>
	void OnConfirmGotoIAPClicked()
	{
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, false );

		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, true );
		GameObjectUtils.SetActiveRecursively( m_IAPDialog.gameObject, true );

		m_IAPDialog.Init( m_purchaseFilter );
	}

	void OnRejectGotoIAPClicked()
	{
		// Hides the shared background only when it is showing, then the confirmation dialog.
		if( m_shared.gameObject.activeInHierarchy )
		{
			GameObjectUtils.SetActiveRecursively( m_shared.gameObject, false );
		}
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, false );
	}

	public void CloseBackground()
	{
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, false );
	}

	public void ShowIAPScreen()
	{
		GameObjectUtils.SetActiveRecursively( m_shared.gameObject, true );
		GameObjectUtils.SetActiveRecursively( m_confirmIAP.gameObject, false );
		GameObjectUtils.SetActiveRecursively( m_IAPDialog.gameObject, true );

		// Always opens on ZOMBERRIES, replacing any filter set by an earlier confirmation.
		m_purchaseFilter = IAPDialog.ePurchaseType.ZOMBERRIES;
		m_IAPDialog.Init( m_purchaseFilter );
	}

	public void ShowSuccessDialog()
	{
		StartCoroutine( ShowSuccessCoroutine() );
	}

	/// <summary>
	/// Each call starts its own coroutine, which hides the notice two seconds after that call.
	/// </summary>
	IEnumerator ShowSuccessCoroutine()
	{
		GameObjectUtils.SetActiveRecursively( m_successDialog, true );

		yield return new WaitForSeconds( 2.0f );

		GameObjectUtils.SetActiveRecursively( m_successDialog, false );
	}
}
