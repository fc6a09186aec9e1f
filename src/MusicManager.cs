using UnityEngine;

/// <summary>
/// Plays the music for where the player is and what is happening, cross-fading from one track
/// to the next. Screens and game modes report events (OnEnteredFrontEnd, OnHelicopterDropOff,
/// OnExtractionCalled ...); the in-game director moves between the low, mid and high intensity
/// tracks while IsInGame and not IsTransitioning. Short stingers (a purchase, payday, a gold
/// reward) play over the music, which dips under them. Volumes follow the player's music
/// setting. Kept across scene loads; a second one loaded later removes itself.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public enum eTrack
	{
		NONE,
		FRONT_END,
		PROFILE_SCREEN,
		RESOURCE_MANAGING,
		VIEWING_OUTBREAK,
		DOOMSDAY,
		HELICOPTER_DROP_OFF,
		IN_GAME_LOW,
		IN_GAME_MID,
		IN_GAME_HIGH,
		EXTRACTION,
		PLAYER_DEAD,
		MISSION_SUCCESS,
		MISSION_FAILED,
		NUM_TRACKS,
	}

	public enum eStinger
	{
		IAP,
		PAYDAY,
		RANDOM_GOLD_REWARD,
		NUM_STINGERS,
	}

	/// <summary>
	/// One clip for each eTrack, by index; a missing clip plays as silence.
	/// </summary>
	public AudioClip[] m_tracks = new AudioClip[(int)eTrack.NUM_TRACKS];
	/// <summary>
	/// One clip for each eStinger, by index.
	/// </summary>
	public AudioClip[] m_stingers = new AudioClip[(int)eStinger.NUM_STINGERS];
	public float m_crossFadeTime = 1.5f;
	/// <summary>
	/// How loud the music stays, as a fraction, while a stinger plays.
	/// </summary>
	public float m_stingerDuckLevel = 0.3f;

	private static MusicManager g_instance = null;

	private AudioSource[] m_sources = new AudioSource[2];
	private AudioSource m_stingerSource;
	/// <summary>
	/// Index into m_sources of the track playing or fading in.
	/// </summary>
	private int m_current = 0;
	private eTrack m_track = eTrack.NONE;
	/// <summary>
	/// 0 to 1: how far the fade from the other source to the current one has gone.
	/// </summary>
	private float m_fade = 1.0f;
	private float m_level = 1.0f;
	private float m_previousLevel = 1.0f;
	private float m_duck = 1.0f;
	private float m_lastRealTime;

	public static MusicManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		if (g_instance != null && g_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		g_instance = this;
		DontDestroyOnLoad(gameObject);

		for (int i = 0; i < m_sources.Length; ++i)
		{
			m_sources[i] = gameObject.AddComponent<AudioSource>();
			m_sources[i].playOnAwake = false;
			m_sources[i].loop = true;
			m_sources[i].volume = 0.0f;
		}
		m_stingerSource = gameObject.AddComponent<AudioSource>();
		m_stingerSource.playOnAwake = false;
		m_stingerSource.loop = false;

		m_lastRealTime = Time.realtimeSinceStartup;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public bool IsInGame()
	{
		return m_track == eTrack.HELICOPTER_DROP_OFF
			|| m_track == eTrack.IN_GAME_LOW
			|| m_track == eTrack.IN_GAME_MID
			|| m_track == eTrack.IN_GAME_HIGH;
	}

	/// <summary>
	/// True while one track is fading into another.
	/// </summary>
	public bool IsTransitioning()
	{
		return m_fade < 1.0f;
	}

	public void OnEnteredFrontEnd()			{ ChangeTrack(eTrack.FRONT_END, 1.0f); }
	public void OnEnteredProfileScreen()	{ ChangeTrack(eTrack.PROFILE_SCREEN, 1.0f); }
	public void OnResourceManaging()		{ ChangeTrack(eTrack.RESOURCE_MANAGING, 1.0f); }
	public void OnViewingOutbreak()			{ ChangeTrack(eTrack.VIEWING_OUTBREAK, 1.0f); }
	public void OnDoomsday()				{ ChangeTrack(eTrack.DOOMSDAY, 1.0f); }
	public void OnHelicopterDropOff()		{ ChangeTrack(eTrack.HELICOPTER_DROP_OFF, 1.0f); }
	public void OnExtractionCalled()		{ ChangeTrack(eTrack.EXTRACTION, 1.0f); }
	public void OnPlayerDead()				{ ChangeTrack(eTrack.PLAYER_DEAD, 1.0f); }
	public void OnSuccessfullMission()		{ ChangeTrack(eTrack.MISSION_SUCCESS, 1.0f); }
	public void OnFailedMission()			{ ChangeTrack(eTrack.MISSION_FAILED, 1.0f); }

	/// <summary>
	/// The intensity calls come every frame; level (0 to 1) is how loud the track plays.
	/// </summary>
	public void OnInGameLowIntenisty(float level)	{ ChangeTrack(eTrack.IN_GAME_LOW, level); }
	public void OnInGameMidIntenisty(float level)	{ ChangeTrack(eTrack.IN_GAME_MID, level); }
	public void OnInGameHighIntenisty(float level)	{ ChangeTrack(eTrack.IN_GAME_HIGH, level); }

	public void OnIAP()					{ PlayStinger(eStinger.IAP); }
	public void OnPayday()				{ PlayStinger(eStinger.PAYDAY); }
	public void OnRandomGoldReward()	{ PlayStinger(eStinger.RANDOM_GOLD_REWARD); }

	/// <summary>
	/// The same track only takes the new level; another track starts on the idle source and
	/// fades in while the current one fades out.
	/// </summary>
	private void ChangeTrack(eTrack track, float level)
	{
		level = Mathf.Clamp01(level);
		if (track == m_track)
		{
			m_level = level;
			return;
		}

		AudioSource previous = m_sources[m_current];
		// A fade still running is cut short: the outgoing source goes silent now.
		AudioSource idle = m_sources[1 - m_current];
		idle.Stop();

		// The very first track starts at full volume; after that every change is a fade.
		m_fade = (m_track != eTrack.NONE && m_crossFadeTime > 0.0f) ? 0.0f : 1.0f;
		m_current = 1 - m_current;
		m_previousLevel = m_level;
		m_level = level;
		m_track = track;

		AudioSource next = m_sources[m_current];
		next.clip = m_tracks[(int)track];
		next.loop = true;
		if (next.clip != null)
		{
			next.Play();
		}
		if (m_fade >= 1.0f)
		{
			previous.Stop();
		}
		ApplyVolumes();
	}

	private void PlayStinger(eStinger stinger)
	{
		AudioClip clip = m_stingers[(int)stinger];
		if (clip == null)
		{
			return;
		}
		m_stingerSource.Stop();
		m_stingerSource.clip = clip;
		m_stingerSource.Play();
		ApplyVolumes();
	}

	/// <summary>
	/// Fades run on real time, so music still changes while the game is paused.
	/// </summary>
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = Mathf.Clamp(now - m_lastRealTime, 0.0f, 0.1f);
		m_lastRealTime = now;

		if (m_fade < 1.0f)
		{
			m_fade = Mathf.Min(1.0f, m_fade + dt / m_crossFadeTime);
			if (m_fade >= 1.0f)
			{
				m_sources[1 - m_current].Stop();
			}
		}

		float duckTarget = m_stingerSource.isPlaying ? m_stingerDuckLevel : 1.0f;
		m_duck = Mathf.MoveTowards(m_duck, duckTarget, dt * 4.0f);

		ApplyVolumes();
	}

	private void ApplyVolumes()
	{
		float musicVolume = PlayerPreferences.Instance().m_musicVolume;
		m_sources[m_current].volume = m_level * m_fade * m_duck * musicVolume;
		m_sources[1 - m_current].volume = m_previousLevel * (1.0f - m_fade) * m_duck * musicVolume;
		m_stingerSource.volume = musicVolume;
	}
}
