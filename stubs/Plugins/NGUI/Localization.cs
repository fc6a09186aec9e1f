// Stand-in for NGUI's Localization (third-party UI library)
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The string tables. A language is the TextAsset of that name loaded through Resources, one
/// "Key = Value" a line (blank lines and lines starting with // are skipped, \n in a value is a line
/// break). Get gives the current language's value for a key, or the key itself when it has none.
/// Setting currentLanguage, even to the same one, reloads it, remembers it in PlayerPrefs
/// ("Language") and sends OnLocalize(this) to every object in the scene.
/// </summary>
public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public string startingLanguage = "English";

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	/// <summary>The scene's Localization; one is made (and kept across scenes) when there is none.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					Object.DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			mDictionary.Clear();
			mLanguage = value;
			if (string.IsNullOrEmpty(value)) return;
			TextAsset asset = Resources.Load(value) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("Localization: no language file for " + value);
			}
			else
			{
				Load(asset.text);
			}
			PlayerPrefs.SetString("Language", value);
			Broadcast();
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
		else if (mInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	public string Get(string key)
	{
		string value;
		return (key != null && mDictionary.TryGetValue(key, out value)) ? value : key;
	}

	void Load(string text)
	{
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			mDictionary[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	void Broadcast()
	{
		foreach (Object o in Object.FindObjectsOfType(typeof(Transform)))
		{
			Transform t = o as Transform;
			if (t != null && t.parent == null)
			{
				t.gameObject.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
