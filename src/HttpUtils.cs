using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;

/// <summary>
/// Helpers for the game's server calls: GET urls with their parameters, JSON request bodies and
/// the entries of a JSON response (every server answer is an object with "meta" and "response").
/// </summary>
public class HttpUtils
{
    /// <summary>
    /// hostURL with the parameters as its query, names in order and values escaped, as in
    /// "http://host/v1/sync/?app_uid=A&amp;ts=12". With secure, an http url becomes https.
    /// </summary>
    public static string MakeURL(string hostURL, Hashtable parameters, bool secure)
    {
        string url = hostURL;

        if (secure && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
        {
            url = "https://" + url.Substring("http://".Length);
        }

        if (parameters == null || parameters.Count == 0)
        {
            return url;
        }

        List<string> names = new List<string>();
        foreach (object name in parameters.Keys)
        {
            names.Add(name.ToString());
        }
        names.Sort(StringComparer.Ordinal);

        StringBuilder query = new StringBuilder();
        foreach (string name in names)
        {
            if (query.Length > 0)
            {
                query.Append('&');
            }

            object value = parameters[name];
            query.Append(Uri.EscapeDataString(name));
            query.Append('=');
            query.Append(Uri.EscapeDataString(value != null ? Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) : string.Empty));
        }

        return url + (url.Contains("?") ? "&" : "?") + query.ToString();
    }

    /// <summary>
    /// The UTF-8 bytes of a JSON body: a string is taken as JSON text already, anything else (a
    /// Hashtable) is written as JSON.
    /// </summary>
    public static byte[] GetJsonBytes(object data)
    {
        string json = data as string;
        if (json == null)
        {
            json = MiniJSON.JsonEncode(data) ?? "null";
        }

        return Encoding.UTF8.GetBytes(json);
    }

    /// <summary>
    /// The entry of the response's top-level object under key, or default(T) when the text is not
    /// a JSON object or the entry is missing or of another kind.
    /// </summary>
    public static T GetEntryFromResponse<T>(string key, string responseText)
    {
        Hashtable response = MiniJSON.JsonDecode(responseText) as Hashtable;
        if (response == null)
        {
            return default(T);
        }

        object entry = response[key];
        if (entry is T)
        {
            return (T)entry;
        }

        return default(T);
    }

    /// <summary>
    /// True when a network interface other than loopback is up.
    /// </summary>
    public static bool HasNetworkConnection()
    {
        return NetworkInterface.GetIsNetworkAvailable();
    }
}
