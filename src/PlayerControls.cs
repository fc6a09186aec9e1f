using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the player asks of the squad, filled in by the input code: where to move, where to shoot,
/// and one-frame requests. Actors such as a deployable droid can also claim screen touches: each
/// new touch goes to the actor with the highest positive bid, which then gets the touch's updates
/// and its end; a claimed touch neither moves nor aims the squad.
/// </summary>
public class PlayerControls : MonoBehaviour
{
	public delegate float BidForScreenTouch(Vector2 screenPosition);
	public delegate void ScreenTouch(Vector2 screenPosition);

	private static PlayerControls g_instance = null;

	public static PlayerControls Instance()
	{
		return g_instance;
	}

	public Vector3 m_moveTarget = Vector3.zero;
	public Vector3 m_shootTargetPosition = Vector3.zero;
	public bool m_wantsToShoot = false;
	/// <summary>
	/// Set for one frame: drop the selected targets.
	/// </summary>
	public bool m_cancelShooting = false;
	/// <summary>
	/// Set for one frame: perform the context action.
	/// </summary>
	public bool m_action = false;
	public bool m_ignorePlayerInput = false;

	class Actor
	{
		public BidForScreenTouch m_bid;
		public ScreenTouch m_begin;
		public ScreenTouch m_update;
		public ScreenTouch m_end;
	}

	List<Actor> m_actors = new List<Actor>(4);
	/// <summary>
	/// The actor holding each touch index, or null.
	/// </summary>
	Actor[] m_touchOwners = new Actor[8];
	/// <summary>
	/// Squad commands as they were before a claimed touch; put back after the input code has run.
	/// </summary>
	bool m_restoreCommands = false;
	Vector3 m_savedMoveTarget;
	bool m_savedWantsToShoot;

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void AddActor(BidForScreenTouch bid, ScreenTouch begin, ScreenTouch update, ScreenTouch end)
	{
		Actor actor = new Actor();
		actor.m_bid = bid;
		actor.m_begin = begin;
		actor.m_update = update;
		actor.m_end = end;
		m_actors.Add(actor);
	}

	/// <summary>
	/// Removes the actor registered with these callbacks; a touch it holds is let go without an end.
	/// </summary>
	public void RemoveActor(BidForScreenTouch bid, ScreenTouch begin, ScreenTouch update, ScreenTouch end)
	{
		for (int i = m_actors.Count - 1; i >= 0; --i)
		{
			Actor actor = m_actors[i];
			if (actor.m_bid == bid && actor.m_begin == begin && actor.m_update == update && actor.m_end == end)
			{
				for (int t = 0; t < m_touchOwners.Length; ++t)
				{
					if (m_touchOwners[t] == actor)
					{
						m_touchOwners[t] = null;
					}
				}
				m_actors.RemoveAt(i);
			}
		}
	}

	public void BeginTouch(int index, Vector2 screenPosition)
	{
		if (index < 0 || index >= m_touchOwners.Length)
		{
			return;
		}

		Actor best = null;
		float bestBid = 0.0f;
		foreach (Actor actor in m_actors)
		{
			float bid = actor.m_bid(screenPosition);
			if (bid > bestBid)
			{
				best = actor;
				bestBid = bid;
			}
		}

		m_touchOwners[index] = best;
		if (best != null)
		{
			SaveCommands();
			best.m_begin(screenPosition);
		}
	}

	public void UpdateTouch(int index, Vector2 screenPosition)
	{
		if (index >= 0 && index < m_touchOwners.Length && m_touchOwners[index] != null)
		{
			SaveCommands();
			m_touchOwners[index].m_update(screenPosition);
		}
	}

	public void EndTouch(int index, Vector2 screenPosition)
	{
		if (index >= 0 && index < m_touchOwners.Length && m_touchOwners[index] != null)
		{
			SaveCommands();
			Actor owner = m_touchOwners[index];
			m_touchOwners[index] = null;
			owner.m_end(screenPosition);
		}
	}

	void SaveCommands()
	{
		if (!m_restoreCommands)
		{
			m_restoreCommands = true;
			m_savedMoveTarget = m_moveTarget;
			m_savedWantsToShoot = m_wantsToShoot;
		}
	}

	/// <summary>
	/// Runs after the input code's Update, so a touch an actor took this frame leaves the squad's
	/// move and aim as they were.
	/// </summary>
	void LateUpdate()
	{
		if (m_restoreCommands)
		{
			m_moveTarget = m_savedMoveTarget;
			m_wantsToShoot = m_savedWantsToShoot;
			m_restoreCommands = false;
		}
	}
}
