/*
 * Plays in-game sound effects through a pool of four audio sources that all one-shot clips share,
 * plus three dedicated sources for the blender movement, drone and sentry sounds. Gameplay code
 * calls the event methods, which route through PlayClip to GetFreeSource. When every pooled source
 * is busy, GetFreeSource stops and reuses the one furthest through its clip, sparing high-priority
 * sounds unless the new sound is also high priority. A pooled source's volume is the clip's base
 * volume times the mix level times the player's SFX preference. Each frame, Update reapplies the
 * mix when that preference changes and runs the blender, reload, drone and sentry logic, which
 * depends on other code reporting distances and shots.
 */
using UnityEngine;

// Handles mixing sounds in the game.
internal class AudioManager : MonoBehaviour
{
    public AudioSource m_ambient;
    /// <summary>
    /// Base volume for m_ambient before SetMix applies the mix level and the SFX preference.
    /// </summary>
    public float m_ambientVolume = 0.35f;

    // SFX clips for in game.
    public SFXClip m_ammoPickup;
    public SFXClip m_healthPickup;
    public SFXClip m_intelPickup;

    public SFXClip m_zombieAttack;
    public SFXClip m_bullAttack;
    public SFXClip m_bombAttack;
    public SFXClip m_soldierAttack;
    public SFXClip m_blenderAttack;
    public SFXClip m_blenderMovement;
    public SFXClip m_droneMovement;

    public SFXClip[] m_playerMelee;

    public AudioClip m_manualReload;
    public AudioClip m_autoReload;

    public SFXClip m_doorOpen;
    public SFXClip m_doorClose;

    public SFXClip m_confirm;
    public SFXClip m_cancel;
    public SFXClip m_upgradeSelected;
    public SFXClip m_specialWeaponDrop;
    public SFXClip m_invalidSpecialWeaponDrop;

    public SFXClip m_sentryFiring;
    public SFXClip m_sentryEnd;
    private AudioSource m_sentrySource;
    /// <summary>
    /// Squared radius of 10 units within which the nearest reported blender starts its movement
    /// sound.
    /// </summary>
    private const float MAX_BLENDER_DIST_SQ = 100.0f;
    private AudioSource m_blenderMovementSource;
    private AudioSource m_droneSource;
    /// <summary>
    /// Seconds left before reload clips are cut off. The reload methods set it and UpdateReloading
    /// counts it down; zero or less means no countdown is running.
    /// </summary>
    private float m_currentReloadTime = 0.0f;
    /// <summary>
    /// Starts far in the past so the sentry logic stays idle until the first SetSentryFiring call.
    /// </summary>
    private float m_lastSentryGunFireTime = -1000.0f;

    // Singleton type instance
    static AudioManager g_instance = null;
    /// <summary>
    /// Returns the instance set by the most recent Awake, or null before any Awake has run.
    /// </summary>
    public static AudioManager Instance()
    {
        return g_instance;
    }

    // Data for sources, so we can restore volume quickly
    private class SourceData
    {
        /// <summary>
        /// Volume the clip was started with, kept so SetMix can rescale it when the mix or
        /// preference changes without losing the base value.
        /// </summary>
        public float m_originalVolume = 0.0f;  
        public AudioSource m_source = null;
        /// <summary>
        /// Priority of the clip last played on this source. High-priority sources are only taken
        /// over by another high-priority request.
        /// </summary>
        public bool m_highPriority;
    }

    // Sources that can be muted for interface stuff.
    private SourceData[] m_sources = new SourceData[4];

    // Volume level to use across a variety of sources.
    private float m_sfxMixLevel = 1.0f;
    /// <summary>
    /// Time of the last played sound for each enemy type, used by the attack methods to throttle
    /// repeats.
    /// </summary>
    float m_timeOfLastZombieAttack = -10.0f;
    float m_timeOfLastBullAttack = -10.0f;
    float m_timeOfLastBombAttack = -10.0f;
    float m_timeOfLastSoldierAttack = -10.0f;
    float m_timeOfLastBlenderAttack = -10.0f;

    void Awake()
    {
        // A later instance replaces an earlier one as the singleton.
        g_instance = this;

        // Create the sources.
        for (int i = 0; i < m_sources.Length; ++i)
        {
            m_sources[i] = new SourceData();
            m_sources[i].m_source = gameObject.AddComponent<AudioSource>();
            m_sources[i].m_originalVolume = 0.0f;
        }

        // Pre-create some constant sources as well.
        m_blenderMovementSource = CreateSource(m_blenderMovement.m_clip, false);
        m_droneSource = CreateSource(m_droneMovement.m_clip, true);
        m_sentrySource = CreateSource(m_sentryFiring.m_clip, true);
    }

    AudioSource CreateSource(AudioClip clip, bool looping)
    {
       AudioSource source = gameObject.AddComponent<AudioSource>();
       source.playOnAwake = false;
       source.loop = looping;
       source.clip = clip;
       return source;
    }

    public void PlayClip(SFXClip[] clips)
    {
        // Random.Range with integer bounds excludes the upper bound, so every index in the array
        // has an equal chance.
        int index = Random.Range(0, clips.Length );
        PlayClip(clips[index]);
    }

    /// <summary>
    /// Returns the first idle pooled source if there is one; otherwise it picks one to interrupt. A
    /// low-priority request only considers low-priority sources and gets null when all four hold
    /// high-priority clips, so its sound is dropped. A high-priority request in that case falls
    /// back to considering every source.
    /// </summary>
    SourceData GetFreeSource(bool isHighPriority)
    {
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (!m_sources[i].m_source.isPlaying)
            {
                return m_sources[i];
            }
        }

        SourceData bestSoFar = FindBestClipToKill(false);
        if (isHighPriority)
        {
            if (bestSoFar == null)
            {
                return FindBestClipToKill(true);
            }
            return bestSoFar;
        }

        return bestSoFar;
    }

    /// <summary>
    /// Chooses the source that has played the largest fraction of its clip. For example, 1.5 s into
    /// a 2 s clip (0.75) wins over 0.5 s into a 1 s clip (0.5). With ignoreHighPriority false,
    /// high-priority sources are skipped.
    /// </summary>
    SourceData FindBestClipToKill( bool ignoreHighPriority )
    {
        // Starting below zero lets a source at fraction 0 still be chosen.
        float bestSoFar = -1.0f;
        SourceData bestSource = null;
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (!ignoreHighPriority && m_sources[i].m_highPriority)
            {
                continue;
            }

            float fractionPlayed = m_sources[i].m_source.time / m_sources[i].m_source.clip.length;
            if( fractionPlayed > bestSoFar )
            {
                bestSource = m_sources[i];
                bestSoFar = fractionPlayed;
            }
        }

        return bestSource;
    }

    public void PlayClip(SFXClip clip)
    {
        PlayClip(clip.m_clip, clip.m_volume, clip.m_highPriority);
    }

    public void PlayClip(AudioClip clip)
    {
        PlayClip(clip, 1.0f, false);
    }

    public void PlayClip( AudioClip clip, float volume, bool highPriority )
    {
        SourceData sourceData = GetFreeSource(highPriority);
        if (sourceData != null)
        {
            // The unscaled volume is stored so SetMix can rescale it later.
            sourceData.m_originalVolume = volume;
            sourceData.m_source.volume = volume * GetMasterSFXVolume();
            sourceData.m_source.clip = clip;
            sourceData.m_highPriority = highPriority;
            sourceData.m_source.Play();
        }
    }

    public void PlayOneShotRelativeToPlayer(AudioClip clip, float maxVolume, Vector3 soundOrigin, float minDistance, float maxDistance, bool highPriority)
    {
        Vector3 difference = soundOrigin - LocalPlayer.Instance().transform.position;
        float sqrMagnitude = difference.sqrMagnitude;
        float maxDistanceSq = maxDistance * maxDistance;
        if (sqrMagnitude < maxDistanceSq)
        {
            // Attenuation is interpolated over squared distances, and the volume is squared again
            // below. For example, a door at 12.5 units with min 0 and max 25 gives 156.25 of 625,
            // so 0.25 and an attenuation of 0.75. The clip then plays at 0.5625 times the squared
            // maximum volume, before the master SFX volume is applied. Origins at or beyond
            // maxDistance play nothing.
            float attenuation = 1.0f - Mathf.InverseLerp(minDistance * minDistance, maxDistanceSq, sqrMagnitude);
            float volume = maxVolume * attenuation;
            PlayClip(clip, volume * volume, highPriority);
        }
    }

    /// <summary>
    /// Stops every pooled source holding this clip, including sources that have already finished
    /// it.
    /// </summary>
    void KillClip(AudioClip clip)
    {
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (m_sources[i].m_source.clip == clip)
            {
                m_sources[i].m_source.Stop();
            }
        }
    }

    public void PlayAmmoPickup()
    {
         PlayClip(m_ammoPickup);
   }

    public void PlayHealthPickup()
    {
        PlayClip(m_healthPickup);
    }

    public void PlayIntelPickup()
    {
        PlayClip(m_intelPickup);
    }

    /// <summary>
    /// The time sets how long the reload clip may play before UpdateReloading stops it.
    /// </summary>
    public void PlayManualReload(float time)
    {
        m_currentReloadTime = time;
        PlayClip(m_manualReload);
    }

    public void PlayAutoReload(float time)
    {
        m_currentReloadTime = time;
        PlayClip(m_autoReload);
    }

    public void OnConfirmButton()
    {
        PlayClip(m_confirm );
    }

    public void OnCancelButton()
    {
        PlayClip(m_cancel);
    }

    public void OnUpgradeSelected()
    {
        PlayClip(m_upgradeSelected);
    }

    public void OnSpecialWeaponDrop()
    {
        PlayClip(m_specialWeaponDrop);
    }

    public void OnInvalidSpecialWeaponDrop()
    {
        PlayClip(m_invalidSpecialWeaponDrop);
    }

    public void OnDoorOpen( Vector3 doorPosition )
    {
        // Stopping both door clips first keeps open and close sounds from overlapping.
        KillClip(m_doorOpen.m_clip);
        KillClip(m_doorClose.m_clip);
        PlayOneShotRelativeToPlayer(m_doorOpen.m_clip, m_doorOpen.m_volume, doorPosition, 0.0f, 25.0f, false);
     }

    public void OnDoorClose( Vector3 doorPosition )
    {
        KillClip(m_doorOpen.m_clip);
        KillClip(m_doorClose.m_clip);
        PlayOneShotRelativeToPlayer(m_doorClose.m_clip, m_doorOpen.m_volume, doorPosition, 0.0f, 25.0f, false);
    }

    public void SpottedByZombie()
    {
    }

    public void OnZombieAttack()
    {
        // Each enemy type has its own cooldown: 5 s here, and 0.5, 2, 25 and 2 s in the methods
        // below. A call within the cooldown plays nothing but still raises the music intensity.
        if (Time.time - m_timeOfLastZombieAttack > 5.0f)
        {
            PlayClip(m_zombieAttack);
            m_timeOfLastZombieAttack = Time.time;
        }
        InGameMusicDirector.Instance().OnEnemyAttacking();
    }

    public void OnBullAttack()
    {
        if (Time.time - m_timeOfLastBullAttack > 0.5f)
        {
            PlayClip(m_bullAttack);
            m_timeOfLastBullAttack = Time.time;
        }
        InGameMusicDirector.Instance().OnEnemyAttacking();
    }

    public void OnBombAttack()
    {
        if (Time.time - m_timeOfLastBombAttack > 2.0f)
        {
            PlayClip(m_bombAttack);
            m_timeOfLastBombAttack = Time.time;
        }
        InGameMusicDirector.Instance().OnEnemyAttacking();
    }

    public void OnSoldierAttack()
    {
        if (Time.time - m_timeOfLastSoldierAttack > 25.0f)
        {
            PlayClip(m_soldierAttack);
            m_timeOfLastSoldierAttack = Time.time;
        }
        InGameMusicDirector.Instance().OnEnemyAttacking();
    }

    public void OnBlenderAttack()
    {
        if (Time.time - m_timeOfLastBlenderAttack > 2.0f)
        {
            PlayClip(m_blenderAttack);
            m_timeOfLastBlenderAttack = Time.time;
        }
        InGameMusicDirector.Instance().OnEnemyAttacking();
    }

    public void OnPlayerMelee()
    {
        PlayClip(m_playerMelee);
    }

    void Update()
    {
        // Pooled volumes are only set when a clip starts or in SetMix, so a changed preference is
        // applied here by reapplying the current mix.
        if (m_lastVolumeSetting != PlayerPreferences.Instance().m_sfxVolume)
        {
            SetMix(m_sfxMixLevel);
            m_lastVolumeSetting = PlayerPreferences.Instance().m_sfxVolume;
        }

        UpdateBlenderMovement();
        UpdateReloading();
        UpdateDrone();
        UpdateSentry();
    }

    float m_lastVolumeSetting = 1.0f;
    /// <summary>
    /// Smallest squared distance reported since the last Update. It is reset to infinity after each
    /// use, so blenders must report every frame to keep their sound going.
    /// </summary>
    float m_closestBlenderDistanceSq = float.PositiveInfinity;
    float m_nextBlenderTime = -1.0f;

    /// <summary>
    /// Keeps the minimum, so with several blenders the closest one decides.
    /// </summary>
    public void SetBlenderToPlayerDistanceSq(float distanceSq)
    {
        m_closestBlenderDistanceSq =  Mathf.Min(m_closestBlenderDistanceSq, distanceSq );
    }
    
    void UpdateBlenderMovement()
    {
        // After the clip starts, volume changes and stops are held off for 3 s. Once the clip ends
        // and a blender is still near, it is started again.
        if (Time.time > m_nextBlenderTime)
        {
            if (m_closestBlenderDistanceSq < MAX_BLENDER_DIST_SQ)
            {
                if (!m_blenderMovementSource.isPlaying)
                {
                    m_blenderMovementSource.Play();
                    m_nextBlenderTime = Time.time + 3.0f;
                }
                m_blenderMovementSource.volume = m_blenderMovement.m_volume
                    * PlayerPreferences.Instance().m_sfxVolume
                    * m_sfxMixLevel;
            }
            else
            {
                if (m_blenderMovementSource.isPlaying)
                {
                    m_blenderMovementSource.Stop();
                }
            }
        }

        m_closestBlenderDistanceSq = float.PositiveInfinity;
    }

    void UpdateReloading()
    {
        if (m_currentReloadTime > 0.0f)
        {
            // Only the step that crosses below zero stops the clips. After that the value stays
            // negative and is skipped until a new reload sets it.
            m_currentReloadTime -= Time.deltaTime;
            if (m_currentReloadTime < 0.0f)
            {
                foreach (SourceData source in m_sources)
                {
                    if (source.m_source.clip == m_autoReload)
                    {
                        source.m_source.Stop();
                    }
                    else if (source.m_source.clip == m_manualReload)
                    {
                        source.m_source.Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Not reset each frame, so the drone keeps its last reported distance until SetDroneDistance
    /// is called again.
    /// </summary>
    float m_droneDistance = float.PositiveInfinity;

    public void SetDroneDistance(float distance)
    {
        m_droneDistance = distance;
    }

    void UpdateDrone()
    {
        if (m_droneDistance < 1.3f)
        {
            if (!m_droneSource.isPlaying)
            {
                m_droneSource.Play();
            }
            // Volume fades linearly to zero at 1.3 units; at 0.65 it is half the clip's base
            // volume.
            float volume = m_droneMovement.m_volume * (1.0f - m_droneDistance / 1.3f);
            m_droneSource.volume = volume * PlayerPreferences.Instance().m_sfxVolume * m_sfxMixLevel;
        }
        else
        {
            if (m_droneSource.isPlaying)
            {
                m_droneSource.Stop();
            }
        }
    }

    /// <summary>
    /// Records a shot only when the origin is within 40 units. Attenuation is full inside 15 units
    /// and fades over squared distance to zero at 40. Through the Max, a louder report wins over a
    /// quieter one.
    /// </summary>
    public void SetSentryFiring(Vector3 soundOrigin)
    {
        Vector3 difference = soundOrigin - LocalPlayer.Instance().transform.position;
        float sqrMagnitude = difference.sqrMagnitude;
        float maxDistanceSq = 40.0f * 40.0f;
        if (sqrMagnitude < maxDistanceSq)
        {
            float minDistanceSq = 15.0f * 15.0f;
            float attenuation = 1.0f - Mathf.InverseLerp(minDistanceSq, maxDistanceSq, sqrMagnitude);
            m_sentryVolume = Mathf.Max(attenuation, m_sentryVolume);
            m_lastSentryGunFireTime = Time.time;
        }
    }

    float m_sentryVolume = 1.0f;

    /// <summary>
    /// Within 0.1 s of the last reported shot, the firing loop plays. Between 0.1 and 0.25 s it is
    /// swapped once for the non-looping end clip, and after that the source is left alone.
    /// SetSentryFiring must therefore be called at least every 0.1 s to keep the loop running.
    /// </summary>
    void UpdateSentry()
    {
        float timeSinceLastSentryGunFire = Time.time - m_lastSentryGunFireTime;
        if (timeSinceLastSentryGunFire < 0.25f)
        {
            if (timeSinceLastSentryGunFire > 0.1f)
            {
                if (m_sentrySource.clip != m_sentryEnd.m_clip)
                {
                    m_sentrySource.Stop();
                    m_sentrySource.volume = m_sentryVolume * m_sentryEnd.m_volume
                                          * PlayerPreferences.Instance().m_sfxVolume * m_sfxMixLevel;
                    m_sentrySource.clip = m_sentryEnd.m_clip;
                    m_sentrySource.loop = false;
                    m_sentrySource.Play();
                }
            }
            else
            {
                // Restarts the loop if the end clip had replaced it or playback had stopped.
                if (!m_sentrySource.isPlaying || m_sentrySource.clip != m_sentryFiring.m_clip)
                {
                    m_sentrySource.Stop();
                    m_sentrySource.volume = m_sentryVolume * m_sentryFiring.m_volume
                                          * PlayerPreferences.Instance().m_sfxVolume * m_sfxMixLevel;
                    m_sentrySource.clip = m_sentryFiring.m_clip;
                    m_sentrySource.loop = true;
                    m_sentrySource.Play();
                }
                m_sentrySource.volume = PlayerPreferences.Instance().m_sfxVolume * m_sfxMixLevel;
            }
        }
    }

    /// <summary>
    /// Scale applied on top of each clip's base volume.
    /// </summary>
    public float GetMasterSFXVolume()
    {
        return m_sfxMixLevel * PlayerPreferences.Instance().m_sfxVolume;
    }

    /// <summary>
    /// Rescales every pooled source from its stored original volume, and the ambient source from
    /// m_ambientVolume. The dedicated sources pick up the new level on their next update.
    /// RestoreMix sets the level back to 1.
    /// </summary>
    public void SetMix( float volume )
    {
        m_sfxMixLevel = volume;
        for (int i = 0; i < m_sources.Length; ++i)
        {
            m_sources[i].m_source.volume = m_sources[i].m_originalVolume * m_sfxMixLevel * PlayerPreferences.Instance().m_sfxVolume;             
        }
        m_ambient.volume = m_ambientVolume * m_sfxMixLevel * PlayerPreferences.Instance().m_sfxVolume;
    }
	
	public void RestoreMix()
	{
		SetMix(1.0f);		
	}

    public void PreloadClip(AudioClip clip)
    {
        // Every preloaded clip goes through the sentry source, so after a level load that source
        // holds the last clip preloaded.
        m_sentrySource.clip = clip;
        m_sentrySource.Play();
        m_sentrySource.Stop();
    }

    /// <summary>
    /// Runs each listed clip through PreloadClip on every level load.
    /// </summary>
    void OnLevelWasLoaded( int levelIndex )
    {
        PreloadClip(m_ammoPickup.m_clip);
        PreloadClip(m_healthPickup.m_clip);
        PreloadClip(m_intelPickup.m_clip);

        PreloadClip(m_zombieAttack.m_clip);
        PreloadClip(m_bullAttack.m_clip);
        PreloadClip(m_bombAttack.m_clip);
        PreloadClip(m_soldierAttack.m_clip);
        PreloadClip(m_blenderAttack.m_clip);
        PreloadClip(m_blenderMovement.m_clip);
        PreloadClip(m_droneMovement.m_clip);

        PreloadClip(m_doorOpen.m_clip);
        PreloadClip(m_doorClose.m_clip);

        PreloadClip(m_confirm.m_clip);
        PreloadClip(m_cancel.m_clip);
        PreloadClip(m_upgradeSelected.m_clip);
        PreloadClip(m_specialWeaponDrop.m_clip);
        PreloadClip(m_invalidSpecialWeaponDrop.m_clip);

        PreloadClip(m_sentryFiring.m_clip);
        PreloadClip(m_sentryEnd.m_clip);
    }
}
