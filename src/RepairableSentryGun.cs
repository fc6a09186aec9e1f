/*
 * Ties a sentry gun's build animation to the repair level of the RepairableObject on the same
 * object and turns the gun on once repair completes. Awake disables the gun and plays the clip
 * frozen at speed zero. Update sets the clip time to its length times the repair level, so 0.5
 * lands halfway.
 */
using UnityEngine;

public class RepairableSentryGun : MonoBehaviour
{
	Animation m_repairAnimation;
	AnimationState m_animationState;
	RepairableObject m_masterObject;
	SentryGun m_gun;
    void Awake()
    {
		m_gun = gameObject.GetComponentInChildren<SentryGun>();
		m_gun.enabled = false;
		m_repairAnimation = gameObject.GetComponentInChildren<Animation>();

		m_masterObject = gameObject.GetComponent<RepairableObject>();

		m_animationState = m_repairAnimation["Take 001"];
		m_animationState.speed = 0.0f;
		m_repairAnimation.Play();
    }

    void Update()
    {
		if(!m_masterObject.IsRepaired())
		{
			m_animationState.time = m_animationState.length*m_masterObject.GetRepairLevel();
		}
		else
		{
			m_repairAnimation.Stop();
			if(!m_gun.enabled)
			{
				m_gun.enabled = true;
			}
		}
    }
}
