/*
 * Sends one store purchase to the payments server and reports the verdict through a
 * ValidationCompleted callback. StartValidation packs the signed data, signature, product currency
 * and amount into a JSON body, together with the local price and currency code from Purchases. It
 * then starts DoServerValidation, which posts the body with the developer token header, waits
 * frame by frame for the reply and reads its "verified" field. IsBusy is true only while a request
 * is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This component handles server payment/validation side of in app purchases
// It is responsible for posting the purchase to the server for validation
// and then awarding the correct back-to-client informatino for the purchase
public class R2InAppPayments : MonoBehaviour
{
    /// <summary>
    /// success is true only when the server returned a usable verdict; valid is that verdict and is
    /// false whenever success is false.
    /// </summary>
    public delegate void ValidationCompleted(bool success, bool valid, string purchaseData, string productId);
    private bool m_isBusy = false;

    //--------------------------------------------------
    //--------------------------------------------------
    private void Awake()
    {
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public bool IsBusy()
    {
        return m_isBusy;
    }

    //--------------------------------------------------
    // currency may be null if product uses real money
    // the signed data/signature are received from the store and used to check
    // with the store that we actually bought something
    //--------------------------------------------------
    public void StartValidation(string signedData, string signature, string productId,
                                string currency, float amount, ValidationCompleted callback)
    {
        Hashtable downloadContent = new Hashtable();
        downloadContent.Add("content", signedData);
        downloadContent.Add("signature", signature);

        Hashtable dataObj = new Hashtable();
        dataObj.Add("type", "android_market");
        dataObj.Add("data", downloadContent);
        // A null currency is sent as the label "R2".
        dataObj.Add("currency", (currency != null) ? currency : "R2");
        dataObj.Add("amount", amount);
        dataObj.Add("cost_currency", Purchases.Instance().GetCurrencyCode());
        // The cost is the local price from Purchases, which falls back to the US price when the
        // device country has none.
        dataObj.Add("cost", Purchases.Instance().GetProductPrice(Purchases.GetProductEnum(productId)));

        string postData = MiniJSON.JsonEncode(dataObj);
        StartCoroutine(DoServerValidation(postData, callback, signedData, productId));
    }

    //--------------------------------------------------
    //--------------------------------------------------
    private IEnumerator DoServerValidation(string postData, ValidationCompleted callback, string purchaseData, string productId)
    {
        // A single flag is shared, so with two validations in flight the first to finish clears
        // it.
        m_isBusy = true;

        //Convert the post data to an array of bytes
        byte[] postDataBytes = null;
        if (postData != null)
        {
            postDataBytes = HttpUtils.GetJsonBytes(postData);
        }

        //Build a url
        string url = R2Settings.Instance().PaymentsURL();

        //Build our headers
        HTTP.Request request = new HTTP.Request("POST", url, postDataBytes);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");
        request.Send();

        // Polls once per frame until the request completes.
        while (!request.isDone)
        {
            yield return 0;
        }

        m_isBusy = false;
        bool gotResponse = false;
        bool valid = false;
        string message = string.Empty;

        // gotResponse becomes true only for a 200 status with a non-empty body that contains a
        // "verified" key. A null response, another status, an empty body or a body without the key
        // all leave both flags false.
        if (request.response != null)
        {
            if (request.response.status == 200)
            {
                if (!string.IsNullOrEmpty(request.response.Text))
                {
                    Hashtable response = MiniJSON.JsonDecode(request.response.Text) as Hashtable;

                    if (response.ContainsKey("verified"))
                    {
                        valid = (bool)response["verified"];
                        gotResponse = true;
                        message = "Server said that purchase validity = " + valid;
                    }
                }
                else
                {
                    message = "Server did not respond to validation check correctly";
                }
            }
            else
            {
                message = "Request to perform validation failed: " + request.response.Text;
            }
        }

        // The callback runs on every outcome, and before the error logging below.
        if (callback != null)
        {
            callback(gotResponse, valid, purchaseData, productId);
        }

        // Failures are logged with the raw response, purchase data and URL; the message stays
        // empty when a 200 reply lacks the "verified" key.
        if (!gotResponse)
        {
            Dictionary<string, string> paramsDict = AnalyticsTracker.Instance().GetParamsDictionary();
            paramsDict.Add("GotResponse", gotResponse.ToString());
            paramsDict.Add("valid", valid.ToString());
            paramsDict.Add("Response", (request.response != null) ? request.response.Text : "null");
            paramsDict.Add("PurchaseData", purchaseData);
            paramsDict.Add("Message", message);
            paramsDict.Add("OriginalURL", url);
            AnalyticsTracker.Instance().LogEvent("R2VerifyError", paramsDict);
        }
    }
}
