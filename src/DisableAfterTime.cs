using UnityEngine;

/// <summary>
/// Switches its object off m_activeTime seconds (game time) after each time it is switched on,
/// e.g. so a pooled effect returns to its pool.
/// </summary>
public class DisableAfterTime : MonoBehaviour
{
	public float m_activeTime = 1.0f;

	private float m_enabledTime;

	void OnEnable()
	{
		m_enabledTime = Time.time;
	}

	void Update()
	{
		if (Time.time - m_enabledTime >= m_activeTime)
		{
			gameObject.SetActive(false);
		}
	}
}
