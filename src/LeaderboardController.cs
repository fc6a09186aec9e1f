/*
 * Talks to a leaderboard web service with JSON over HTTP. Init posts identity and name, stores the
 * returned token, sets State to READY and requests the player's local leaderboards. Write waits
 * for a server time sync, adds nonce, timestamp and signature, posts the event, and refreshes the
 * player's regions on success. Read fetches up to ten entries for a region or for the top-level
 * list. Every request goes through MakeRequest and the UpdateRequest coroutine. Parsed "player"
 * items become leaderboards in LeaderboardData, and "region" items and their sub-regions go to
 * WorldLocationData.
 */
using System;
using System.Collections;
using UnityEngine;

public class LeaderboardController : MonoBehaviour 
{
	public struct InitData
	{
		public string identity;
		public string name;
	};
	
	public struct WriteData
	{
		public string type;
		public string timeStamp;
		public string experience;
		public string war_points;
		public string latitude;
		public string longitude;
	};
	
	/// <summary>
	/// Success receives the raw response body; failure gets no detail of the cause.
	/// </summary>
	public delegate void RequestSuccessfullCallback(string responseText);
	public delegate void RequestFailedCallback();
	
	/// <summary>
	/// Starts UNINITIALISED; InitSuccess sets READY and InitFailure sets FAILED_TO_INITIALISE.
	/// </summary>
	public enum eState
	{
		UNINITIALISED,
		INITIALISING,
		READY,
		FAILED_TO_INITIALISE,
	}
	
	private eState m_state = eState.UNINITIALISED;
	public eState State
	{
		get
		{
			return m_state;
		}
	}

	private bool m_isBusy = false;
	public bool IsBusy
	{
		get
		{
			return m_isBusy;
		}
	}
		
	// identified successful
	void InitSuccess(string responseText)
	{
		// Decoding gives nested Hashtables, and ProcessResponseData searches every level of them
		// for the token key.
		Hashtable json = MiniJSON.JsonDecode(responseText) as Hashtable;
		// The token key is registered again, since a read or write may have cleared the table
		// meanwhile; a response with no token leaves it null.
		m_valuesToFind["token"] = null;
		ProcessResponseData(json);
		m_lastKnownPlayerToken = (string)m_valuesToFind["token"];
		
		// The token is stored in R2Settings, from which SyncTimeThenWrite later builds the events
		// URL.
		R2Settings.Instance().SetPlayerToken(m_lastKnownPlayerToken);
		RefreshPlayerRegions();
	
		// READY is set once the region refresh has been started, not when it completes.
		m_state = eState.READY;
	}

	void InitFailure()
	{
		m_state = eState.FAILED_TO_INITIALISE;
	}

	// reads
	void ReadPlayerLeaderboardsSuccess(string responseText)
	{
		// Null or empty bodies, such as a 204 response gives, are ignored.
		if (!string.IsNullOrEmpty(responseText))
		{
			Hashtable json = MiniJSON.JsonDecode(responseText) as Hashtable;
			// ReadLeaderboards returns one slot per response item, null for region items or items
			// without a kind, hence the null check below.
			ArrayList responses = FindResponseData(json);
			LeaderboardData.RegionLeaderboard[] leaderboards = ReadLeaderboards(responses);
			foreach (LeaderboardData.RegionLeaderboard leaderboard in leaderboards)
			{
				if (leaderboard != null)
				{
					LeaderboardData.Instance().AddPlayerLeaderboard(leaderboard);
				}
			}
		}
	}

	void ReadLeaderboardSuccess(string responseText)
	{
		if (!string.IsNullOrEmpty(responseText))
		{
			Hashtable json = MiniJSON.JsonDecode(responseText) as Hashtable;
			ArrayList responses = FindResponseData(json);
			LeaderboardData.RegionLeaderboard[] leaderboards = ReadLeaderboards(responses);
			
			foreach (LeaderboardData.RegionLeaderboard leaderboard in leaderboards)
			{
				if (leaderboard != null)
				{
					// Unlike the player read, results go to AddLeaderboard rather than
					// AddPlayerLeaderboard.
					LeaderboardData.Instance().AddLeaderboard(leaderboard);
				}
			}
		}
	}

	void ReadFailure()
	{
	}
	
	// public functions
	public void Init(InitData initData)
	{
		Hashtable jsonHashtable = new Hashtable();
		jsonHashtable.Add("identity", initData.identity);
		jsonHashtable.Add("name", initData.name);
		// Example: identity "a1" and name "x" give the body {"identity":"a1","name":"x"}, posted
		// to the /identify path.
		string jsonString = MiniJSON.JsonEncode(jsonHashtable);
		
		string url = R2Settings.Instance().LeaderboardURL() + "/identify";
		
		// Clearing and then adding only "token" makes ProcessResponseData capture just that key
		// from the reply.
		m_valuesToFind.Clear();
		m_valuesToFind.Add("token", null);
		MakeRequest(url, jsonString, InitSuccess, InitFailure);
	}

	public void Write(WriteData writeData)
	{
		// Builds
		// {"type","timestamp","location":{"latitude","longitude"},"data":{"experience","war_points"}},
		// with every value kept as the string given.
		Hashtable jsonTable = new Hashtable();
		Hashtable locationTable = new Hashtable();
		Hashtable dataTable = new Hashtable();
		jsonTable.Add("type", writeData.type);
		jsonTable.Add("timestamp", writeData.timeStamp);
		dataTable.Add("experience", writeData.experience);
		dataTable.Add("war_points", writeData.war_points);
		locationTable.Add("latitude", writeData.latitude);
		locationTable.Add("longitude", writeData.longitude);
		jsonTable.Add("location", locationTable);
		jsonTable.Add("data", dataTable);
		
		// Write's reply is not searched for values, so the lookup keys are cleared.
		m_valuesToFind.Clear();
		
		StartCoroutine(SyncTimeThenWrite(jsonTable));

	}

	IEnumerator SyncTimeThenWrite(Hashtable jsonTable)
	{
		// need server time to calculate sig
		R2TimeSync.Instance().SyncTimeWithServer();

		// Polls each frame until the sync is no longer busy; a sync that failed is not told apart
		// here.
		while (R2TimeSync.Instance().IsBusy())
		{
			yield return 0;
		}

		jsonTable.Add("nonce", Nonce.GetNonce());
		jsonTable.Add("ts_sent", R2TimeSync.Instance().GetServerTimeInSeconds());
		// GetSig sees the table after nonce and ts_sent are added but before sig itself is, so the
		// signature covers the first two and not itself.
		jsonTable.Add("sig", R2Signature.GetSig(jsonTable));

		// Uses the token held by R2Settings, which InitSuccess sets.
		string url = R2Settings.Instance().LeaderboardURL() + "/players/" + R2Settings.Instance().PlayerToken() + "/events";
		string jsonString = MiniJSON.JsonEncode(jsonTable);
		MakeRequest(url, jsonString, WriteSuccess, WriteFailure);
	}

	void WriteSuccess(string responseText)
	{
		RefreshPlayerRegions();
	}

	void WriteFailure()
	{
	}

	public void RefreshPlayerRegions()
	{
		// GET with type=war_points and no limit, answered by ReadPlayerLeaderboardsSuccess.
		string url = R2Settings.Instance().LeaderboardPlayerURL() + "/local_leaderboards/?type=war_points";
			
		MakeRequest(url, null, ReadPlayerLeaderboardsSuccess, ReadFailure);
	}

	public void Read(RegionData region)
	{
		m_valuesToFind.Clear();
		
		string url = string.Empty;
		// A region puts its id in the path, while null asks for the list with no region id; both
		// ask for at most 10 entries ranked by war points.
		if (region != null)
		{
			url = R2Settings.Instance().LeaderboardURL() + "/local_leaderboards/" + region.m_id + "/?type=war_points&limit=10";
		}
		else
		{
			url = R2Settings.Instance().LeaderboardURL() + "/local_leaderboards/?type=war_points&limit=10";
		}
		
		MakeRequest(url, null, ReadLeaderboardSuccess, ReadFailure);
	}

	// Implementation
	private string m_lastKnownPlayerToken = string.Empty;
	private Hashtable m_valuesToFind = new Hashtable();

	void MakeRequest(string url, string postData, RequestSuccessfullCallback successCallback, RequestFailedCallback failedCallback)
	{
		// Null postData makes UpdateRequest send a GET; otherwise the JSON is turned into bytes
		// and sent as a POST.
		byte[] data = null;
		if (postData != null)
		{
			data = HttpUtils.GetJsonBytes(postData);
		}
		
		Hashtable header = new Hashtable();
		// Every request carries the developer token from R2Settings plus JSON content headers.
		header.Add("X-R2-Developer", R2Settings.Instance().DevToken());
		header.Add("Content-Type", "application/json; charset=UTF-8");
		header.Add("Accept", "application/json");
		header.Add("Accept-Language", "en-gb,en;q=0.5");
		header.Add("Accept-Encoding", "gzip, deflate");
		header.Add("Connection", "keep-alive");
		header.Add("Pragma", "no-cache");
		header.Add("Cache-Control", "no-cache");
		header.Add("Referer", "http://redrobotlabs.github.com/r2dev/");
		header.Add("Origin", "http://redrobotlabs.github.com");
		
		// Runs as a coroutine on this component, so callbacks fire on a later frame and several
		// requests can be in flight at once.
		StartCoroutine(UpdateRequest(url, data, header, successCallback, failedCallback));
	}

	IEnumerator UpdateRequest(string url, byte[] postData, Hashtable header, RequestSuccessfullCallback successCallback, RequestFailedCallback failedCallback)
	{
		m_isBusy = true;
		HTTP.Request request = null;
		// POST is used only when there is a body; the header check does not affect which method is
		// chosen for a non-null header.
		if (header != null && postData != null)
		{
			request = new HTTP.Request("POST", url, postData);
		}
		else
		{
			request = new HTTP.Request("GET", url);
		}
		
		foreach (string key in header.Keys)
		{
			request.AddHeader(key, header[key] as string);
		}

		request.Send();
		
        // Polls once per frame until the request completes.
        while(!request.isDone)
        {
            yield return 0;
        }

        // A response that is null calls the failure callback. IsBusy only reflects the most recent
        // request to finish.
        m_isBusy = false;
		
        if (request.response != null)
        {
            // Both 200 and 204 count as success; any other status, or no response at all, calls
            // the failure callback.
            if (request.response.status == 200 || request.response.status == 204)
            {
				if (successCallback != null)
				{
					successCallback(request.response.Text);
				}
            }
			else
			{
                if (failedCallback != null)
				{
					failedCallback();
				}
            }
        }
        else
        {
            if (failedCallback != null)
            {
                failedCallback();
            }
        }
	}

	/// <summary>
	/// Recurses into every nested Hashtable and overwrites any other value whose key is already in
	/// m_valuesToFind; for example, {"player":{"token":"t1"}} sets "token" to "t1". Arrays are not
	/// searched, and if a key appears at several depths, the last one visited in Hashtable order
	/// wins.
	/// </summary>
	void ProcessResponseData(Hashtable data)
	{
		foreach (object key in data.Keys)
		{
			object val = data[key];
			
			string strKey = key as string;
			Hashtable htVal = val as Hashtable;
			if (htVal != null)
			{
				ProcessResponseData(htVal);
				continue;
			}

			if (m_valuesToFind.ContainsKey(strKey))
			{
				m_valuesToFind[strKey] = val;
			}
		}
	}

	/// <summary>
	/// Only the top level is checked; the result is null when "response" is missing or is not an
	/// array.
	/// </summary>
	ArrayList FindResponseData(Hashtable data)
	{
		foreach (object key in data.Keys)
		{
			object val = data[key];

			string strKey = key as string;
			if (strKey == "response")
			{
				ArrayList arr = val as ArrayList;
				if (arr != null)
				{
					return arr;
				}
			}
		}
		return null;
	}

	LeaderboardData.RegionLeaderboard[] ReadLeaderboards(ArrayList al)
	{
		// The result has the input's length, and slot i is filled only when item i has kind
		// "player". For example, [player, region, player] gives [lb, null, lb], with the region
		// stored in world data as a side effect.
		LeaderboardData.RegionLeaderboard[] leaderboards = new LeaderboardData.RegionLeaderboard[al.Count];
		for (int i = 0; i < al.Count; ++i)
		{
			Hashtable kindContainer = al[i] as Hashtable;
			if (kindContainer.ContainsKey("kind"))
			{
				string kind = kindContainer["kind"] as string;

				if (kind == "player")
				{
					// sub leaderborads
					leaderboards[i] = ReadLeaderboard(al[i] as Hashtable);
				}
				else if (kind == "region")
				{
					ReadRegion(al[i] as Hashtable);
				}
			}
		}
		
		return leaderboards;
	}

	LeaderboardData.RegionLeaderboard ReadLeaderboard(Hashtable ht)
	{
		LeaderboardData.RegionLeaderboard leaderboard = new LeaderboardData.RegionLeaderboard();

		foreach (object key in ht.Keys)
		{
			object val = ht[key];
			
			string strKey = key as string;
			if (strKey == "name")
			{
				leaderboard.m_name = val as string;
			}
			else if (strKey == "token")
			{
				// Here the token is converted to an int id; units other than "war_points" give
				// UNKNOWN.
				leaderboard.m_id = Convert.ToInt32(val);
			}
			else if (strKey == "description")
			{
				leaderboard.m_desc = val as string;
			}
			else if (strKey == "units")
			{
				string unitString = val as string;
				if (unitString == "war_points")
				{
					leaderboard.m_scoreType = LeaderboardData.RegionLeaderboard.eScoreType.WAR_POINTS;
				}
				else
				{
					leaderboard.m_scoreType = LeaderboardData.RegionLeaderboard.eScoreType.UNKNOWN;
				}
			}
			else if (strKey == "entries")
			{
				ReadEntries(val as Hashtable, leaderboard);
			}
			else if (strKey == "player")
			{
				leaderboard.m_playerScore = ReadEntry(val as Hashtable);
				// we dont do any marketing checks for reading the l/b as you should be able to read the leaderboard even if you are marketing testing points on another username.
				if(PlayerData15.Instance() != null)
				{
					// The player's own score is pushed to PlayerData15 whenever that instance
					// exists.
					PlayerData15.Instance().PointsSyncedFromServer(leaderboard.m_playerScore.GetScore());
				}
			}
		}

		return leaderboard;
	}

	void ReadEntries(Hashtable ht, LeaderboardData.RegionLeaderboard lb)
	{
		double total = 0;
		ArrayList data = null;
		foreach (object key in ht.Keys)
		{
			object val = ht[key];
			string strKey = key as string;
			
			if (strKey == "total")
			{
				// JSON numbers decode as double, so total is read as one.
				total = (double)val;
			}
			else if (strKey == "data")
			{
				data = val as ArrayList;
			}
		}
		
		if (data.Count > 0)
		{
			// The count is clamped to between 0 and data.Count: a total of 25 with 10 items reads
			// 10, and a total of 3 reads 3. Empty data leaves m_scores unchanged.
			int iTotal = Math.Max(0, Math.Min(Convert.ToInt32(total), data.Count));
			lb.m_scores = new System.Collections.Generic.List<LeaderboardData.Score>(iTotal);
			for (int i = 0; i < iTotal; ++i)
			{
				lb.m_scores.Add(ReadEntry(data[i] as Hashtable));
			}
		}
	}

	LeaderboardData.Score ReadEntry(Hashtable ht)
	{
		bool revealLocation = true;
		
		// Missing fields keep these defaults: score and rank -1, uid "0", name "unknown", and
		// coordinates 0.
		int score = -1;
		int rank = -1;
		string localPlayerUid = "0";
		string playerName = "unknown";
		float longitude = 0.0f;
		float latitude = 0.0f;
		
		foreach (object key in ht.Keys)
		{
			object val = ht[key];
			string strKey = key as string;
			
			if (strKey == "score")
			{
				score = (int)((double)val);
			}
			else if (strKey == "ordinal")
			{
				// The ordinal is 1-based and rank is 0-based, so ordinal 1 gives rank 0.
				rank = (int)((double)val) - 1;
			}
			else if (strKey == "name")
			{
				playerName = val as string;
			}
			else if (strKey == "token")
			{
				localPlayerUid = val as string;
			}
			else if (strKey == "lon")
			{
				// A lon or lat that is present but null or empty hides the location; a missing key
				// leaves revealLocation true with that coordinate at 0.
				if (val != null)
				{
					string svl = val as string;
					if (!string.IsNullOrEmpty(svl))
					{
						longitude = float.Parse(svl, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						revealLocation = false;
					}
				}
				else
				{
					revealLocation = false;
				}
			}
			else if (strKey == "lat")
			{
				if (val != null)
				{
					string svl = val as string;
					if (!string.IsNullOrEmpty(svl))
					{
						latitude = float.Parse(svl, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						revealLocation = false;
					}
				}
				else
				{
					revealLocation = false;
				}
			}
		}

		return new LeaderboardData.Score(localPlayerUid, playerName, rank, score, longitude, latitude, revealLocation);
	}

	void ReadRegion(Hashtable ht)
	{
		if (ht.ContainsKey("name") && ht.ContainsKey("token"))
		{
			string name = ht["name"] as string;
			int id = Convert.ToInt32(ht["token"]);
			if (ht.ContainsKey("lat") && ht.ContainsKey("lon"))
			{
				// Null coordinates add the region at the fixed point 50, 0. Top-level regions pass
				// -1 as the last argument, where sub-regions pass their parent id.
				if(ht["lat"] == null || ht["lon"] == null)
				{
					WorldLocationData.Instance().AddRegion(id, name, 50,0f, -1);
				}
				else
				{
					float latitude = float.Parse(ht["lat"] as string, System.Globalization.CultureInfo.InvariantCulture);
					float longitude = float.Parse(ht["lon"] as string, System.Globalization.CultureInfo.InvariantCulture);
					WorldLocationData.Instance().AddRegion(id, name, latitude, longitude, -1);
				}
			}
			
			// Sub-regions are read even when the region itself had no lat and lon keys and so was
			// not added.
			if (ht.ContainsKey("entries"))
			{
				ReadSubRegions(id, ht["entries"] as Hashtable);
			}
		}
	}
	
	void ReadSubRegions(int parentId, Hashtable ht)
	{
		int total = 0;
		ArrayList data = null;
		foreach (object key in ht.Keys)
		{
			object val = ht[key];
			string strKey = key as string;
			
			if (strKey == "total")
			{
				total = Convert.ToInt32((double)val);
			}
			else if (strKey == "data")
			{
				data = val as ArrayList;
			}
		}

		// Reads the smaller of total and the data length, or nothing without data; a total of 5
		// with 3 items reads 3.
		int count = (data != null) ? Math.Min(total, data.Count) : 0;
		for (int i = 0; i < count; ++i)
		{
			ReadSubRegion(parentId, data[i] as Hashtable);
		}
	}

	void ReadSubRegion(int parentId, Hashtable ht)
	{
		string name = string.Empty;
		int regionId = -1;
		float latitude = 0f;
		float longitude = 0f;

		foreach (object key in ht.Keys)
		{
			object val = ht[key];
			string strKey = key as string;
			
			if (strKey == "name")
			{
				name = val as string;
			}
			else if (strKey == "token")
			{
				// Unlike ReadLeaderboard, this token is parsed from a string. Score and ordinal
				// are ignored, and a missing or empty lat or lon stays 0.
				regionId = int.Parse((val as string));
			}
			
			else if (strKey == "score")
			{
			}
			
			else if (strKey == "ordinal")
			{
			}
			
			else if (strKey == "lon")
			{
				if (val != null)
				{
					string svl = val as string;
					if (!string.IsNullOrEmpty(svl))
					{
						longitude = float.Parse(svl, System.Globalization.CultureInfo.InvariantCulture);
					}
					
				}
				
			}
			
			else if (strKey == "lat")
			{
				if (val != null)
				{
					string svl = val as string;
					if (!string.IsNullOrEmpty(svl))
					{
						latitude = float.Parse(svl, System.Globalization.CultureInfo.InvariantCulture);
					}
				}
			}
		}
		
		WorldLocationData.Instance().AddRegion(regionId, name, latitude, longitude, parentId);
	}
	
	#region public_read_only_access
	/// <summary>
	/// Empty until InitSuccess stores a token.
	/// </summary>
	public string LastKnownPlayerToken()
	{
		return m_lastKnownPlayerToken;
	}
	#endregion
}
