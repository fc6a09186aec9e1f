/*
 * Fetches one page of offer-wall recommendations and reports them through callbacks. GetOffers
 * refuses to start while a request is pending, otherwise it launches a coroutine that builds
 * device-describing query parameters, signs them, sends a GET and polls until it completes. The
 * busy flag is shared state: the coroutine sets it, then clears it once a response arrives, and
 * OnDisable also clears it. A failed request, a non-200 meta status or an empty list calls the
 * no-offers callback once; otherwise the offer callback runs once per recommendation.
 */
using UnityEngine;
using System.Collections;

public class R2Offerwall : MonoBehaviour {
	//callback prototype for new offer callback function
	public delegate void NewOfferCallback(string name, string publisher,string url,string icon_url,string description,int price,int payout);
	public delegate void NoOffersCallback();
	
	private bool m_isBusy = false;

	/// <summary>
	/// Resets the flag on every disable, so a later GetOffers is accepted even if an earlier
	/// coroutine never reached its own reset.
	/// </summary>
	private void OnDisable() {
		m_isBusy = false;
	}
	
	//are we in progress ?
	public bool IsBusy() {
		return m_isBusy;
	}
	
	//function to get new offers for the player
    public bool GetOffers(int page, NewOfferCallback callback, NoOffersCallback no_offers) {
		//onlt one request allowed at a time
		if(m_isBusy) return false;

        // True only means the request was started; offers arrive later through the callbacks.
        StartCoroutine(do_get_offers(page, callback, no_offers));
        return true;
	}
	
	//coroutine to sned the message ot the server and listen for a response
    private IEnumerator do_get_offers(int page, NewOfferCallback callback, NoOffersCallback no_offers) {
        // StartCoroutine runs this body synchronously up to the first yield, so the flag is
        // already set when GetOffers returns.
        m_isBusy = true;

        Hashtable parameters = new Hashtable();
        parameters.Add("mac_address", Device.GetMacAddressNice());
        parameters.Add("platform", "android");
        parameters.Add("platform_type", (Device.IsAndroidTablet() ? "tablet" : "phone"));
        parameters.Add("platform_version", Device.GetAndroidSDKVersion()); // "2.3", "3.2", "4.0"
        parameters.Add("android_id", Device.GetDeviceID()); //SSAID
        parameters.Add("language_code", LocaleAndroid.GetLanguage()); //"en"
        // Every entry here, including the page number as a string, becomes part of the signature
        // input.
        parameters.Add("page", page.ToString());

        string hostURL = R2Settings.Instance().OfferURL();
        // The signature covers only the path, so the base server URL prefix is stripped, leaving
        // the part beginning "/v3/apps/".
        string sigURL = hostURL.Replace(R2Settings.Instance().R2URL(), string.Empty);
        // Added after the other parameters so it signs them but not itself, and before MakeURL so
        // it is sent in the query string.
        parameters.Add("sig", R2Signature.GetSigV3(sigURL, parameters));
        string url = HttpUtils.MakeURL(hostURL, parameters, false);

        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-OBRANOR-Developer", R2Settings.Instance().DevToken());
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");
        request.Send();
        while (!request.isDone) {
            yield return 0;
        }

        // Cleared before any callback runs, so a callback may start the next page request straight
        // away.
        m_isBusy = false;

        //fail
        if (request.response == null || request.response.status != 200) {
            // Transport failures, non-200 statuses and empty lists all end here identically, so
            // the caller cannot tell them apart.
            no_offers();
		} else { //success
			Hashtable meta_table = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
			if(meta_table != null) {
				// JSON numbers decode as double, so the status is cast twice; for example 404.0
				// becomes 404.
				int status = (int)((double)meta_table["status"]);
				if(status != 200) {
					no_offers();
		            yield break;	
				}
			} 
			
			//did we find it stored on the server ?
			Hashtable response_table = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
			
			// When no response entry is found, neither callback is called.
			if(response_table != null) { 
				Hashtable recommendations = response_table["recommendations"] as Hashtable;
                ArrayList recData = recommendations["data"] as ArrayList;
                if (recData.Count == 0) {
                    no_offers();
                    yield break;
                }

                // Offers are reported one callback at a time, in the order the server listed them.
                foreach (object item in recData) {

                    // These defaults stand for any field the offer omits.
                    string offer_name = string.Empty;
                    string publisher = string.Empty;
                    string offer_url = string.Empty;
                    string icon_url = string.Empty;
                    string description = string.Empty;

                    int price = 0;
                    // A missing or non-numeric payout falls back to the configured offer-wall
                    // reward.
                    int payout = InAppPurchaseParams.Instance().m_offerWallReward;

                    Hashtable recItem = item as Hashtable;
                    foreach (string key in recItem.Keys) {
                        object value = recItem[key];

                        // A value of another type under a string key becomes null through the as
                        // cast.
                        if (key == "name") {
                            offer_name = value as string;
                        } else if (key == "publisher") {
                            publisher = value as string;
                        } else if (key == "url") {
                            offer_url = value as string;
                        } else if (key == "icon_url") {
                            icon_url = value as string;
                        } else if (key == "description") {
                            description = value as string;
                        } else if (key == "price" && value is double) {
                            price = System.Convert.ToInt32((double)(recItem[key]));
                        } else if (key == "payout" && value is double) {
                            payout = System.Convert.ToInt32((double)(recItem[key]));
                        }
                    }

                    callback(offer_name, publisher, offer_url, icon_url, description, price, payout);
                }
            }
        }
    }

    //Fixed set of offers for testing, the development environment limits the amount of requests per day.
    private void ReturnFakeOffers(NewOfferCallback callback) {                 
        callback("Fatal Frontier", "Mobage", "http://ad.flurry.com/manualGetAndroidApp.do?v=1&e=ccLV4dNWqDoYg8cQu8C1yatqi2RCxnXEmu1Cq98851X9SMkFnZQ7GUIcJWFxWslAJbl6l3vp9Y491nMT-uCfUWHD43TdK4C8PBzraUBL1hd9l_1rM4KeRL94htw7k95Ug2gI4k7T3BPWkzfWwxmUtt4R6EbJgoQSQpI6RAVfMkkOtKt9uZYn0A", "http://flurry.cachefly.net/ad/ad_image/5/3/7/18735_80x80.png", "Fatal Frontier Description",  0, 1);
        callback("Digger HD", "Creative Mobile", "http://ad.flurry.com/manualGetAndroidApp.do?v=1&e=AnJl4zpxwllU3SkejgNGZKtqi2RCxnXEmu1Cq98851X9SMkFnZQ7GUIcJWFxWslAJbl6l3vp9Y491nMT-uCfUWHD43TdK4C8PBzraUBL1hd9l_1rM4KeRL94htw7k95Ug2gI4k7T3BPWkzfWwxmUtt4R6EbJgoQSQpI6RAVfMkkOtKt9uZYn0A", "http://flurry.cachefly.net/ad/ad_image/1/1/3/19311_80x80.png", "Digger HD Description",  0, 2);
        callback("Sound Button widget", "Jane Doe", "http://ad.flurry.com/manualGetAndroidApp.do?v=1&e=ZTtlGtFQPQg2BxXzkROveKtqi2RCxnXEmu1Cq98851X9SMkFnZQ7GUIcJWFxWslAJbl6l3vp9Y491nMT-uCfUWHD43TdK4C8PBzraUBL1hd9l_1rM4KeRL94htw7k95Ug2gI4k7T3BPWkzfWwxmUtt4R6EbJgoQSQpI6RAVfMkkOtKt9uZYn0A", "http://flurry.cachefly.net/ad/ad_image/8/5/8/15858_80x80.png", "Sound Button widget Description",  50, 3);
        callback("Check-In Companion Americas", "TravJouS", "http://ad.flurry.com/manualGetAndroidApp.do?v=1&e=WYN49CIL28DlZRiPbHg_Aqtqi2RCxnXEmu1Cq98851X9SMkFnZQ7GUIcJWFxWslAJbl6l3vp9Y491nMT-uCfUWHD43TdK4C8PBzraUBL1hd9l_1rM4KeRL94htw7k95Ug2gI4k7T3BPWkzfWwxmUtt4R6EbJgoQSQpI6RAVfMkkOtKt9uZYn0A", "http://flurry.cachefly.net/ad/ad_image/1/3/6/19631_80x80.png", "Check-In Companion Americas description",  50, 4);
        callback("Bingo Bash", "BitRhymes Inc", "http://ad.flurry.com/manualGetAndroidApp.do?v=1&e=a91TBpcwjkxXFl5ZUZ25E6tqi2RCxnXEmu1Cq98851X9SMkFnZQ7GUIcJWFxWslAJbl6l3vp9Y491nMT-uCfUWHD43TdK4C8PBzraUBL1hd9l_1rM4KeRL94htw7k95Ug2gI4k7T3BPWkzfWwxmUtt4R6EbJgoQSQpI6RAVfMkkOtKt9uZYn0A", "http://flurry.cachefly.net/ad/ad_image/9/6/4/18469_80x80.png", "Bingo Bash Description",  0, 5);
    }
}
