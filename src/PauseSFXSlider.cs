/*
 * Works like the music slider but for the SFX volume, which HUDPanelController restores when
 * overlays close.
 */
using UnityEngine;

class PauseSFXSlider : MonoBehaviour
{
    void OnEnable()
    {
        UISlider s = gameObject.GetComponent<UISlider>();
        s.eventReceiver = gameObject;
        s.sliderValue = PlayerPreferences.Instance().m_sfxVolume;
    }

    void OnSliderChange( float newValue )
    {
        PlayerPreferences.Instance().m_sfxVolume = newValue;
    }
}
