/*
 * Keeps a slider in sync with the saved music volume, reading it on enable and writing every
 * change back.
 */
using UnityEngine;

class PauseMusicSlider : MonoBehaviour
{
    void OnEnable()
    {
        UISlider s = gameObject.GetComponent<UISlider>();
        s.eventReceiver = gameObject;
        s.sliderValue = PlayerPreferences.Instance().m_musicVolume;
    }

    void OnSliderChange( float newValue )
    {
        PlayerPreferences.Instance().m_musicVolume = newValue;
    }
}
