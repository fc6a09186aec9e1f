/*
 * Each frame, adds m_healthPerSecond scaled by frame time once five seconds pass without health
 * dropping; any drop since the previous frame restarts that wait.
 */
using UnityEngine;

public class RegenerateHealth : MonoBehaviour
{
	public float m_healthPerSecond = 0.01f;

	private Health m_health;

	private float m_lastHealth = 1f;

	private float m_timeLastHurt = -10000f;

	private void Awake()
	{
		m_health = base.gameObject.GetComponent<Health>();
	}

	private void Update()
	{
		if (m_health.GetHealth() < m_lastHealth)
		{
			m_timeLastHurt = Time.time;
		}
		else if (Time.time - m_timeLastHurt > 5f)
		{
			m_health.AwardHealth(m_healthPerSecond * Time.deltaTime);
		}
		m_lastHealth = m_health.GetHealth();
	}
}
