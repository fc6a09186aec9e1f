using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Client for the account RPCs. Only one request runs at a time per component, so callers must wait
/// for the callback before starting another.
/// </summary>
public class R2Account : MonoBehaviour {
	//callback prototype for the account operation callback function
	public delegate void AccountCallback(bool success, string message);
	private enum eAccountOperation {CREATE, LOGIN, RESET_PASSWORD, CHANGE_PASSWORD,};
	
	//track the source as busy do we don't allow re-entrant requests
	private bool m_isBusy = false;
	
	//function to create a new account
	public void Create(string email, string password, AccountCallback callback) {
		// A busy call is dropped silently here and in Authenticate, and its callback never runs.
		// ResetPassword and ChangePassword report the same case by returning false.
		if(!m_isBusy) {
			StartCoroutine(DoAccountWork(CreateAccountTable(email, password), eAccountOperation.CREATE, callback));
		}
	}
	//function to login to an existing account
	public void Authenticate(string email, string password, AccountCallback callback) {
		if(!m_isBusy) {
			StartCoroutine(DoAccountWork(CreateAccountTable(email, password), eAccountOperation.LOGIN, callback));
		}	
	}
	//function to request a password reset
	public bool ResetPassword(string email, AccountCallback callback) {
		if(!m_isBusy) {
			StartCoroutine(DoAccountWork(CreateAccountTable(email), eAccountOperation.RESET_PASSWORD, callback));	
			return true;
		}
		return false;
	}
	//function to change the account password
	public bool ChangePassword(string email, string oldPassword, string newPassword, AccountCallback callback) {
		if(!m_isBusy) {
			StartCoroutine(DoAccountWork(CreateAccountTable(email, oldPassword, newPassword), eAccountOperation.CHANGE_PASSWORD, callback));	
			return true;
		}
		return false;
	}
	
	private IEnumerator DoAccountWork(Hashtable accountTable, eAccountOperation operation, AccountCallback callback) {
		
		// StartCoroutine runs this body synchronously up to the first yield, so the flag is
		// already set when the public method returns.
		m_isBusy = true;
		
		//The game info table for the JSON request
		Hashtable gameTable = new Hashtable();
		gameTable.Add("token", R2Settings.Instance().GameToken() );

		//The Master table for the JSON request
		Hashtable jsonTable = new Hashtable();
		jsonTable.Add("account", accountTable);
		jsonTable.Add("game", gameTable);

		//sig the request
		string url = GetURL(operation);
		// The signature covers the table as it is before "sig" is added, so this must stay the
		// last entry inserted.
		jsonTable.Add("sig", R2Signature.GetSigV3(url, jsonTable));

		// Convert to byte steam JSON body
		byte[] post_data = HttpUtils.GetJsonBytes(jsonTable);

		// Send the request
		HTTP.Request request = new HTTP.Request("POST", url, post_data);
		request.AddHeader("X-OBRANOR-Developer", R2Settings.Instance().DevToken());
		request.AddHeader("Content-Type", "application/json; charset=UTF-8");
		request.AddHeader("Accept", "application/json");
		request.Send();
		while(!request.isDone) {
			yield return 0;
		}
		
		// Cleared before any callback runs, so a callback may start the next account request.
		m_isBusy = false;

		//error, invalid details
		if( request.response == null ||  request.response.status != 200) {
			
			if( request.response == null) {
				Debug.Log("Error sending Account request: null response from server");
			} else {
				Debug.Log("Error sending Account request!  Status code: "+request.response.status + ", Response: " +request.response.Text);
			}
			
			// Status 0 means there was no response, and it maps to the generic error.
			callback(false, GetAccountError(request.response == null ? 0 : request.response.status, operation) );
		} else { //success
			
			//check the meta data for the request status
			Hashtable meta_table = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
			if(meta_table != null) {
				// Unboxing needs the exact boxed type. The JSON number arrives as a double, so it
				// is cast to double before int.
				int status = (int)((double)meta_table["status"]);
				if(status != 200) {
					callback(false, GetAccountError(status, operation) );
					yield break;
				}
			} 
			
			//get the response table
			Hashtable response_table = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
			if(response_table != null) { 
				//the create or login succeded
				if(operation == eAccountOperation.CREATE || operation == eAccountOperation.LOGIN) {	
					Hashtable account_table = response_table["account"] as Hashtable;
					if(account_table != null) {
						callback(true, account_table["token"] as string);
						yield break;	
					}
				} else { //reset or change password succeded
					if(response_table.ContainsKey("result")) {
						// Only these exact result strings count as success. Any other value falls
						// through to the generic failure below.
						if(operation == eAccountOperation.RESET_PASSWORD && response_table["result"] as string == "sent") {
							callback(true, null);
							yield break;
						} else if(operation == eAccountOperation.CHANGE_PASSWORD && response_table["result"] as string == "changed") {
							callback(true, null);
							yield break;
						}
					}
				}
			}
			//failed to get a vaild token for some reason
			callback(false, GetAccountError(0, operation) );	
	
		}
	}
	
	//get the message for the account operation based on error code and operation type
	private string GetAccountError(int errorCode, eAccountOperation operation) {
		// For example, 403 on create shows "email taken", 401 on reset shows "invalid email", and
		// 401 on login shows "email not found".
		if(errorCode == 422 || errorCode == 403) {
			return Localization.instance.Get("TEXT_Cloud_Email_Taken");	
		} else if(errorCode == 500 || errorCode == 401) {
			//invalid email for the reset password
			if(operation == eAccountOperation.RESET_PASSWORD) {
				return Localization.instance.Get("TEXT_Cloud_Invalid_Email");	
			} else {
				//invalid email for auth or create account
				return Localization.instance.Get("TEXT_Cloud_Email_Not_Found");	
			}
		} else {
			//generic error
			return Localization.instance.Get("TEXT_Cloud_Generic_Error");	
		}
	}
	
	//get the correct URL for the Account operation
	private string GetURL(eAccountOperation operation) {
		if(operation == eAccountOperation.CREATE) {
			return R2Settings.Instance().AccountCreateURL();	
		}else if (operation == eAccountOperation.LOGIN) {
			return R2Settings.Instance().AccountAuthenticateURL();	
		} else if (operation == eAccountOperation.RESET_PASSWORD) {
			return R2Settings.Instance().AccountResetPasswordURL();	
		} else {
			return R2Settings.Instance().AccountChangePasswordURL();	
		}
	}
	
	//make a hashtable with the account details, leaving out the empty ones
	private Hashtable CreateAccountTable(string email, string password = null, string newPassword = null) {
		// Null or empty passwords are left out entirely, so a reset request carries only "email".
		Hashtable accountTable = new Hashtable();
		accountTable.Add("email", email);
		if(!string.IsNullOrEmpty(password)) accountTable.Add("password", password); 
		if(!string.IsNullOrEmpty(newPassword)) accountTable.Add("new_password", newPassword); 
		return accountTable;
	}
}
