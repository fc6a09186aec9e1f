/*
 * Relays its GameObject's OnEnable event and OnKilled message to one registered delegate each,
 * passing that GameObject along. Setting a callback replaces the previous one, and with none set
 * the event is ignored.
 */
using UnityEngine;

public delegate void OnKilledCallback(GameObject gameObject, bool causedByPlayer);
public delegate void OnEnabledCallback(GameObject gameObject);

public class EnemyCallbacks : MonoBehaviour
{
	private OnKilledCallback m_onKilledCallback = null;
    private OnEnabledCallback m_onEnabledCallback = null;
	
	public void SetOnKilledCallback(OnKilledCallback callback)
	{
		m_onKilledCallback = callback;
	}

    public void SetOnEnabledCallback(OnEnabledCallback callback)
    {
        m_onEnabledCallback = callback;
    }


    void OnEnable()
    {
        if (m_onEnabledCallback != null)
        {
            m_onEnabledCallback(gameObject);
        }
    }

	void OnKilled(bool causedByPlayer)
	{
		if(m_onKilledCallback != null)
		{
			m_onKilledCallback(gameObject, causedByPlayer);
		}
	}
}
