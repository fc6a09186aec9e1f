/*
 * Singleton that finds an approximate longitude/latitude for an IP address through web lookups.
 * Start first fetches the device's external IP and only then publishes the static instance, so
 * Instance() stays null until that request ends, whether or not it succeeded. Lookup_HostIP runs a
 * coroutine that sends the query, waits for the reply, parses the JSON and stores a valid
 * position. Callers poll IsBusy, then read HasGoodLonLat and GetLastGoodLonLat. A later failed
 * lookup leaves an earlier good result in place.
 */
using UnityEngine;
using System.Collections;

public class GeoIP : MonoBehaviour 
{	
    string m_externalIP = string.Empty;
    bool m_isBusy = false;
    bool m_hasGoodGPS = false;
    /// <summary>
    /// Holds (float.MinValue, float.MinValue) until a lookup succeeds, with x as longitude and y as
    /// latitude.
    /// </summary>
    Vector2 m_lastGoodGPS = Vector2.one * float.MinValue;
	
	IEnumerator Start () 
	{
        WWW myExtIPWWW = new WWW("http://checkip.dyndns.org");
        if (myExtIPWWW != null)
        {
            yield return myExtIPWWW;
            // On error m_externalIP stays empty, and later lookups then send no ip parameter.
            if (myExtIPWWW.error == null)
            {
                //parse IP from response - it's all we care about
                string myExtIP = myExtIPWWW.text;
                if (myExtIP != null)
                {
                    // Keeps the text after the first colon and cuts it at the first '<'. For
                    // example, "x: abc<end" gives " abc", leading space included.
                    myExtIP = myExtIP.Substring(myExtIP.IndexOf(":") + 1);
                    if (myExtIP != null)
                    {
                        int iEnd = myExtIP.IndexOf("<");
                        // An iEnd of 0 or -1 (a '<' right after the colon, or none at all) leaves
                        // m_externalIP empty.
                        if (iEnd > 0 && iEnd < myExtIP.Length)
                        {
                            m_externalIP = myExtIP.Substring(0, iEnd);
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("GeoIP: failed to query IP address: " + myExtIPWWW.error);
            }
        }

        g_instance = this;
	}
	
    public void Lookup_HostIP(string ip_address = null)
    {
        // An explicit address wins. With none, the fetched external IP is used, and if that is
        // empty too, null is passed on and picks the URL without an ip parameter.
        if (ip_address == null && string.IsNullOrEmpty(m_externalIP) == false)
        {
            ip_address = m_externalIP;
        }

        // A call made during a running lookup is dropped, not queued. The coroutine sets m_isBusy
        // before its first yield, so IsBusy is already true when this returns.
        if (m_isBusy == false)
        {
            StartCoroutine(GetGpsFromHostIP(ip_address));
        }
    }

    public void Lookup_IPInfoDB(string ip_address = null)
    {
    }

    /// <summary>
    /// Uses the same request, parse and range checks as GetGpsFromHostIP, but reads the "latitude"
    /// and "longitude" keys.
    /// </summary>
    IEnumerator GetGpsFromIPInfoDB(string ip_address)
    {
        if (string.IsNullOrEmpty(ip_address))
        {
            Debug.LogError("ERROR: cannot query IPInfoDB without an ip address!");
        }

        DebugLog("GeoIP: looking up IP from InfoDB: " + ip_address);
        m_isBusy = true;

        string url = "http://api.ipinfodb.com/v3/ip-city/?key=YOUR_IPINFODB_API_KEY&ip=" + ip_address + "&format=json";
        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
        DebugLog("GeoIP: InfoDB sending url: " + url);
        request.Send();
        while (request.isDone == false)
        {
            yield return 0;
        }

        if (request.response != null)
        {
            DebugLog ("GeoIP: InfoDB request returned with status " + request.response.status);
            if (request.response.status == 200)
            {
                Hashtable responseHash = MiniJSON.JsonDecode(request.response.Text) as Hashtable;
                if (responseHash != null)
                {
                    if (responseHash.ContainsKey("latitude") && responseHash.ContainsKey("longitude"))
                    {
                        float lon = 0.0f;
                        float lat = 0.0f;

                        float.TryParse(responseHash["latitude"] as string, out lat);
                        float.TryParse(responseHash["longitude"] as string, out lon);

                        if (lon >= -180.0f && lon <= 180.0f && lat >= -90.0f && lat <= 90.0f)
                        {
                            if (lon != 0.0f || lat != 0.0f)
                            {
                                m_lastGoodGPS.x = lon;
                                m_lastGoodGPS.y = lat;
                                m_hasGoodGPS = true;
                                DebugLog("GeoIP: Succeeded with lonlat: " + m_lastGoodGPS);
                            }
                        }
                        else
                        {
                            DebugLog("GeoIP: InfoDB response lonlat was out of range, lon: " + lon + ", lat: " + lat);
                        }
                    }
                    else
                    {
                        DebugLog("GeoIP: InfoDB response didn't contain lonlat");
                    }
                }
                else
                {
                    DebugLog("GeoIP: InfoDB response hashtable was NULL");
                }
            }
        }
        else
        {
            DebugLog("GeoIP: InfoDB request returned with NULL response");
        }

        m_isBusy = false;
    }

    IEnumerator GetGpsFromHostIP(string ip_address)
    {
        DebugLog("GeoIP: looking up IP from HostDB: " + ip_address);
        m_isBusy = true;
        string url;

        // Without an address, the ip parameter is left out of the query.
        if (string.IsNullOrEmpty(ip_address))
        {
            url = "http://api.hostip.info/get_json.php?position=true";
        }
        else
        {
            url = "http://api.hostip.info/get_json.php?ip=" + ip_address + "&position=true";
        }
        
        HTTP.Request request = new HTTP.Request("GET", url);
        DebugLog("GeoIP: HostIP sending url: " + url);
        request.Send();
        // Polls once per frame until the HTTP request completes.
        while (request.isDone == false)
        {
            yield return 0;
        }
        
        if (request.response != null)
        {
            DebugLog("GeoIP: HostIP request returned with status " + request.response.status);
            // Any status other than 200 falls through with no log and no change to the stored
            // position.
            if (request.response.status == 200)
            {
                Hashtable responseHash = MiniJSON.JsonDecode(request.response.Text) as Hashtable;
                if (responseHash != null)
                {
                    if (responseHash.ContainsKey("lat") && responseHash.ContainsKey("lng"))
                    {
                        float lon = 0.0f;
                        float lat = 0.0f;

                        // The service's "lat" value goes into lat and "lng" into lon. A missing or
                        // non-string value makes TryParse fail and leaves 0.
                        float.TryParse(responseHash["lat"] as string, out lat);
                        float.TryParse(responseHash["lng"] as string, out lon);

                        // Longitude must lie in -180..180 and latitude in -90..90, and
                        // out-of-range values are logged and dropped. The exact (0,0) pair, which
                        // a failed parse of both values also produces, is dropped without a log.
                        if (lon >= -180.0f && lon <= 180.0f && lat >= -90.0f && lat <= 90.0f)
                        {
                            if (lon != 0.0f || lat != 0.0f)
                            {
                                m_lastGoodGPS.x = lon;
                                m_lastGoodGPS.y = lat;
                                m_hasGoodGPS = true;
                                DebugLog("GeoIP: successfully found lonlat: " + m_lastGoodGPS);
                            }
                        }
                        else
                        {
                            DebugLog("GeoIP: HostIP response lonlat was out of range, lon: " + lon + ", lat: " + lat);
                        }
                    }
                    else
                    {
                        DebugLog("GeoIP: HostIP response didn't contain lonlat");
                    }
                }
                else
                {
                    DebugLog("GeoIP: HostIP response hashtable was NULL");
                }
            }
        }
        else
        {
            DebugLog("GeoIP: HostIP request returned with NULL response");
        }

        // Reached after every branch above, so pollers waiting on IsBusy are released on failure
        // too.
        m_isBusy = false;
    }

    public bool IsBusy()
    {
        return m_isBusy;
    }

    public bool HasGoodLonLat()
    {
        return m_hasGoodGPS;
    }

    public Vector2 GetLastGoodLonLat()
    {
        return m_lastGoodGPS;
    }

    private void DebugLog(string msg)
    {
    }

    private static GeoIP g_instance = null;
    public static GeoIP Instance() { return g_instance; }
}
