using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The targets the player has picked for the squad, on the squad's object beside its controls.
/// Aiming at a spot adds the living target nearest to it; a cancel drops them all, and the dead
/// drop out. The living soldiers share the targets in turn, the first soldier taking the first
/// target, the next soldier the next one, and so on round the list.
/// </summary>
public class SelectedTargetRotaryList : MonoBehaviour
{
	/// <summary>
	/// How near the aimed spot a target must be to be picked.
	/// </summary>
	public float m_selectRadius = 3.0f;

	List<CanBeShotByPlayer> m_targets = new List<CanBeShotByPlayer>(8);
	PlayerControls m_controls;
	LocalSoldierController m_squad;

	void Awake()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_squad = gameObject.GetComponent<LocalSoldierController>();
	}

	public bool HasTarget()
	{
		return m_targets.Count > 0;
	}

	void Update()
	{
		if (m_controls != null)
		{
			if (m_controls.m_cancelShooting)
			{
				while (m_targets.Count > 0)
				{
					RemoveTarget(0);
				}
			}
			else if (m_controls.m_wantsToShoot)
			{
				CanBeShotByPlayer picked = FindTargetNear(m_controls.m_shootTargetPosition);
				if (picked != null && !m_targets.Contains(picked))
				{
					m_targets.Add(picked);
					if (TargetReticles.Instance() != null)
					{
						TargetReticles.Instance().AddTarget(picked.transform);
					}
				}
			}
		}

		for (int i = m_targets.Count - 1; i >= 0; --i)
		{
			if (m_targets[i] == null || m_targets[i].IsDead() || !m_targets[i].gameObject.activeInHierarchy)
			{
				RemoveTarget(i);
			}
		}

		if (m_squad != null)
		{
			int turn = 0;
			for (int i = 0; i < m_squad.GetNumSoldiers(); ++i)
			{
				PlayerState state = m_squad.GetSoldier(i).GetComponent<PlayerState>();
				if (state == null)
				{
					continue;
				}

				if (m_targets.Count == 0 || m_squad.GetSoldierHealth(i).IsDead())
				{
					state.m_target = null;
				}
				else
				{
					state.m_target = m_targets[turn % m_targets.Count].gameObject;
					++turn;
				}
			}
		}
	}

	void RemoveTarget(int index)
	{
		CanBeShotByPlayer target = m_targets[index];
		m_targets.RemoveAt(index);
		if (target != null && TargetReticles.Instance() != null)
		{
			TargetReticles.Instance().RemoveTarget(target.transform);
		}
	}

	/// <summary>
	/// The living target nearest the spot on the ground, within the select radius.
	/// </summary>
	CanBeShotByPlayer FindTargetNear(Vector3 position)
	{
		CanBeShotByPlayer best = null;
		float bestDistanceSq = m_selectRadius * m_selectRadius;
		foreach (CanBeShotByPlayer candidate in FindObjectsOfType(typeof(CanBeShotByPlayer)))
		{
			if (!candidate.gameObject.activeInHierarchy || candidate.IsDead())
			{
				continue;
			}

			Vector3 toCandidate = candidate.transform.position - position;
			toCandidate.y = 0.0f;
			if (toCandidate.sqrMagnitude < bestDistanceSq)
			{
				best = candidate;
				bestDistanceSq = toCandidate.sqrMagnitude;
			}
		}
		return best;
	}
}
