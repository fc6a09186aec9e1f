using UnityEngine;

/// <summary>
/// A civilian waiting to be found. Once it sees the squad's leader it follows, and the modes may
/// hand it on to follow another civilian in a chain. An engineer can also be sent to fix an object
/// and then set to follow again.
/// </summary>
[RequireComponent(typeof(CharacterFollowObject))]
public class Civilian : MonoBehaviour
{
	/// <summary>
	/// How far the civilian can see someone to follow.
	/// </summary>
	public float m_sightDistance = 10.0f;
	public string m_deathAnimation = "death";

	CharacterFollowObject m_follow;
	CharacterSteering m_steering;
	Health m_health;
	Transform m_objectToFix;
	static Ray g_ray = new Ray();

	void Awake()
	{
		m_follow = gameObject.GetComponent<CharacterFollowObject>();
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_health = gameObject.GetComponent<Health>();
	}

	void Update()
	{
		if (!IsFollowing() && m_objectToFix == null && !IsDead() && LocalPlayer.Instance() != null)
		{
			CheckForVisiblePlayer(LocalPlayer.Instance().transform);
		}

		// An engineer at the object it fixes turns to face it.
		if (m_objectToFix != null && !m_steering.HasTarget())
		{
			Vector3 toObject = m_objectToFix.position - transform.position;
			toObject.y = 0.0f;
			if (toObject.sqrMagnitude > 0.0f)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toObject), m_steering.m_turnSpeed * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// When the object is in sight and near enough, the civilian follows it and true is returned;
	/// otherwise nothing changes.
	/// </summary>
	public bool CheckForVisiblePlayer(Transform player)
	{
		Vector3 toPlayer = player.position - transform.position;
		toPlayer.y = 0.0f;
		float distance = toPlayer.magnitude;
		if (distance > m_sightDistance)
		{
			return false;
		}

		g_ray.origin = transform.position + Vector3.up;
		g_ray.direction = toPlayer;
		RaycastHit hit;
		// Only the world blocks sight; hitting the object looked for itself counts as seeing it.
		if (distance > 0.0f && Physics.Raycast(g_ray, out hit, distance, (int)LayerManager.m_civilianSightLayers) && hit.transform != player)
		{
			return false;
		}

		FollowObject(player);
		return true;
	}

	public void FollowObject(Transform followObject)
	{
		m_objectToFix = null;
		m_follow.Follow(followObject);
	}

	public Transform GetFollowObject()
	{
		return m_follow.GetFollowObject();
	}

	/// <summary>
	/// Following, or on the way to a safe point given while following.
	/// </summary>
	public bool IsFollowing()
	{
		return m_follow.GetFollowObject() != null && m_objectToFix == null;
	}

	/// <summary>
	/// Stops following and walks to the position to work on the object.
	/// </summary>
	public void FixObject(Transform objectToFix, Vector3 position)
	{
		m_objectToFix = objectToFix;
		m_follow.SetTargetPosition(position);
	}

	public void OptimiseFollowPath()
	{
		m_follow.OptimiseFollowPath();
	}

	public bool IsDead()
	{
		return m_health.IsDead();
	}

	void OnKilled(bool causedByPlayer)
	{
		m_objectToFix = null;
		m_follow.Follow(null);
		m_follow.enabled = false;
		m_steering.ClearPath();
		rigidbody.velocity = Vector3.zero;

		Animation animation = gameObject.GetComponentInChildren<Animation>();
		if (animation != null)
		{
			animation.gameObject.SendMessage("OnStartDeathSequence", m_deathAnimation, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnRevived()
	{
		m_follow.enabled = true;
	}
}
