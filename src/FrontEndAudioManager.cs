/*
 * Plays front-end interface sounds by alternating between two audio sources, and fades a looping
 * helicopter sound in and out with coroutines. Button and event methods pass their clip to
 * PlayClip, which plays on the first source and then swaps the two, so a new sound leaves the
 * previous one playing. OnTriggerHelicopter must run before OnHelicopterFinish or
 * OnThumbPrintScan, because those fade out the source it creates.
 */
using UnityEngine;
using System.Collections;

internal class FrontEndAudioManager : MonoBehaviour
{
    // SFX clips for interface
    public SFXClip m_confirmButtonPress;
    public SFXClip m_cancelButtonPress;
    public SFXClip m_purchaseUpgradeButtonPress;
    public SFXClip m_purchaseWeaponButtonPress;
    public SFXClip m_caseHatchet;
    public SFXClip m_caseOpen;
    public SFXClip m_thumbPrintScan;
    public SFXClip m_helicopter;
    public SFXClip m_missionNodeSelected;
    public SFXClip m_changeWeaponButtonPress;

    // Singleton type instance
    static FrontEndAudioManager g_instance = null;
    public static FrontEndAudioManager Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        // Create two audio sources for this, so we can play a sound
        // consistently on button presses
        for (int i = 0; i < 2; ++i)
        {
            m_sources[i] = gameObject.AddComponent<AudioSource>();
        }
    }

    AudioSource[] m_sources = new AudioSource[2];
    AudioSource m_helicopterSource;

    void PlayClip(AudioClip clip, float volume )
    {
        PlayClip(clip, volume, 1.0f);
    }
    
    /// <summary>
    /// After each play the two entries are swapped, so a third quick press cuts off the first sound
    /// but not the second.
    /// </summary>
    void PlayClip(AudioClip clip, float volume, float pitch)
    {
        m_sources[0].volume = volume;
        m_sources[0].pitch = pitch;
        m_sources[0].clip = clip;
        m_sources[0].Play();

        AudioSource swap = m_sources[0];
        m_sources[0] = m_sources[1];
        m_sources[1] = swap;
    }

    void PlayClip( SFXClip clip )
    {
        PlayClip(clip.m_clip, clip.m_volume, 1.0f);
    }

    void PlayClip(SFXClip clip, float pitch)
    {
        PlayClip(clip.m_clip, clip.m_volume, pitch);
    }

    public void OnConfirmButtonPress()
    {
        PlayClip(m_confirmButtonPress);
    }

    public void OnCancelButtonPress()
    {
        PlayClip(m_cancelButtonPress);
    }

    public void OnPurchaseUpgradeButtonPress()
    {
        PlayClip(m_purchaseUpgradeButtonPress);
    }

    public void OnPurchaseWeaponButtonPress()
    {
        PlayClip(m_purchaseWeaponButtonPress);
    }

    public void OnChangeWeaponPress()
    {
        // A random pitch between 0.9 and 1.1 varies repeated weapon-change presses.
        float pitch = Random.Range(0.9f, 1.1f);
        PlayClip(m_changeWeaponButtonPress, pitch);
    }

    public void OnCaseHatchet()
    {
        PlayClip(m_caseHatchet);
    }

    public void OnCaseOpen()
    {
        PlayClip(m_caseOpen);
    }

    public void OnThumbPrintScan()
    {
        PlayClip(m_thumbPrintScan);
        // The scan sound also starts the helicopter fade-out.
        OnHelicopterFinish();
    }

    public void OnMissionNodeSelected()
    {
        PlayClip(m_missionNodeSelected);
    }

    public void OnTriggerHelicopter()
    {
        // A new source is added on each call, and its volume starts at 0 so the fade-in begins
        // from silence.
        m_helicopterSource = gameObject.AddComponent<AudioSource>();
        m_helicopterSource.clip = m_helicopter.m_clip;
        m_helicopterSource.loop = true;
        m_helicopterSource.volume = 0.0f;
        StartCoroutine(FadeInHelicopter(m_helicopter.m_volume));
    }

    IEnumerator FadeInHelicopter(float volume)
    {
        // Playback starts 2 s after the trigger and the volume then rises by 0.1 per second, so
        // reaching 0.5 takes another 5 s.
        yield return new WaitForSeconds(2.0f);

        m_helicopterSource.Play();
        while (m_helicopterSource.volume < volume)
        {
            m_helicopterSource.volume = Mathf.MoveTowards(m_helicopterSource.volume, volume, (0.1f) * Time.deltaTime);
            yield return 0;
        }
    }

    public void OnHelicopterFinish()
    {
        StartCoroutine(FadeOutHelicopter( ));
    }

    /// <summary>
    /// Fades at 0.05 per second, half the fade-in rate, so from 0.5 it takes 10 s before the source
    /// is stopped.
    /// </summary>
    IEnumerator FadeOutHelicopter( )
    {
        while (m_helicopterSource.volume > 0.0f)
        {
            m_helicopterSource.volume = Mathf.MoveTowards(m_helicopterSource.volume, 0.0f, (0.05f) * Time.deltaTime);
            yield return 0;
        }
        m_helicopterSource.Stop();
    }
}
