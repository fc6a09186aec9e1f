using UnityEngine;

/// <summary>
/// Moves one soldier of the squad. The leader goes where the player last asked (the controls' move
/// target); the others keep their place in a formation behind the leader. A soldier with a target
/// turns to face it so its gun can line up; otherwise it faces the way it moves.
/// </summary>
[RequireComponent(typeof(PlayerState))]
public class LocalPlayerMovement : MonoBehaviour
{
	public float m_runSpeed = 5.0f;
	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float m_turnSpeed = 720.0f;
	/// <summary>
	/// A follower only moves once its place is this far away, so it does not shuffle about.
	/// </summary>
	public float m_formationSlack = 1.0f;
	/// <summary>
	/// Places of the followers relative to the leader, in the leader's frame.
	/// </summary>
	public Vector3[] m_formationOffsets = new Vector3[] { new Vector3(-1.2f, 0.0f, -1.2f), new Vector3(1.2f, 0.0f, -1.2f), new Vector3(0.0f, 0.0f, -2.4f) };

	const float STOP_DISTANCE = 0.1f;

	PlayerState m_state;
	LocalPlayer m_player;
	Health m_health;
	Vector3 m_lastMoveTarget;

	void Awake()
	{
		m_state = gameObject.GetComponent<PlayerState>();
		m_player = gameObject.GetComponent<LocalPlayer>();
		m_health = gameObject.GetComponent<Health>();
	}

	void Start()
	{
		if (PlayerControls.Instance() != null)
		{
			m_lastMoveTarget = PlayerControls.Instance().m_moveTarget;
		}
	}

	void Update()
	{
		Vector3 velocity = Vector3.zero;

		if (m_health == null || !m_health.IsDead())
		{
			UpdateTargetMovePosition();

			Vector3 toTarget = m_state.m_targetMovePosition - transform.position;
			toTarget.y = 0.0f;
			float distance = toTarget.magnitude;
			if (distance > STOP_DISTANCE)
			{
				Vector3 direction = toTarget / distance;
				velocity = direction * m_runSpeed;
				transform.position += direction * Mathf.Min(m_runSpeed * Time.deltaTime, distance);
			}

			if (m_state.HasTarget())
			{
				Vector3 toShootTarget = m_state.GetTargetPosition() - transform.position;
				toShootTarget.y = 0.0f;
				if (toShootTarget.sqrMagnitude > 0.0f)
				{
					m_state.m_lookDirection = toShootTarget.normalized;
				}
			}
			else if (velocity.sqrMagnitude > 0.0f)
			{
				m_state.m_lookDirection = velocity.normalized;
			}

			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_state.m_lookDirection), m_turnSpeed * Time.deltaTime);
		}

		if (rigidbody != null)
		{
			rigidbody.velocity = velocity;
		}
	}

	void UpdateTargetMovePosition()
	{
		LocalPlayer leader = LocalPlayer.Instance();
		PlayerControls controls = PlayerControls.Instance();

		if (leader == m_player || leader == null)
		{
			// Only a new request moves the leader, so a soldier taking over the lead stays put.
			if (controls != null && controls.m_moveTarget != m_lastMoveTarget)
			{
				m_lastMoveTarget = controls.m_moveTarget;
				m_state.m_targetMovePosition = m_lastMoveTarget;
			}
			return;
		}

		if (controls != null)
		{
			m_lastMoveTarget = controls.m_moveTarget;
		}

		Vector3 place = leader.transform.position + leader.transform.rotation * m_formationOffsets[GetFormationSlot() % m_formationOffsets.Length];
		Vector3 toPlace = place - transform.position;
		toPlace.y = 0.0f;
		if (toPlace.sqrMagnitude > m_formationSlack * m_formationSlack)
		{
			m_state.m_targetMovePosition = place;
		}
	}

	/// <summary>
	/// The soldier's place among the followers: its squad index, skipping the leader.
	/// </summary>
	int GetFormationSlot()
	{
		int index = m_player != null ? m_player.GetSoldierIndex() : 0;
		LocalPlayer leader = LocalPlayer.Instance();
		int leaderIndex = leader != null ? leader.GetSoldierIndex() : -1;
		if (index < 0)
		{
			return 0;
		}
		return (leaderIndex >= 0 && index > leaderIndex) ? index - 1 : index;
	}
}
