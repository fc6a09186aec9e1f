using UnityEngine;

/// <summary>
/// Switches its object off m_activeTime seconds (game time) after each time it is switched on,
/// e.g. so a pooled effect returns to its pool.
/// </summary>
public class DisableAfterTime : MonoBehaviour
{
	public float m_activeTime = 1.0f;

	private float m_disableTime;

	void OnEnable()
	{
		m_disableTime = Time.time + m_activeTime;
	}

	void Update()
	{
		if (Time.time >= m_disableTime)
		{
			gameObject.SetActive(false);
		}
	}
}
