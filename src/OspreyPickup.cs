using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The osprey that takes the squad out. It is shown and set landing when extraction is called.
/// Once down, the squad boards when the leader is in the extraction area (or at once when forced),
/// and rescued civilians board from the area (from its safe point when they are sent there). It
/// takes off when everyone with the squad is aboard, or when time is up.
/// </summary>
public class OspreyPickup : MonoBehaviour
{
	public string m_landingAnimation = "Outro_Landing";
	public string m_takeOffAnimation = "Outro_TakeOff";
	/// <summary>
	/// Seconds the landing takes when there is no landing animation.
	/// </summary>
	public float m_landingTime = 6.0f;
	/// <summary>
	/// Civilians sent to the safe point board once this close to it.
	/// </summary>
	public float m_boardingDistance = 1.5f;

	enum eState
	{
		LANDING,
		WAITING,
		LEAVING,
	}

	eState m_state = eState.LANDING;
	AnimationState m_landing;
	float m_landingTimer;
	bool m_playerInChopper = false;
	bool m_forcePlayerIntoChopper = false;
	bool m_timeUp = false;
	float m_takeOffTime = float.MaxValue;
	List<Civilian> m_civiliansInChopper = new List<Civilian>(8);
	ExtractionArea m_area;

	void OnEnable()
	{
		if (m_state == eState.LANDING)
		{
			m_landing = GameObjectUtils.FindAnimationStateInChildren(GetOsprey().gameObject, m_landingAnimation);
			m_landingTimer = (m_landing != null) ? 0.0f : m_landingTime;
		}
	}

	/// <summary>
	/// The squad boards as soon as the osprey is down, wherever it is.
	/// </summary>
	public void ForcePlayerIntoChopper()
	{
		m_forcePlayerIntoChopper = true;
	}

	/// <summary>
	/// Time has run out: the osprey leaves as soon as it can, with the squad only if it is in the
	/// area by then.
	/// </summary>
	public void OnTimeUp()
	{
		m_timeUp = true;
	}

	public bool IsPlayerInChopper()
	{
		return m_playerInChopper;
	}

	public bool IsLeaving()
	{
		return m_state == eState.LEAVING;
	}

	public float GetHelicopterTakeOffTime()
	{
		return m_takeOffTime;
	}

	public int GetNumCiviliansInChopper()
	{
		return m_civiliansInChopper.Count;
	}

	/// <summary>
	/// The squad is aboard and no living civilian still with it is left outside.
	/// </summary>
	public bool IsEveryoneInChopper()
	{
		if (!m_playerInChopper)
		{
			return false;
		}

		foreach (Civilian civilian in FindObjectsOfType(typeof(Civilian)))
		{
			if (civilian.gameObject.activeInHierarchy && !civilian.IsDead() && civilian.IsFollowing() && !m_civiliansInChopper.Contains(civilian))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The top of the osprey's hierarchy.
	/// </summary>
	Transform GetOsprey()
	{
		Transform top = transform;
		while (top.parent != null)
		{
			top = top.parent;
		}
		return top;
	}

	/// <summary>
	/// The osprey lands by the extraction area it serves: the nearest one.
	/// </summary>
	ExtractionArea GetExtractionArea()
	{
		ExtractionArea nearest = null;
		float nearestDistanceSq = float.PositiveInfinity;
		foreach (ExtractionArea area in FindObjectsOfType(typeof(ExtractionArea)))
		{
			float distanceSq = (area.transform.position - transform.position).sqrMagnitude;
			if (distanceSq < nearestDistanceSq)
			{
				nearest = area;
				nearestDistanceSq = distanceSq;
			}
		}
		return nearest;
	}

	void Update()
	{
		if (m_state == eState.LANDING)
		{
			m_landingTimer -= Time.deltaTime;
			if (m_landingTimer <= 0.0f && (m_landing == null || !m_landing.enabled))
			{
				m_state = eState.WAITING;
				m_area = GetExtractionArea();
			}
		}

		if (m_state != eState.WAITING)
		{
			return;
		}

		ExtractionArea area = m_area;
		bool playerInArea = (area != null && area.IsPlayerInArea());

		if (!m_playerInChopper && (m_forcePlayerIntoChopper || playerInArea))
		{
			BoardSquad();
		}

		if (area != null)
		{
			BoardCivilians(area);
		}

		if ((m_playerInChopper && IsEveryoneInChopper()) || m_timeUp)
		{
			TakeOff();
		}
	}

	void BoardSquad()
	{
		m_playerInChopper = true;

		LocalSoldierController squad = LocalSoldierController.Instance();
		if (squad != null)
		{
			for (int i = 0; i < squad.GetNumSoldiers(); ++i)
			{
				if (!squad.GetSoldierHealth(i).IsDead())
				{
					squad.GetSoldier(i).gameObject.SetActive(false);
				}
			}
		}
	}

	void BoardCivilians(ExtractionArea area)
	{
		bool fromSafePoint = area.m_takeCiviliansToSafePoint && area.m_safePoint != null;

		foreach (Civilian civilian in area.m_collectedCivilians.ToArray())
		{
			if (civilian == null || !civilian.gameObject.activeInHierarchy || civilian.IsDead() || m_civiliansInChopper.Contains(civilian))
			{
				continue;
			}

			if (fromSafePoint)
			{
				Vector3 toSafePoint = area.m_safePoint.position - civilian.transform.position;
				toSafePoint.y = 0.0f;
				if (toSafePoint.sqrMagnitude > m_boardingDistance * m_boardingDistance)
				{
					continue;
				}
			}

			m_civiliansInChopper.Add(civilian);
			civilian.gameObject.SetActive(false);
		}
	}

	void TakeOff()
	{
		m_state = eState.LEAVING;
		m_takeOffTime = Time.time;

		foreach (Animation animation in GetOsprey().GetComponentsInChildren<Animation>())
		{
			if (animation[m_takeOffAnimation] != null)
			{
				animation.Play(m_takeOffAnimation);
				break;
			}
		}
	}
}
