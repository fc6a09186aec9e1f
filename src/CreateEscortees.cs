/*
 * Level spec modifier that sets the escortee count and assigns this component's own list object to
 * the spec's specific-civilian field, so both refer to one list.
 */
using UnityEngine;
using System.Collections.Generic;

class CreateEscortees : LevelSpecMod
{
	public List<GameObject> m_escortees;
	
	void Awake()
	{
		for (int i = 0; i < m_escortees.Count; ++i)
		{
		}
	}

	public override void UpdateLevelSpec(LevelSpec spec)
	{
        spec.m_numEscortees = m_escortees.Count;
        spec.m_specificCivilians = m_escortees;
	}
}
