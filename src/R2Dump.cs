using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Cloud save client that uploads or downloads one content string per account token, one request at
/// a time.
/// </summary>
public class R2Dump : MonoBehaviour {
	//callback prototype for dump set/get callback function
	public delegate void DumpCallback(bool success, string message);
	
	//track the source as busy do we don't allow re-entrant requests
	private bool m_isBusy = false;
	
	public void UploadData(string accountToken, string content, DumpCallback callback) {
		if(!m_isBusy) {
			StartCoroutine(DoDumpWork(accountToken, content, true, callback));
		}
	}
	
	public void DownloadData(string accountToken, DumpCallback callback) {
		if(!m_isBusy) {
			StartCoroutine(DoDumpWork(accountToken, null, false, callback));
		}
	}
	
	private IEnumerator DoDumpWork(string accountToken, string content, bool upload, DumpCallback callback) {
		
		m_isBusy = true;
		
		//The account info table for the JSON request
		Hashtable accountTable = new Hashtable();
		accountTable.Add("token", accountToken);
		
		//The game info table for the JSON request
		Hashtable gameTable = new Hashtable();
		gameTable.Add("token", R2Settings.Instance().GameToken() );

		//The Master table for the JSON request
		Hashtable jsonTable = new Hashtable();
		jsonTable.Add("account", accountTable);
		jsonTable.Add("game", gameTable);
		
		// Only uploads carry "content", so a download signature covers just the account and game
		// tables.
		if(upload) jsonTable.Add("content", content );
		

		//sig the request
		string url = upload ? R2Settings.Instance().DumpSetURL() : R2Settings.Instance().DumpGetURL();
		// Added last, because the signature covers every other entry.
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
		
		// Cleared before any callback runs, so a callback can chain the next request.
		m_isBusy = false;

		// Error sending the request, handle it
		if( request.response == null ||  request.response.status != 200) {
			
			if( request.response == null) {
				Debug.Log("Error sending Dump request: null response from server");
			} else {
				Debug.Log("Error sending Dump request!  Status code: "+request.response.status + ", Response: " +request.response.Text);
			}
					
			callback(false, GetErrorMessage(request.response == null ? 0 : request.response.status));
		} else { //success
			
			//check the meta data for the request status
			Hashtable meta_table = GetHashFromResponseFast("meta", request.response.Text);
			if(meta_table != null) {
				int status = (int)((double)meta_table["status"]);
				
				if(status != 200) {
					callback(false, GetErrorMessage(status));
					yield break;
				}
			} 
			
			//the operation was valid either upload or download, handle response accordingly
			if(upload){
				callback(true, null);
			} else {
				//get the response table
				string new_content = GetStringFromResponseFast("response", "content", request.response.Text);
				if( !string.IsNullOrEmpty(new_content) ) {
					callback(true, new_content);
				} else {
					// An empty or missing content string is reported like status 500, which shows
					// "no backup found".
					callback(false, GetErrorMessage(500));
				}
			}
		}
	}
	
	
	//Get the correct message given the status code from the requests
	private string GetErrorMessage(int errorCode) {
		if(errorCode == 500) {
			return Localization.instance.Get("TEXT_Cloud_No_Backup_Found");	
		}
		
		//generic error
		return  Localization.instance.Get("TEXT_Cloud_Generic_Error");	
	}
	
	//!!! Optimisation call for this methodm assumes you know the table name and that there are no nested entries in it.
	private Hashtable GetHashFromResponseFast(string tableName, string response)
	{
		//Find the entry
		int tableIndex = response.IndexOf(tableName);
	
		//we have a match
		if(tableIndex > 0)
		{
			// Assumes the table holds no nested objects, because the data ends at the first '}'
			// after its '{'. For example, {"meta":{"status":200},...} yields {"status":200}. Index
			// 0 is excluded by the check above, since a JSON document starts with '{'.
			int start_index = response.IndexOf('{', tableIndex); 	//find the start of the data
			int stop_index = response.IndexOf('}', start_index + 1); 	// find the end of the data
		
			//copy the entry in to a substring				
			string json_entry = response.Substring(start_index, (stop_index - start_index) + 1);
			
			//extract the new hashtable
			return MiniJSON.JsonDecode(json_entry) as Hashtable;
		}
		
		//not found
		return null;
	}
	
	//Quick function to search the JSON response for the content and download it.
	private string GetStringFromResponseFast(string tableName, string fieldName, string response) {
	
		//search for the first table with the name
		int response_index = response.IndexOf(tableName);
		
		//did we find it ?
		if(response_index > 0) {
			//find the content entry within the response		
			int content_index = response.IndexOf(fieldName, response_index);	
			
			// IndexOf returns -1 when the field is absent, which fails this check.
			if(content_index >= response_index) {
				//find the start and end of the content string within the quotes
				int start_of_content = response.IndexOf('\"', content_index + fieldName.Length + 2);
				int end_of_content = response.IndexOf('\"', start_of_content + 1);
				
				//if found, copy the entry into the content hashtable
				if(start_of_content >= 0 && end_of_content >= 0) {
					return response.Substring(start_of_content + 1, end_of_content - start_of_content - 1);
				}
			}
		}
		//failed :(
		return null;
	}
}
