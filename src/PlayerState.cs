/*
 * Shared per-player targeting state: the current target, shooting and melee flags set by guns and
 * other behaviours, and checks on the target's position, velocity and visibility.
 */
using UnityEngine;

class PlayerState : MonoBehaviour {
	static Ray g_ray;

	public bool 	m_isActuallyShooting = false;
	public bool		m_isActuallyPerformingMelee = false;
	public bool		m_addShootingTargets = false;
	public GameObject 		m_target = null;
	public Vector3			m_actualShootingTarget = Vector3.zero;
	public Vector3			m_actualMeleeDirection = Vector3.zero;
	public bool				m_allowShooting = true;
	public Vector3			m_desiredShootingTarget = Vector3.zero;
	public Vector3			m_targetMovePosition = Vector3.zero;
	public Vector3			m_lookDirection = Vector3.forward;
	
	void Awake() {
		m_lookDirection = Vector3.forward;
	}

	void OnEnable() {
		m_targetMovePosition = transform.position;
	}
	
	public bool HasTarget() {
		return m_target != null && m_target.gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// Assumes a target is set; callers check HasTarget first.
	/// </summary>
	public Vector3 GetTargetPosition() {
		return m_target.transform.position;
	}

	public Vector3 GetTargetVelocity() {
		return m_target.rigidbody.velocity;
	}
	
	public bool IsAccurateShotForced() {
		CanBeShotByPlayer shootable = m_target.GetComponent<CanBeShotByPlayer>();
		return shootable.m_alwaysAccurate;
	}

	public bool CanSeeTarget() {
		Vector3 directionToTarget = GetTargetPosition() - transform.position;
		g_ray.origin = transform.position;
		g_ray.direction = directionToTarget;

		RaycastHit hitDetails;

		// Unity normalises a ray's direction, so the dot gives the full distance to the target.
		// Returns true when the first hit in the bullet layers has any CanBeShotByPlayer, not
		// necessarily the target's.
		if ( Physics.Raycast( g_ray, out hitDetails, Vector3.Dot( g_ray.direction, directionToTarget), (int)LayerManager.m_playerBulletCollisionLayers ) ) {
			CanBeShotByPlayer playerTarget = hitDetails.collider.GetComponent<CanBeShotByPlayer>();
			if ( playerTarget != null ) {
				return true;
			}
		}

		return false;
	}
}
