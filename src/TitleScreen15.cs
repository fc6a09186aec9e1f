/*
 * Runs the title screen from boot until the game starts. Start waits for the flow controller, time
 * sync and globe singletons and sets up language selection when localised strings are on. It then
 * retries the server time sync behind an internet dialog until it succeeds, and downloads the
 * expansion file if needed before showing tap-to-start. StartGame, from the tap, proceeds only
 * when those steps are done, then loads the slot 0 profile into the front end or opens the profile
 * popup. The other methods handle language buttons, Escape and the promo banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class TitleScreen15 : MonoBehaviour
{
	// References
	public GameObject m_prolilePopup = null;
	public GameObject m_tapToStart = null;
	public GameObject m_languageSelectPopup = null;
	public GameObject m_languageChangeButton = null;
	public GameObject m_internetDialog = null;
	public GameObject m_englishFlag = null;
	public GameObject m_chineseFlag = null;
	public GameObject m_japaneseFlag = null;
	public GameObject m_koreanFlag = null;
	public GameObject m_r2NetworkButton = null;
	public GameObject m_collisionCamera = null;
	public GameObject m_xPromoBanner = null;

	// Parameters
	private bool m_showingTitle = true;
	/// <summary>
	/// Set while the expansion download runs, and blocks StartGame until DownloadCompleted reports
	/// success.
	/// </summary>
	private bool m_downloadPending = false;
	private UILabel m_internetMsg = null;
	private UILabel m_tapToStartMsg = null;
	
	//========================================================================
	void Awake() 
	{
		GameObjectUtils.SetActiveRecursively( m_prolilePopup, false );

		// The inactive-aware lookup finds the labels even when their objects are disabled, and
		// runs before the dialog is hidden.
		m_internetMsg = GameObjectUtils.GetComponentInChildrenInactive<UILabel>(m_internetDialog.transform);
		GameObjectUtils.SetActiveRecursively( m_internetDialog, false );
		m_tapToStartMsg = GameObjectUtils.GetComponentInChildrenInactive<UILabel>(m_tapToStart.transform);

		if( !BuildSettings.EnableCloudBackup() )
		{
			GameObjectUtils.SetActiveRecursively( m_r2NetworkButton, false );
		}
    }

    IEnumerator Start()
    {
        // Each singleton is polled once per frame until it exists, in this order.
        while (FlowController.Instance() == null)
        {
            yield return 0;
        }

        if (BuildSettings.UseLocalisedStrings())
        {
            m_internetMsg.text = Localization.instance.Get("TEXT_Net_Connecting");
        }
        else
        {
            m_internetMsg.text = "Connecting to the internet...";
        }

        while (R2TimeSync.Instance() == null)
        {
            yield return 0;
        }

        R2TimeSync.Instance().SyncTimeWithServer();

        while (GlobeController.Instance() == null)
        {
            yield return 0;
        }

        GlobeController.Instance().EnableRenderering(false);

        GameObjectUtils.SetActiveRecursively(m_languageSelectPopup, false);
        GameObjectUtils.SetActiveRecursively(m_languageChangeButton, false);
        GameObjectUtils.SetActiveRecursively(m_tapToStart, false);

        if (BuildSettings.UseLocalisedStrings())
        {
            // An empty saved language falls back to the device language.
            string language = ProfileManager.Instance().GetLanguage();

            if (string.IsNullOrEmpty(language))
            {
                language = LocaleAndroid.GetLanguageName();
            }

            GameObjectUtils.SetActiveRecursively(m_languageSelectPopup, false);
            GameObjectUtils.SetActiveRecursively(m_languageChangeButton, true);
            SelectLanguage(language);
        }

        // Each pass shows the dialog and waits for the current sync attempt. If that attempt
        // failed, it pauses one second of real time, unaffected by time scale, and starts another.
        // The loop exits only once HasSynced is true.
        while (!R2TimeSync.Instance().HasSynced())
        {
            GameObjectUtils.SetActiveRecursively(m_internetDialog, true);

            while (R2TimeSync.Instance().IsBusy())
            {
                yield return 0;
            }
            
            if (!R2TimeSync.Instance().HasSynced())
            {
                float timeout = Time.realtimeSinceStartup + 1.0f;

                while (Time.realtimeSinceStartup < timeout)
                {
                    yield return 0;
                }

                if (!R2TimeSync.Instance().HasSynced())
                {
                    R2TimeSync.Instance().SyncTimeWithServer();
                }
            }
        }

        GameObjectUtils.SetActiveRecursively(m_internetDialog, false);
        // When the expansion must be downloaded, tap-to-start appears only from DownloadCompleted,
        // which starts a new download on every failure.
        m_downloadPending = DownloadObb.Instance().ExpansionNeedsDownloading();

        if (m_downloadPending)
        {
            DownloadObb.Instance().DownloadExpansion(DownloadCompleted);
        }
        else
        {
            // Tap-to-start waits until UI input is no longer being ignored.
            while (UICamera.ignoreInput)
            {
                yield return 0;
            }

            ShowPressStart();
        }
    }

    //========================================================================
    void Update() 
	{
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			// Escape while the language popup is open reselects the current localisation language,
			// or English if it has none, which closes the popup. Otherwise it quits.
			if( m_languageSelectPopup.activeInHierarchy )
			{
				// Revert back to the initial language
				string language = Localization.instance.currentLanguage;

				if( string.IsNullOrEmpty(language) )
				{
					language = "English";
				}

				SelectLanguage(language);
			}
			else
			{
				Application.Quit();
			}
		}
	}

	public void StartGame()
	{
		// Taps are ignored until the title is showing, no download is pending, time has synced
		// and, with localised strings on, a language is stored. ChangeLanguage clears the stored
		// language, so the popup must be answered first.
		if (!m_showingTitle || m_downloadPending || R2TimeSync.Instance() == null 
			|| !R2TimeSync.Instance().HasSynced() 
			|| (string.IsNullOrEmpty(ProfileManager.Instance().GetLanguage()) && BuildSettings.UseLocalisedStrings()))
		{
			return;
		}

		StartCoroutine(DoStartGame());
	}

	//========================================================================
	private IEnumerator DoStartGame() 
	{
        GameObjectUtils.SetActiveRecursively(m_tapToStart, false);
		m_showingTitle = false;

		yield return 0; // allow one frame to disable the continue button to ensure this isn't pressed again

		MusicManager.Instance().OnEnteredProfileScreen();

		ProfileManager profileManager = ProfileManager.Instance();

		if( profileManager.ProfileExists( 0 ) )
		{
			// Profile exists, load it
			profileManager.Load( 0 );

			AnalyticsTracker.Instance().StartSession();

			if( GameStateDataController.Instance().IsTutorial() )
			{
				// Make sure that the EDS has quit out of any stage that was in progress
				ExtractionData.Instance().QuitStage();

				// Going back to the title screen in the Tutorial is the same as losing an extraction...
				if( GameStateDataController.Instance().GetUnlockedStageIndex() == 0 )
				{
					GameStateDataController.Instance().OnResetProfile(); // ...reset all data...
				}
			}

			FlowController.Instance().LoadFrontEnd();

			PlayerInventory.Instance().ReadFromServer();
		}
		else
		{
			// No profile, pop up profile management dialog
			GameObjectUtils.SetActiveRecursively( m_prolilePopup, true );
			// With no profile, the network and language buttons are hidden while the profile popup
			// is up.
			m_r2NetworkButton.SetActive(false);
			m_languageChangeButton.SetActive(false);
		}
	}

	private void ShowPressStart()
	{
		GameObjectUtils.SetActiveRecursively(m_tapToStart, true);

		ShowRateDialog();
		ShowXPromoBanner();
	}

	private void DownloadCompleted( bool success )
	{
		if( success )
		{
			m_downloadPending = false;
			ShowPressStart();
		}
		else
		{
			Debug.LogWarning("Failed to download expansion file, retrying...");
			DownloadObb.Instance().DownloadExpansion(DownloadCompleted);
		}
	}
	
	//========================================================================
	public void SelectChinese() 
	{
		SelectLanguage("Chinese");
	}
	
	public void SelectEnglish() 
	{
		SelectLanguage("English");
	}
	
	public void SelectJapanese() 
	{
		SelectLanguage("Japanese");
	}
	
	public void SelectKorean() 
	{
		SelectLanguage("Korean");
	}
	
	//========================================================================
	private void SelectLanguage(string language) 
	{
		// Does nothing once the game has started. A name other than the four listed hides every
		// flag but is still stored.
		if( m_showingTitle )
		{
			ProfileManager.Instance().SetLanguage(language);

			Localization.instance.currentLanguage = language;
			GameObjectUtils.SetActiveRecursively(m_languageSelectPopup, false);
			GameObjectUtils.SetActiveRecursively(m_languageChangeButton, true);
			GameObjectUtils.SetActiveRecursively(m_englishFlag, language == "English");
			GameObjectUtils.SetActiveRecursively(m_chineseFlag, language == "Chinese");
			GameObjectUtils.SetActiveRecursively(m_japaneseFlag, language == "Japanese");
			GameObjectUtils.SetActiveRecursively(m_koreanFlag, language == "Korean");

			if( BuildSettings.UseLocalisedStrings() )
			{
				m_tapToStartMsg.text = Localization.instance.Get( "TEXT_TitleTap" );
			}

			Dictionary<string, string> values = AnalyticsTracker.Instance().GetParamsDictionary();
			values.Add("Language", language);
			AnalyticsTracker.Instance().LogEvent("LanguageSelected", values);

			// TitleLogo reloads only if the language really changed.
			if (TitleLogo.Instance() != null)
			{
				TitleLogo.Instance().Refresh();
			}
		}
	}
	
	//========================================================================
	public void ChangeLanguage() 
	{
		if( m_showingTitle )
		{
			// Clearing the stored language keeps StartGame blocked until a new one is picked.
			ProfileManager.Instance().SetLanguage(string.Empty);
			GameObjectUtils.SetActiveRecursively(m_languageSelectPopup, true);
			GameObjectUtils.SetActiveRecursively(m_languageChangeButton, false);
		}
	}
	
	//========================================================================
	private void ShowRateDialog() 
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		// The rating prompt is skipped when the profile reports a crash.
		if (ProfileManager.Instance() != null && !ProfileManager.Instance().HasAppCrashed())
		{
			Appirater.OnAppLaunched();
		}
	}

	//========================================================================
	private void ShowXPromoBanner()
	{
		// only proceed if on android
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		// get the current number of app "boots" as defined by the title screen being loaded
		int numTitleLoads = 0;
		if (PlayerPrefs.HasKey("numBoots"))
		{
			numTitleLoads = PlayerPrefs.GetInt("numBoots");
		}

		// increment the app boot count
		PlayerPrefs.SetInt("numBoots", numTitleLoads + 1);

		// only show the banner every few boots
		if (numTitleLoads % InAppPurchaseParams.Instance().m_xOfferFrequency != 0)
		{
			return;
		}

		// check if we've got a profile... no point in promo'ing if we haven't got one.
		if (!ProfileManager.Instance().ProfileExists(0)) // where 0 is the slot of the profile
		{
			return;
		}

		// check to see if the user has tapped the banner
		if (PlayerPrefs.HasKey("xPromoBannerClicked") && PlayerPrefs.GetInt("xPromoBannerClicked") == 1)
		{
			return;
		}

		// check if we only want to hit specific markets. 
		if (InAppPurchaseParams.Instance().m_xOfferCountryFilterEnabled)
		{
			// A plain comma split, so each entry must equal the value from
			// LocaleAndroid.GetCountry() exactly, spaces included.
			List<string> releventCountries = new List<string>(InAppPurchaseParams.Instance().m_xOfferCountries.Split( new char[] {','}));

			if (releventCountries == null || !releventCountries.Contains(LocaleAndroid.GetCountry()))
			{
				return;
			}
		}

		// all pass - show the banner
		GameObject prefab = Resources.Load("Extraction15/UI/xPromoBanner", typeof(GameObject)) as GameObject;
		m_xPromoBanner = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		// The banner's button message is sent to this object, where XPromoBannerClicked handles
		// the tap.
		m_xPromoBanner.GetComponentInChildren<UIButtonMessage>().target = gameObject;
		m_xPromoBanner.transform.parent = m_collisionCamera.transform;
		m_xPromoBanner.transform.localScale = Vector3.one;
		m_xPromoBanner.transform.localPosition = Vector3.zero;

		if (!InAppPurchaseParams.Instance().m_xOfferTextEnabled)
		{
			m_xPromoBanner.GetComponentInChildren<UILabel>().enabled = false;
		}
	}
	
	//========================================================================
	void XPromoBannerClicked() {
		
		// The stored flag stops the banner from showing again on this device. The click is then
		// logged and the offer URL opened.
		Destroy (m_xPromoBanner);
		m_xPromoBanner = null;

		PlayerPrefs.SetInt("xPromoBannerClicked", 1);
		
		Dictionary<string, string> values = AnalyticsTracker.Instance().GetParamsDictionary();
		values.Add("mac_address", Device.GetMacAddressNice());
		values.Add("url", InAppPurchaseParams.Instance().m_xOfferUrl);
		AnalyticsTracker.Instance().LogEvent("xpromo_clicked", values);
		Application.OpenURL(InAppPurchaseParams.Instance().m_xOfferUrl);
	}
}
