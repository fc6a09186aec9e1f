/*
 * Lets enemies attack this object: Damage scales incoming hits into Health. It also records when
 * and how closely EnemySight last spotted it. OnSpotted and OnNewSpot keep a closest distance and
 * a spot count per spotting window, which sight checks read back to spread out attackers.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class CanBeAttackedByEnemy : MonoBehaviour 
{
	Health m_health;

	int 	m_numSpots;
	float	m_lastSeenTime = -1000.0f;
	float	m_closestSpottedDistanceSq = float.PositiveInfinity;

	public float m_damageScale = 1.0f; // allows for different damage on different body parts of an enemy E.G. head = 2.0f

	void Awake()
	{
		m_health = gameObject.GetComponent<Health>();	
	}
	
	// Enemy Dies
	void OnKilled(bool killedByPlayer)
	{
		enabled = false;
	}

	void OnRevived()
	{
		enabled = true;
	}

	public void Damage(GameObject attacker, float damage)
	{			
		m_health.Damage(attacker, damage * m_damageScale, false);
	}
		
	public bool IsSpotted()
	{
		return (Time.time - m_lastSeenTime < 3.0f);
	}

	public bool IsSpotted( float timeThreshold )
	{
		return (Time.time - m_lastSeenTime < timeThreshold);
	}

	public float GetClosestSpottedEnemyDistanceSq()
	{
		return m_closestSpottedDistanceSq;
	}

	public bool IsDead()
	{
		// The target counts as dead when Health reports death or when the Health component is
		// disabled.
		return m_health.IsDead() || !m_health.enabled;
	}

	public int GetNumSpots()
	{
		return m_numSpots;
	}

	public void OnSpotted( float distanceSq )
	{
		// A spot within 0.25 s of the previous one keeps the smaller distance, so 9 then 4 gives
		// 4. After a longer gap a new window starts with this distance and a spot count of 0.
		if(IsSpotted(0.25f))
		{
			m_closestSpottedDistanceSq = Mathf.Min(m_closestSpottedDistanceSq, distanceSq);
		}
		else
		{
			m_closestSpottedDistanceSq = distanceSq;	
			m_numSpots = 0;
		}
		m_lastSeenTime = Time.time;		
	}

	public void OnNewSpot()
	{
		++m_numSpots;
	}
}
