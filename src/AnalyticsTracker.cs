/*
 * Sends game analytics to two places: a ZALTAVANAnalytics component created on this GameObject,
 * and the Flurry plugin bindings. Start runs as a coroutine that registers the singleton and waits
 * each frame until R2Settings exists. It then configures the backend and picks the purchase
 * provider and platform ID. Game code calls StartSession, LogEvent and the LogPurchase variants,
 * and most of these build their payload from GetParamsDictionary, which refills one shared
 * dictionary on every call. The pause and quit callbacks end the Flurry session and restart it on
 * resume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton that sends each event to both the ZALTAVANAnalytics backend and Flurry. Instance()
/// stays null until Start has run.
/// </summary>
public class AnalyticsTracker : MonoBehaviour {

	/// <summary>
	/// Set on the first line of Start, before the settings wait, so Instance() can return this
	/// object while m_anaytics is still null; NewInstall and LogEvent test m_anaytics before using
	/// it.
	/// </summary>
	private static AnalyticsTracker g_instance = null;

	private const string FLURRY_GAME_TOKEN = "YOUR_FLURRY_API_KEY";

	/// <summary>
	/// Created in Start by ZALTAVANAnalytics.new_instance; until then Unity's bool test on it is
	/// false.
	/// </summary>
	ZALTAVANAnalytics m_anaytics;

	/// <summary>
	/// Chosen in Start: "iOS" with platform ID 2 on iPhone, "Google" with ID 1 on any other
	/// platform. The provider goes with every purchase event and the ID with the session event.
	/// </summary>
	private string m_purchaseProvider;
	private int m_platformId;
	
	private IEnumerator Start()
	{
		g_instance = this;

		float lat = 0;
		float lon = 0;
		
		// Yields one frame per pass until R2Settings has an instance, because the URL and tokens
		// below are read from it.
		while(R2Settings.Instance() == null)
		{
			yield return 0;
		}
		
		ZALTAVANAnalytics.init_tracking(R2Settings.Instance().BiURL(), true);
		// Latitude and longitude start at zero; GetParams replaces them with GPS values whenever a
		// fix exists.
		m_anaytics = ZALTAVANAnalytics.new_instance(R2Settings.Instance().DevToken(), R2Settings.Instance().GameToken(), R2Settings.Instance().AppUid(), string.Empty, lat, lon, this.gameObject);

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_purchaseProvider = "iOS";
			m_platformId = 2;
		}
		else
		{
			m_purchaseProvider = "Google";
			m_platformId = 1;
		}
	}

	private Dictionary<string, string> m_paramsDictionary = new Dictionary<string, string>(32);
	/// <summary>
	/// Returns the same dictionary every time, cleared and refilled with five keys. A caller that
	/// keeps the result loses its entries, and any keys it added, on the next call from anywhere.
	/// </summary>
	public Dictionary<string, string> GetParamsDictionary()
	{
		m_paramsDictionary.Clear();
		m_paramsDictionary.Add("Segmentation", R2TweakFileDownloader.GetTweakSet().ToString());
		m_paramsDictionary.Add("IsPirateCopy", AntiPiracy.IsPirateCopy().ToString());
		m_paramsDictionary.Add("DeviceModel", GetDeviceDesc());
		m_paramsDictionary.Add("AppVersion", BuildSettings.GameVersion());
		m_paramsDictionary.Add("PlayerName", ProfileManager.Instance().GetPlayerName());
		return m_paramsDictionary;
	}
	
	public void         NewInstall()
    {
		if(m_anaytics)
		{
			m_anaytics.track("account_created", GetParamsDictionary());
		}
	}
	
	public void			StartSession()
	{
		// Passing string.Empty as source means the backend session event carries no source key.
		// The Flurry session then starts with location reporting on.
		m_anaytics.session("Started", m_platformId, R2Settings.Instance().AppUid(), BuildSettings.GameVersion(), GetDeviceDesc(), string.Empty, GetParamsDictionary());
		
		FlurryBinding.startSession(FLURRY_GAME_TOKEN);	
		FlurryBinding.setReportLocation(true);
	}
	
	/// <summary>
	/// The backend gets the caller's parameters as given, possibly null. track copies them into its
	/// own table at once, so the DeviceID and AppUid keys added below reach only Flurry. With null
	/// parameters, Flurry gets the shared default dictionary. Both keys are set by indexer, so an
	/// existing key is overwritten rather than throwing, and they are written into the caller's own
	/// dictionary.
	/// </summary>
	public void LogEvent(string eventName, Dictionary<string, string> parameters = null)
	{
		if(m_anaytics)
		{
			m_anaytics.track(eventName, parameters);
		}
		
		if(parameters == null)
		{
			parameters = GetParamsDictionary();
		}
		
		parameters["DeviceID"] = "" + SystemInfo.deviceUniqueIdentifier; // cast to a string
		parameters["AppUid"] = "" + R2Settings.Instance().AppUid();
		
		FlurryBinding.logEventWithParameters(eventName, parameters, false);
	}
	
	public void LogPurchaseStarted(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string, string> parameters = null)
	{
		LogPurchase("Started", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}

	public void LogPurchaseConfirmed(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string, string> parameters = null)
	{
		LogPurchase("Confirmed", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}
	
	public void LogPurchaseCancelled(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string, string> parameters = null)
	{
		LogPurchase("Cancelled", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}

	/// <summary>
	/// Example: goldPurchased 500 with creditsPurchased 20 takes the gold branch and sends "Gold"
	/// with amount 500. When both are zero, it sends a null currency and 0, which purchase() then
	/// leaves out of the event.
	/// </summary>
	public void LogPurchase(string action, Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string, string> parameters = null)
	{
		// null parameters list is expected from callers
		if(parameters == null)
		{
			parameters = new Dictionary<string, string>();
		}
		
		// Add throws if the caller's dictionary already holds a ProductID key.
		parameters.Add("ProductID", productID.ToString());
		
		string currencyCode = Purchases.Instance().GetCurrencyCode();
		float productPrice = Purchases.Instance().GetProductPrice(productID);
		
		if(goldPurchased > 0)
		{
			m_anaytics.purchase(action, m_purchaseProvider, "Gold", (float)goldPurchased, currencyCode, productPrice, lastScreenBeforePurchases, parameters);
		}
		else if(creditsPurchased > 0)
		{
			m_anaytics.purchase(action, m_purchaseProvider, "Credits", (float)creditsPurchased, currencyCode, productPrice, lastScreenBeforePurchases, parameters);
		}
		else
		{
			m_anaytics.purchase(action, m_purchaseProvider, null, 0, currencyCode, productPrice, lastScreenBeforePurchases, parameters);
		}
		
		// The Flurry event name joins "Purchase" and the action, e.g. "PurchaseConfirmed".
		FlurryBinding.logEventWithParameters("Purchase" + action, parameters, false);	
		
		// A confirmed purchase also sends a RealMoneySpent event through LogEvent to both sinks.
		// It is built on a fresh fill of the shared dictionary plus the store product ID, title,
		// currency and price.
		if(action == "Confirmed")
		{
			parameters = GetParamsDictionary();
			parameters.Add("ProductID", Purchases.Instance().GetProductID(productID));
			parameters.Add("ProductTitle", Purchases.Instance().GetProductTitle(productID));
			parameters.Add("Currency", currencyCode);
			parameters.Add("Cost", productPrice.ToString());
			LogEvent("RealMoneySpent", parameters);
		}
		
		// Sent for every action, e.g. "IAP <store product ID> Started".
		FlurryBinding.logEvent("IAP " + Purchases.Instance().GetProductID(productID) + " " + action, false);
	}
	
    private void OnApplicationQuit()
	{
		FlurryBinding.endSession();
	}
	
	/// <summary>
	/// Pausing ends the Flurry session; resuming starts a new one.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			FlurryBinding.endSession();
		}
		else
		{
			FlurryBinding.startSession(FLURRY_GAME_TOKEN);
		}
	}
	
	/// <summary>
	/// In the editor this returns "Unity Editor " followed by the engine version; on a device it
	/// returns the device model.
	/// </summary>
	public static string	GetDeviceDesc()
	{
		if(Application.isEditor)
		{
			return "Unity Editor " + Application.unityVersion;
		}
		return SystemInfo.deviceModel;
	}

	public static AnalyticsTracker Instance()
	{
		return g_instance;
	}
};
