using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Server inventory purchase and consume requests
public class R2Inventory : MonoBehaviour {
	//callback prototype for new chip amounts for the player
	public delegate void InventoryCallback(bool success, Hashtable balances);
	
	//track the source as busy do we don't allow re-entrant requests
	private bool m_isBusy = false;
	
	//are we in progress
	public bool IsBusy() {
		return m_isBusy;
	}
	
	//make a new inventory purchase
	public bool Purchase(string item, int amount, string currency, float price, bool realMoney, InventoryCallback callback) {
		if(m_isBusy) {
			return false;
		}
		
		//track the balances
		Hashtable invHash = new Hashtable();
		invHash.Add(item, amount);
		
		//track the costs
		Hashtable cost = new Hashtable();
		// Formats to at most two decimals with no trailing zeros, so 2.5 becomes "2.5", 3.0
		// becomes "3" and 0.999 becomes "1".
		cost.Add(currency, price.ToString("0.##")); //2d.p
		
		Hashtable table = new Hashtable();
		table.Add("purchase", invHash );
		table.Add("cost", cost);
		
		//set the validation flag for real money purchases
		if(realMoney) {
			table.Add("validate", false);
		}
		
		//start post
		StartCoroutine(do_upload(R2Settings.Instance().InventoryPurchasedURL(), table, callback));
		
		return true;
	}
	
	//use some cash balance
	public bool Consume(string item, int amount, InventoryCallback callback) {
		if(m_isBusy) {
			return false;
		}
		
		// Zero or negative amounts are refused without sending a request.
		if(amount < 1) {
			return false;
		}
		
		//track the balances
		Hashtable invHash = new Hashtable();
		invHash.Add(item, amount);
		
		Hashtable table = new Hashtable();
		table.Add("consume", invHash );
		
		//its always false for cash balances
		table.Add("validate", false);
		
		//start post
		StartCoroutine(do_upload(R2Settings.Instance().InventoryConsumedURL(), table, callback));
		
		return true;
	}
	
	//coroutine to send the request
	private IEnumerator do_upload(string hostURL, Hashtable parameters, InventoryCallback callback) {
		// Set before the time sync, so IsBusy reports true through both waits.
		m_isBusy = true;
		
		//syncronize the time before sending a processed purchase
		R2TimeSync.Instance().SyncTimeWithServer();
		while(R2TimeSync.Instance().IsBusy()) {
			yield return 0;	
		}
		
		//Build the quest parameters
		parameters.Add("app_token", R2Settings.Instance().GameToken());
		parameters.Add("app_uid",  R2Settings.Instance().AppUid() );
		parameters.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSecondsUnsafe()));
		parameters.Add("nonce", Nonce.GetNonce());
		parameters.Add("ts_sent", R2TimeSync.Instance().GetServerTimeInSeconds() );
		// Signed last, so every field added above is part of the signature.
		parameters.Add("sig", R2Signature.GetSig(parameters));

		// Convert to byte steam JSON body
		byte[] postDataBytes = HttpUtils.GetJsonBytes(parameters);
		
		HTTP.Request request = new HTTP.Request("POST", hostURL, postDataBytes);
		request.AddHeader("X-OBRANOR-Developer", R2Settings.Instance().DevToken());
		request.AddHeader("Content-Type", "application/json");
		request.AddHeader("Accept", "*/*");
		request.Send();
		while(!request.isDone) {
			yield return 0;
		}
		
		m_isBusy = false;

		//fail
		if( request.response == null ||  request.response.status != 200) {
			// Failures pass null balances, so callers should read balances only when success is
			// true.
			callback(false, null);
		} else { //success
			Hashtable meta_table = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
			if(meta_table != null) {
				int status = (int)((double)meta_table["status"]);
				if(status != 200) {
					callback(false, null);
					yield break;	
				}
			} 
			
			//did we find it stored on the server ?
			Hashtable response_table = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
			
			if(response_table != null) { 
				// Even on success the balances are null if the response has no "inventory" table.
				callback(true, response_table["inventory"] as Hashtable);
			} else {
				callback(false, null);	
			}
		}
	}
}
