/*
 * Registers a player name with the server through one signed JSON PUT request and reports the
 * outcome to a UserCallback as an eStatus value. RegisterUserName builds and signs the parameters
 * synchronously, then do_register sends them. do_register maps the server's text status to
 * SUCCESS, NAME_TAKEN or NAME_TOO_RUDE, and uses ERROR for transport or meta failures. m_isBusy
 * blocks a second registration while one is in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class R2User : MonoBehaviour
{
    public delegate void UserCallback(eStatus success);

    #region Types
    public enum eStatus
    {
        SUCCESS = 0,
        ERROR,
        NAME_TAKEN,
        NAME_TOO_RUDE,
    }
    #endregion

    #region Variables
    /// <summary>
    /// Set inside do_register; StartCoroutine runs the coroutine up to its first yield at once, so
    /// a second call in the same frame is still refused.
    /// </summary>
    private bool m_isBusy = false;
    #endregion

    #region Public Functions
    public bool IsBusy()
    {
        return m_isBusy;
    }

    public bool RegisterUserName(string userName, UserCallback callback)
    {
        if (!m_isBusy)
        {
            char[] charsCRLF = { '\n', '\r' };
            // Only newline characters are removed; spaces are kept.
            userName = userName.Trim(charsCRLF);

            Hashtable parameters = new Hashtable();
            parameters.Add("app_token", R2Settings.Instance().GameToken());
            parameters.Add("app_uid", R2Settings.Instance().AppUid());
            parameters.Add("name", userName);
            // Uses device time floored to whole seconds, not the synced server time used by the
            // tweak downloader.
            parameters.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSecondsUnsafe() ));
            parameters.Add("nonce", Nonce.GetNonce());
            // The signature covers every parameter added above, and is added last so it is not
            // part of its own input.
            parameters.Add("sig", R2Signature.GetSig(parameters));

            StartCoroutine(do_register(parameters, callback));

            return true;
        }

        return false;
    }
    #endregion

    #region Private Methods
    private IEnumerator do_register(Hashtable parameters, UserCallback callback)
    {
        m_isBusy = true;

        // Build POST data 
        byte[] postDataBytes = HttpUtils.GetJsonBytes(parameters);

        HTTP.Request request = new HTTP.Request("PUT", R2Settings.Instance().UserURL(), postDataBytes);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");
        request.Send();

        while( !request.isDone )
        {
            yield return 0;
        }

        if( request.response == null || request.response.status != 200 )
        {
            callback(eStatus.ERROR);
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);

            // A missing meta entry is not treated as an error; parsing goes on to the response
            // entry.
            if (ht != null)
            {
                int status = (int)(double)ht["status"];

                if (status != 200)
                {
                    // Error in response
                    callback(eStatus.ERROR);
                    m_isBusy = false;
                    yield break;
                }   
            }

            // parse response
            ht = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);

            // If the body has no response entry, no callback is made, but m_isBusy is still
            // cleared below.
            if (ht != null)
            {
                string usernameStatus = ht["status"] as string;

                if (usernameStatus == "NOT AVAILABLE")
                {
                    callback(eStatus.NAME_TAKEN);
                }
                else if (usernameStatus == "NOT PERMITTED")
                {
                    callback(eStatus.NAME_TOO_RUDE);
                }
                else
                {
                    // These two statuses and UPDATED disable the starter pack in release builds;
                    // these two also log an analytics event. Any status other than the two
                    // rejections counts as success, including ones not listed here.
                    if (usernameStatus == "ALREADY UP-TO-DATE" || usernameStatus == "NOTHING TO DO")
                    {
                        var paramsDict = AnalyticsTracker.Instance().GetParamsDictionary();
                        paramsDict.Add("Username", parameters["name"] as string);
                        AnalyticsTracker.Instance().LogEvent("Username reentered", paramsDict);

                        if (BuildSettings.IsRelease())
                        {
                            SpecialOfferData.Instance().DisableStarterPack();
                            InAppPurchaseParams.Instance().DisableStarterPack();
                        }
                    }
                    else if (usernameStatus == "UPDATED")
                    {
                        if (BuildSettings.IsRelease())
                        {
                            SpecialOfferData.Instance().DisableStarterPack();
                            InAppPurchaseParams.Instance().DisableStarterPack();
                        }
                    }

                    callback(eStatus.SUCCESS);
                }
            }
        }

        m_isBusy = false;
    }
    #endregion
}
