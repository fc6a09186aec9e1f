using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's sound settings (0 to 1), which the pause menu sliders change and the audio
/// managers read every time they set a volume. They are kept in PlayerPrefs: read when this is
/// created, written when the application pauses or quits. Created on first use and kept across
/// scene loads.
/// </summary>
public class PlayerPreferences : MonoBehaviour
{
	private const string MUSIC_VOLUME_KEY = "MusicVolume";
	private const string SFX_VOLUME_KEY = "SFXVolume";

	public float m_musicVolume = 1.0f;
	public float m_sfxVolume = 1.0f;

	private static PlayerPreferences g_instance = null;

	public static PlayerPreferences Instance()
	{
		if (g_instance == null)
		{
			GameObject go = new GameObject("PlayerPreferences");
			DontDestroyOnLoad(go);
			go.AddComponent<PlayerPreferences>();
		}
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		m_musicVolume = LoadVolume(MUSIC_VOLUME_KEY, m_musicVolume);
		m_sfxVolume = LoadVolume(SFX_VOLUME_KEY, m_sfxVolume);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Save();
		}
	}

	void OnApplicationQuit()
	{
		Save();
	}

	private void Save()
	{
		PlayerPrefs.SetString(MUSIC_VOLUME_KEY, m_musicVolume.ToString("R", CultureInfo.InvariantCulture));
		PlayerPrefs.SetString(SFX_VOLUME_KEY, m_sfxVolume.ToString("R", CultureInfo.InvariantCulture));
	}

	private static float LoadVolume(string key, float defaultVolume)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return defaultVolume;
		}
		float volume;
		if (!float.TryParse(PlayerPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
		{
			return defaultVolume;
		}
		return Mathf.Clamp01(volume);
	}
}
