/*
 * Places and animates a helicopter model on the globe from its HelicopterData. Update moves it to
 * the current coordinates, turns it toward a point a few degrees along its route, and swaps
 * between flying and objective animations when it reaches or leaves its objective. The rotor sound
 * loops except at base. Input colliders are off while this helicopter is selected and away from a
 * location. Init and OnEnable both reset to flying, with attack objects hidden.
 */
using UnityEngine;
using System.Collections;

public class HelicopterMapObject : MonoBehaviour
{
	public string m_attackAnimName		= string.Empty;
	public string m_hoverAnimName		= string.Empty;
	public string m_flyAnimName			= string.Empty;

	public GameObject[]	m_attackGameObjects;
	public Animation m_animatedChild	= null;
	public GlobeAudioClip m_chopperSound;

	private HelicopterData m_data		= null;
	private Collider[] m_inputColliders = null;
	private bool m_isAtObjective		= true;

	void Awake()
	{
		m_inputColliders = gameObject.GetComponentsInChildren<Collider>(true);
		// With no hover animation set, hovering reuses the attack animation.
		if (m_hoverAnimName == string.Empty)
		{
			m_hoverAnimName = m_attackAnimName;
		}

		GlobeCulledObject culledObject = gameObject.AddComponent<GlobeCulledObject>();
		culledObject.m_viewAngleToCull = 0.30f;
	}	

	public void Init(HelicopterData data)
	{
		m_data = data;

		Globe.Instance().SetOnGlobe(m_data.GetCurrentCoords(), 
            transform);

		m_isAtObjective = false;
		m_animatedChild.CrossFade(m_flyAnimName, 4.0f);
		foreach(GameObject go in m_attackGameObjects)
		{
			GameObjectUtils.SetActiveRecursively(go, false);
		}				
	}

	void OnEnable()
	{
		m_isAtObjective = false;
		m_animatedChild.CrossFade(m_flyAnimName, 4.0f);
		foreach(GameObject go in m_attackGameObjects)
		{
			GameObjectUtils.SetActiveRecursively(go, false);
		}				
	}

	public int GetHelicopterID()
	{
		return m_data.GetID();
	}

	private void Update()
	{
		if (m_data.IsActive())
		{
			transform.position = Globe.Instance().GetPosition(m_data.GetCurrentCoords());

			// Coordinates are quaternions. Stepping at most 5 degrees toward the target gives a
			// nearby point to face instead of the far target.
			Quaternion quat = Quaternion.RotateTowards(m_data.GetCurrentCoords(), 
                m_data.GetTargetCoords(), 5.0f);

			Vector3 tempTarget = Globe.Instance().GetPosition(quat);
			Vector3 dirVector = tempTarget - transform.position;
			// Turning is skipped when that point is within about 0.32 units, since a near-zero
			// direction gives no usable heading.
			if (dirVector.sqrMagnitude > 0.1f)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, 
			    	Quaternion.LookRotation(dirVector, transform.position), Time.deltaTime);
			}

			bool isAtObjective = (m_data.IsAttacking() || m_data.IsAtLocation());
			if (m_isAtObjective != isAtObjective)
			{
				m_isAtObjective = isAtObjective;
				if (m_isAtObjective)
				{
					// Attack objects appear only after the coroutine's wait, near the end of the
					// crossfade.
					StartCoroutine(StartAttackAnimation(2.0f));	
				}
				else
				{
					m_animatedChild.CrossFade(m_flyAnimName, 3.0f);
					foreach(GameObject go in m_attackGameObjects)
					{
						GameObjectUtils.SetActiveRecursively(go, false);
					}				
				}
			}
		}

		if(m_data.IsAtBase())
		{
			if( m_chopperSound.IsPlaying() )
			{
				m_chopperSound.Stop();
			}
		}
		else
		{
			if( !m_chopperSound.IsPlaying() )
			{
				m_chopperSound.PlayLooped();
			}
		}

        if (FrontEndStateController.Instance() != null)
        {
            // Colliders stay on at a location or when another helicopter is selected. Only the
            // first collider is checked, so at least one must exist, and all are switched
            // together.
            bool shouldBeEnabled = m_data.IsAtLocation() || (FrontEndStateController.Instance().GetSelectedHelicopter() != m_data);
            if (m_inputColliders[0].enabled != shouldBeEnabled)
            {
                foreach (Collider c in m_inputColliders)
                {
                    c.enabled = shouldBeEnabled;
                }
            }
        }
	}

	private IEnumerator StartAttackAnimation(float crossFadeTime)
	{
		//start the move to attack animation
		if (m_data.IsAttacking())
		{
			m_animatedChild.CrossFade(m_attackAnimName, crossFadeTime);
		}
		else
		{
			m_animatedChild.CrossFade(m_hoverAnimName, crossFadeTime);
		}
        
		// With a 2 second crossfade this waits 1.5 seconds.
		yield return new WaitForSeconds(crossFadeTime - 0.5f);

		// Re-checked because the helicopter may have left its objective during the wait. Attack
		// objects show only when attacking, not when hovering.
		if (m_isAtObjective)
		{
			foreach(GameObject go in m_attackGameObjects)
			{
				GameObjectUtils.SetActiveRecursively(go, m_data.IsAttacking());
			}
		}
	}

	public void OnHelicopterClicked()
	{
		FrontEndStateController.Instance().OnHelicopterSelected(m_data);
	}

}
