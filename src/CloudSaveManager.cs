/*
 * Lets the player sign in to a cloud account and back up or restore every PersistantGameObject
 * below this object, using the R2Account and R2Dump components added in Awake. Each public
 * operation stores the caller's callback in m_callback and starts an asynchronous request. The
 * matching *Complete method invokes that callback once and then clears it, so m_callback also acts
 * as a lock that allows one operation at a time. A successful login stores the returned token in
 * m_accountToken, which backup and restore require. The last email and password are kept so that
 * ChangePassword can send the current credentials.
 */
using System;
using UnityEngine;


public class CloudSaveManager : MonoBehaviour
{
    private static CloudSaveManager g_instance = null;
    
    public delegate void CloudSaveCallback(bool success, string message);

    public GameObject m_cloudScreensPrefab;
    private GameObject m_cloudScreens;

    private R2Account m_accounts;
    private R2Dump m_dump;
    private CloudSaveManager.CloudSaveCallback m_callback;

    /// <summary>
    /// Set only by a successful login whose message is non-empty; backup and restore refuse to run
    /// while it is empty.
    /// </summary>
    private string m_accountToken;

    private string m_lastEmail = string.Empty;
    private string m_lastPassword = string.Empty;
    private string m_lastPasswordNew = string.Empty;

    /// <summary>
    /// A call made while another operation holds m_callback is dropped, and the callback passed in
    /// is never invoked.
    /// </summary>
    public void Login(string email, string password, bool create, CloudSaveManager.CloudSaveCallback callback)
    {           
        if(m_callback == null)
        {
            m_callback = callback;

            m_lastEmail = email;
            m_lastPassword = password;

            if(create)
            {
                m_accounts.Create(email, password, new R2Account.AccountCallback(LoginComplete));
            }
            else
            {
                m_accounts.Authenticate(email, password, new R2Account.AccountCallback(LoginComplete));
            }
        }
    }

    public void ResetPassword(string email, CloudSaveManager.CloudSaveCallback callback)
    {
        if (m_callback == null)
        {
            m_callback = callback;
            m_accounts.ResetPassword(email, new R2Account.AccountCallback(AccountOperationComplete));
        }
    }

    public void ChangePassword(string newPassword, CloudSaveManager.CloudSaveCallback callback)
    {
        if(m_callback == null)
        {
            m_callback = callback;

            // Held until ChangePasswordComplete reports success, then copied to m_lastPassword so
            // that later changes send the correct current password.
            m_lastPasswordNew = newPassword;

            // Sends the credentials from the last Login call, so Login has to have been called
            // first.
            m_accounts.ChangePassword(m_lastEmail, m_lastPassword, newPassword, new R2Account.AccountCallback(ChangePasswordComplete) );
        }        
    }

    public void BackupToCloud(CloudSaveManager.CloudSaveCallback callback)
    {
        if(!string.IsNullOrEmpty(m_accountToken) && m_callback == null)
        {
            m_callback = callback;

            PersistantGameObject[] persistantG0s = this.gameObject.GetComponentsInChildren<PersistantGameObject>();
            // Holds one key/value pair per object plus three fixed pairs (app_uid, playertoken,
            // playername); with 2 objects that is (2+3)*2 = 10 slots.
            string[] keyvalues = new string[(persistantG0s.Length+3)*2];

            int i=0;
            for( i=0; i<persistantG0s.Length; i++)
            {
                // Only when no profile is signed in does each object's Read run before its stream
                // is taken.
                if(!ProfileManager.Instance().IsSignedIn())
                {
                    persistantG0s[i].Read();
                }

                System.IO.MemoryStream source = persistantG0s[i].GetSaveStream();
                System.IO.MemoryStream dest = new System.IO.MemoryStream();

                using(Ionic.Zlib.ZlibStream outStream = new Ionic.Zlib.ZlibStream(dest, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.BestCompression))
                {
                    source.WriteTo(outStream);
                }

                // The key is the object name and the value is its zlib-compressed bytes in Base64,
                // stored in slots 2i and 2i+1.
                keyvalues[2*i]  = persistantG0s[i].name;
                keyvalues[2*i+1] = Convert.ToBase64String(dest.ToArray());
            }
            // After the loop i equals the object count, so the three fixed pairs fill the last six
            // slots.
            keyvalues[2*i] = "app_uid";
            keyvalues[2*i+1] = R2Settings.Instance().AppUid();

            i+=1;
            keyvalues[2*i] = "playertoken";
            keyvalues[2*i+1] = R2Settings.Instance().PlayerToken();

            i+=1;
            keyvalues[2*i] = "playername";
            keyvalues[2*i+1] = ProfileManager.Instance().GetPlayerName(0).Trim('\r', '\n', ' ');

            // The whole backup becomes one string: pairs are flattened and separated by the
            // "[JOIN]" token, which RestoreComplete splits on again.
            string cloudData = String.Join("[JOIN]", keyvalues);

            m_dump.UploadData(m_accountToken, cloudData, new R2Dump.DumpCallback(BackupComplete));
        }
        else if(callback != null)
        {
            // Reports busy when another operation is pending; otherwise it reports unavailable,
            // which also covers not being logged in.
            if(m_callback != null)
            {
                callback(false, Localization.instance.Get("TEXT_Cloud_Network_Busy"));
            }
            else
            {
                callback(false, Localization.instance.Get("TEXT_Cloud_Network_Unavailable"));
            }
        }
    }

    public void RestoreFromCloud(CloudSaveManager.CloudSaveCallback callback)
    {
        // Unlike backup, a refused restore gives the caller no callback.
        if(!string.IsNullOrEmpty(m_accountToken) && m_callback == null)
        {
            m_callback = callback;
            m_dump.DownloadData(m_accountToken, new R2Dump.DumpCallback(RestoreComplete));
        }
    }

    public void OpenUI()
    {
        // The screens and the pause request are created together only when no screens exist, and
        // CloseUI removes both.
        if(m_cloudScreens == null)
        {
            m_cloudScreens = Instantiate(m_cloudScreensPrefab) as GameObject;
            TimeScaleController.Instance().AddPauseRequest(this.gameObject, float.Epsilon);
        }

        // Shows the login screen until a token exists and the backup screen after that; the true
        // argument finds screens even when they are inactive.
        if (string.IsNullOrEmpty(m_accountToken))
        {
            m_cloudScreens.GetComponentsInChildren<R2NetworkLoginScreen>(true)[0].Enter();
        }
        else
        {
            m_cloudScreens.GetComponentsInChildren<R2CloudBackupScreen>(true)[0].Enter();
        }
    }

    public void CloseUI()
    {
        if(m_cloudScreens != null)
        {
            Destroy(m_cloudScreens);
            m_cloudScreens = null;
        }

        TimeScaleController.Instance().RemovePauseRequest(this.gameObject);
    }

    void Awake()
    {
        m_accounts = this.gameObject.AddComponent<R2Account>();
        m_dump = this.gameObject.AddComponent<R2Dump>();

        // Instance returns whichever CloudSaveManager woke last, and null before any Awake has
        // run.
        g_instance = this;
    }

    private void LoginComplete(bool success, string message)
    {
        if(success && !string.IsNullOrEmpty(message))
        {
            m_accountToken = message;
        }

        AccountOperationComplete(success, message);
    }

    private void ChangePasswordComplete(bool success, string message)
    {
        if( success )
        {
            m_lastPassword = m_lastPasswordNew;
        }
  
        AccountOperationComplete(success, message);
    }

    private void AccountOperationComplete(bool success, string message)
    {
        if (m_callback != null)
        {
            m_callback(success, message);
            m_callback = null;
        }
    }

    private void BackupComplete(bool success, string message)
    {
        if (m_callback != null)
        {
            // On success the callback gets a null message; on failure the server's message is
            // passed on.
            m_callback(success, success ? null : message);
            m_callback = null;
        }
    }

    private void RestoreComplete(bool success, string message)
    {
        if (success && !string.IsNullOrEmpty(message))
        {
            // Profile slot 0 is signed in first so the reset and data loading that follow apply to
            // it.
            ProfileManager.Instance().SignIn(0, false);

            // clear all player data
            ProfileManager.Instance().Reset();

            // load new data for reset stage
            ExtractionData.Instance().LoadNewStage(0);

            string[] messageSegments = message.Split(new string[] { "[JOIN]" }, StringSplitOptions.None);

            PersistantGameObject[] persistantG0s = this.gameObject.GetComponentsInChildren<PersistantGameObject>();

            string playername = string.Empty; 

            // Steps through key/value pairs two segments at a time; a final segment with no value
            // after it is ignored.
            for (int i = 0; i < messageSegments.Length - 1; i += 2)
            {
                string key = messageSegments[i];
                string valueString = messageSegments[i + 1];

                if (key == "app_uid")
                {
                    if (!string.IsNullOrEmpty(valueString))
                    {
                        R2Settings.Instance().SetAppUid(valueString);
                    }
                }  
                else if(key == "playername")
                {
                    playername = valueString;
                }
                else if (key == "playertoken")
                {
                    R2Settings.Instance().SetPlayerToken(valueString);
                }
                else if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(valueString))
                {
                    // Trailing '=' are removed and '+' characters are appended to make up the
                    // length before decoding; for example, a 10-character value gets 2 added, and
                    // a 12-character value gets 4.
                    valueString = valueString.TrimEnd('=');
                    int remainder = valueString.Length % 4;
                    string padding = new string('+', 4 - remainder);
                    string base64valueString = valueString + padding;

                    byte[] bytes = System.Convert.FromBase64String(base64valueString);

                    // Data under a key that matches no object name is decoded and then dropped.
                    foreach (PersistantGameObject pgo in persistantG0s)
                    {
                        if (pgo.name == key)
                        {
                            pgo.ReadBytes(bytes);
                            break;
                        }
                    }
                }
            }

            // The profile is recreated only when the backup carried a player name.
            if(!string.IsNullOrEmpty(playername))
            {
                ProfileManager.Instance().CreateProfile(0, playername);
            }

            this.gameObject.SendMessage("OnProfileUpdated");

            AnalyticsTracker.Instance().StartSession();

            FlowController.Instance().ReloadFrontEnd();

            //read items from Server
            PlayerInventory.Instance().ReadFromServer();

            CloseUI();
        }
        else
        {
            success = false;
        }

        // The callback fires only on failure; a successful restore closes the UI and just clears
        // m_callback.
        if (!success && m_callback != null)
        {
            m_callback(false, message);
        }

        m_callback = null;
    }

    #region Static Access
    public static CloudSaveManager Instance()
    {
        return g_instance;
    }
    #endregion
}
