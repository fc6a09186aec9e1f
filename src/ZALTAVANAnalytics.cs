/*
 * Builds analytics events as key/value tables and sends each one as an HTTP GET to a tracking URL,
 * with the developer token in a header. init_tracking sets the static URL and test flag shared by
 * all instances and must run before any send. new_instance then attaches a configured component to
 * a GameObject. Each event method starts from the common fields in GetParams, adds a type and its
 * own fields, merges the caller's dictionary and starts PostToServer as a coroutine. A key present
 * both in the caller's dictionary and among the built-in fields makes Hashtable.Add throw before
 * anything is sent.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;


public class ZALTAVANAnalytics : MonoBehaviour
{
    private string m_developerToken = string.Empty;
	private string m_gameToken = string.Empty;

    /// <summary>
    /// Static, so it is shared by every instance; each event sends it as "True" or "False".
    /// </summary>
    private static bool test_mode = false;

	private float m_lat = 0;
	private float m_long = 0;

	/// <summary>
	/// Shared by every instance and empty until init_tracking runs.
	/// </summary>
	private static string m_hostURL = string.Empty;
	
	/////////////////////////////
	// Static initialisation
	/////////////////////////////
	
	public static void init_tracking(String queue_path, bool test = false)
	{
		test_mode = test;
		m_hostURL = queue_path;
		
		if(!m_hostURL.EndsWith("/"))
		{
			m_hostURL += "/";
		}
		
		// Example: "base" and "base/" both become "base/v1/track/". Each call starts again from
		// queue_path, so repeated calls don't stack the suffix.
		m_hostURL += "v1/track/";
	}

	/////////////////////////////
	// Static constructor
	/////////////////////////////

	public static ZALTAVANAnalytics new_instance(string token, string app_token, string app_uid, string client_ip, float lat, float lon, GameObject target)
	{
		// Posts run as coroutines on this component, so they depend on target being active.
		ZALTAVANAnalytics component = target.AddComponent<ZALTAVANAnalytics>();
		
		component.m_developerToken = token;
	    component.m_gameToken = app_token;
		
		// Starting values only. GetParams overwrites both whenever GPS has a fix, so only GPS
		// coordinates are ever sent.
		component.m_lat = lat;
		component.m_long = lon;
		
		return component;
	}

	/////////////////////////////
	// Public methods
	/////////////////////////////

	public void track(string type, Dictionary<string, string> Params)
	{
		Hashtable eventParams = GetParams();
		
		eventParams.Add("type", type);

		// add event specific parameters if required
		if(Params != null)
		{ 
			foreach(string aKey in Params.Keys)
			{
				eventParams.Add(aKey,Params[aKey]);
			}
		}

		// only post if the associated game object is active
		if(this.gameObject.activeInHierarchy)
		{
			// Unity cannot start a coroutine on an inactive GameObject, so events tracked while it
			// is inactive are dropped here.
			StartCoroutine(PostToServer(eventParams));
		}
	}

	public void install(string user_action, int p_id, string p_uid, string source, Dictionary<string, string> Params)
	{
		// Any other action is logged and dropped without sending.
		if(user_action != "Installed" && user_action != "Updated" && user_action != "Cancelled" && user_action != "Visited")
		{
			Debug.LogError ("Invalid user action passed to ZALTAVANAnalytics.install: " + user_action);
			return;
		}
		
		Hashtable eventParams = GetParams();
		eventParams.Add("type", "Install");
		
		// add event specific parameters
		eventParams.Add("user_action", user_action);
        eventParams.Add("p_id", p_id.ToString());
        // p_uid is sent with surrounding whitespace trimmed.
        eventParams.Add("p_uid", p_uid.Trim());
		
		if(Params != null)
		{ 
			foreach(string aKey in Params.Keys)
			{
				eventParams.Add(aKey,Params[aKey]);
			}
		}
		StartCoroutine(PostToServer(eventParams));
	}

	public void session(string user_action, int p_id, string p_uid, string app_version, string client, string source, Dictionary<string, string> Params)
	{
		// Only "Started" is accepted; anything else is logged and dropped.
		if(user_action != "Started")
		{
			Debug.LogError ("Invalid user action passed to ZALTAVANAnalytics.session: " + user_action);
			return;
		}
		
		Hashtable eventParams = GetParams();
		eventParams.Add("type", "Session");
		
		// add event specific parameters
		eventParams.Add("user_action", user_action);
		eventParams.Add("p_id", p_id.ToString());
        eventParams.Add("p_uid", p_uid.Trim());
		eventParams.Add("app_version", app_version);
		eventParams.Add("client", client);
		
		// other params
		if(!string.IsNullOrEmpty(source))
		{
		    // The source key is left out when source is null or empty, as with the string.Empty
		    // that AnalyticsTracker passes.
		    eventParams.Add("source", source);
        }
        
		if(Params != null)
		{ 
			foreach(string aKey in Params.Keys)
			{
				eventParams.Add(aKey,Params[aKey]);
			}
		}
		StartCoroutine(PostToServer(eventParams));
	}

	public void purchase(string user_action, string provider, string currency, float amount, string cost_currency, float cost, string source, Dictionary<string, string> Params)
	{
		if(user_action != "Started" && user_action != "Cancelled" && user_action != "Confirmed")
		{
			Debug.LogError ("Invalid user action passed to ZALTAVANAnalytics.purchase: " + user_action);
			return;
		}
		
		Hashtable eventParams = GetParams();
		eventParams.Add("type", "Purchase");
		
		// add event specific parameters
		eventParams.Add("user_action", user_action);
		eventParams.Add("provider", provider);
		
		// Currency and amount are sent as a pair only when the currency is non-empty and the
		// amount is positive; e.g. a null currency with amount 0 drops both. Cost and its currency
		// follow the same rule.
		if (!string.IsNullOrEmpty(currency) && amount > 0)
		{
			eventParams.Add("currency", currency);
			eventParams.Add("amount", amount.ToString());
		}
		
		if (!string.IsNullOrEmpty(cost_currency) && cost > 0)
		{
			eventParams.Add("cost_currency", cost_currency);
			eventParams.Add("cost", cost.ToString());
		}

		// other params
		if(!string.IsNullOrEmpty(source))
		{
		    eventParams.Add("source", source);
        }
        
		if(Params != null)
		{ 
			foreach(string aKey in Params.Keys)
			{
				eventParams.Add(aKey, Params[aKey]);
			}
		}
		StartCoroutine(PostToServer(eventParams));
	}

	/// <summary>
	/// Same shape as purchase, plus offer type and description. The offer currency and amount pair
	/// follows the same non-empty and positive rule.
	/// </summary>
	public void offer(string user_action, string provider, string offer_type, string offer_desc, string currency, float amount, string offer_currency, float offer_amount, string source, Dictionary<string, string> Params)
	{
		if(user_action != "Started" && user_action != "Cancelled" && user_action != "Confirmed")
		{
			Debug.LogError ("Invalid user action passed to ZALTAVANAnalytics.purchase: " + user_action);
			return;
		}
		
		Hashtable eventParams = GetParams();
		eventParams.Add("type", "Offer");
		
		// add event specific parameters
		eventParams.Add("user_action", user_action);
		eventParams.Add("provider", provider);
		eventParams.Add("offer_type", offer_type);
		eventParams.Add("offer_desc", offer_desc);
		
		if (!string.IsNullOrEmpty(currency) && amount > 0)
		{
			eventParams.Add("currency", currency);
			eventParams.Add("amount", amount.ToString());
		}
		
		if (!string.IsNullOrEmpty(offer_currency) && offer_amount > 0)
		{
			eventParams.Add("offer_currency", offer_currency);
			eventParams.Add("offer_amount", offer_amount.ToString());
		}

		// other params
		if(!string.IsNullOrEmpty(source))
		{
		    eventParams.Add("source", source);
        }
        
		if(Params != null)
		{ 
			foreach(string aKey in Params.Keys)
			{
				eventParams.Add(aKey, Params[aKey]);
			}
		}
		StartCoroutine(PostToServer(eventParams));
	}

	/////////////////////////////
	// Private methods
	/////////////////////////////
	private Hashtable GetParams()
	{
		// A fresh table for each event, holding the game token, the app UID read from R2Settings
		// at send time, a timestamp, a nonce and the test flag.
		Hashtable eventParams = new Hashtable();
		
		// stuff required for all events
		eventParams.Add("app_token", m_gameToken);
	    eventParams.Add("app_uid", R2Settings.Instance().AppUid());
		// The current time is floored to whole seconds, e.g. 1000.9 is sent as "1000".
		eventParams.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSecondsUnsafe()).ToString());
		eventParams.Add("nonce", Nonce.GetNonce().ToString());
		eventParams.Add("test", test_mode.ToString());
		
		// lat comes from y and lon from x of GetLonLat; without a fix both keys are absent.
		if (GPSController.Instance().GetSuccessful())
		{
			m_lat = GPSController.Instance().GetLonLat().y;
			m_long = GPSController.Instance().GetLonLat().x;
			// Log lon lat if we have a value otherwise skip in the hope that the server will geo lcoate for us.
            eventParams.Add("lat", m_lat.ToString());
		    eventParams.Add("lon", m_long.ToString());
		}
		return eventParams;
	}
	
    private System.Collections.IEnumerator PostToServer(Hashtable parameters, bool secure = false)
    {
        // Every parameter goes into the query string that HttpUtils.MakeURL builds. secure
        // defaults to false, and no caller in this class passes it.
        HTTP.Request request = new HTTP.Request("GET", HttpUtils.MakeURL(m_hostURL, parameters, secure));

        request.AddHeader ("X-R2-Developer", m_developerToken);
		request.Send ();

		// Checked once per frame until the request completes.
		while (!request.isDone ) {
			yield return 0;
		}

		if (request.response != null) {
		}
    }
}
