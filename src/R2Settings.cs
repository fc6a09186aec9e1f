using UnityEngine;

/// <summary>
/// Scene-configured endpoints and tokens. The static instance is set only in Awake, so Instance()
/// returns null before that.
/// </summary>
public class R2Settings : MonoBehaviour {

	private static R2Settings g_instance = null;
	
	
	public string MAIN_STAGING_URL = string.Empty;
    public string MAIN_PRODUCTION_URL = string.Empty;

    public string BI_STAGING_URL = string.Empty;
	public string BI_PRODUCTION_URL = string.Empty;

	public string STAGING_DEV_TOKEN = string.Empty;
	public string PRODUCTION_DEV_TOKEN = string.Empty;
	public string GAME_TOKEN = string.Empty;
	private string PLAYER_TOKEN = string.Empty;
	
	public string SR_GOOGLE_PLAY_PUBLIC_KEY = string.Empty;
	public string ZALTAVAN_GOOGLE_PLAY_PUBLIC_KEY = string.Empty; 
	
	private string APP_UID = string.Empty;
	
	//get the current dev token for the environment
	public string DevToken() {
		// The token and URLs are chosen on every call, so a change in BuildSettings takes effect
		// immediately.
		if(BuildSettings.UseProductionServers()) {
			return PRODUCTION_DEV_TOKEN;
		}
		return STAGING_DEV_TOKEN;
	}
	
	//Leader board URL
	public string LeaderboardURL() {
		return R2URL() + "/api/v2/games/" + GAME_TOKEN;
	}
	
	//The URL for sending leaderboard details for a specific player
	public string LeaderboardPlayerURL() {
		return R2URL() + "/api/v2/players/" + PLAYER_TOKEN + "/games/" + GAME_TOKEN;
	}
	
	//The verification url for playing purchases
	public string PaymentsURL() {
		string playerToken = PlayerToken();
		// Tries the current token, then the last known leaderboard token, then the saved
		// PlayerPrefs value, then a fixed placeholder, so the URL never has an empty token.
		if(string.IsNullOrEmpty(playerToken)) {
			playerToken = LeaderboardData.Instance().LastKnownPlayerToken();
		}
		
		if(string.IsNullOrEmpty(playerToken) && PlayerPrefs.HasKey("PlayerToken")) {
			playerToken = PlayerPrefs.GetString("PlayerToken");
		}
		
		if(string.IsNullOrEmpty(playerToken)) {
			//default value for the moment
			playerToken = "DEFAULT_PLAYER_TOKEN";
		}
		return R2URL() + "/api/v2/players/" + playerToken + "/payment/verification/";
	}
	
	//the game analytics URL
	public string BiURL() {
		if(BuildSettings.UseProductionServers()) {
			return BI_PRODUCTION_URL;		
		}
		return BI_STAGING_URL;
	}
	
	//The URL for syncrinization with the server time
	public string TimeSyncURL() {
		return R2URL() + "/v1/sync/";	
	}
	
	//The URL for downloading the tweak files from the server.
	public string DownloadTweakFileURL() {
		return R2URL() +  "/v1/content/";	
	}
	
	//The URL used to see when the tweak file on the server was changed
	public string TweakFileVersionURL() {
		return R2URL() +  "/v1/content/version";	
	}
	
	public string InventoryPurchasedURL() {
		return R2URL() +  "/v1/inventory/purchase";		
	}
	
	public string InventoryConsumedURL() {
		return R2URL() +  "/v1/inventory/consume";	
	}
	
	//URL for accounts
	public string UserURL() {
		return R2URL() +  "/v1/user";		
	}
	
		//URL for the offerwall
	public string OfferURL() {
		return R2URL() +  "/v3/apps/" + GAME_TOKEN + "/users/" + Instance().AppUid() + "/offer_walls.json";

	}
	
	//URLS for accounts
	public string AccountCreateURL() {
		return R2URL() +  "/v3/rpc/account/create.json";		
	}
	
	public string AccountAuthenticateURL() {
		return R2URL() +  "/v3/rpc/account/authenticate.json";		
	}
	
	public string AccountResetPasswordURL() {
		return R2URL() +  "/v3/rpc/account/reset_password.json";		
	}
	
	public string AccountChangePasswordURL() {
		return R2URL() +  "/v3/rpc/account/change_password.json";		
	}
	
	//URLS for dump
	public string DumpSetURL() {
		return R2URL() +  "/v3/rpc/player/dump/set.json";	
	}
	
	public string DumpGetURL() {
		return R2URL() +  "/v3/rpc/player/dump/get.json";	
	}
	
	public string PublicKey() {
		return ZALTAVAN_GOOGLE_PLAY_PUBLIC_KEY;	
	}
		
	public void SetPlayerToken(string token) {
		// Null or empty tokens are ignored, so a token once set cannot be cleared through this
		// method.
		if(!string.IsNullOrEmpty(token)) {
			PLAYER_TOKEN = token;
		}
	}
	
	public string PlayerToken() {
		return PLAYER_TOKEN;	
	}
	
	public string GameToken() {
		return GAME_TOKEN;
	}
	
	//virtual currency server
	public string R2URL() {
		if(BuildSettings.UseProductionServers()) {
			return MAIN_PRODUCTION_URL;		
		}
		return MAIN_STAGING_URL;
	}
	
	public void SetAppUid(string app_uid) {
		if(!string.IsNullOrEmpty(app_uid)) {
			APP_UID = app_uid;
			PlayerPrefs.SetString("app_uid", APP_UID);
		}
	}
	
	public string AppUid() {
		// Loaded lazily from the saved value, or else from the device identifier. SetAppUid
		// persists that identifier, so later launches reuse it.
		if(string.IsNullOrEmpty(APP_UID)) {
			if(PlayerPrefs.HasKey("app_uid")) {
				APP_UID = PlayerPrefs.GetString("app_uid");	
			} else {
				SetAppUid(SystemInfo.deviceUniqueIdentifier);	
			}
		}
		
		return APP_UID;
	}
  
	//Send to Awake for asap settings config
	private void Awake() {
      // If more than one instance exists, the last one to wake wins.
      g_instance = this;
   	}

	public static R2Settings Instance() {
		return g_instance;
	}
}
