using System;
using UnityEngine;

/// <summary>
/// What a mission pays on top of its pickups: credits, research points and zomberries, or an item
/// of equipment it unlocks. Set in the inspector on a side mission; the results screen pays the
/// share of it that the mission's result earned.
/// </summary>
[Serializable]
public class MissionRewards
{
	public int m_credits = 0;
	public int m_researchPoints = 0;
	public int m_zomberries = 0;

	/// <summary>
	/// The name of the equipment the mission unlocks, or empty when it unlocks none. Never null:
	/// the rewards widgets compare it with string.Empty.
	/// </summary>
	public string m_equipmentUnlock = string.Empty;

	public MissionRewards()
	{
	}

	/// <summary>
	/// The given share (0 to 1) of the rewards, each amount rounded to the nearest whole number;
	/// the equipment unlock is kept as it is, since the result decides whether it is given.
	/// </summary>
	public MissionRewards( MissionRewards rewards, float percentage )
	{
		percentage = Mathf.Clamp01( percentage );

		m_credits = Mathf.RoundToInt( rewards.m_credits * percentage );
		m_researchPoints = Mathf.RoundToInt( rewards.m_researchPoints * percentage );
		m_zomberries = Mathf.RoundToInt( rewards.m_zomberries * percentage );
		m_equipmentUnlock = rewards.m_equipmentUnlock ?? string.Empty;
	}

	public bool IsUnlockMission()
	{
		return !string.IsNullOrEmpty( m_equipmentUnlock );
	}

	public bool HasRewards()
	{
		return m_credits > 0 || m_researchPoints > 0 || m_zomberries > 0 || IsUnlockMission();
	}
}
