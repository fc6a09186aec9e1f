/*
 * Level spec modifier that sets the civilian count to this list's length and refills the spec's
 * specific-civilian list with this list's entries.
 */
using UnityEngine;
using System.Collections.Generic;

class CreateCivilians : LevelSpecMod
{
	public List<GameObject> m_civilians;
	
	void Awake()
	{
		for (int i = 0; i < m_civilians.Count; ++i)
		{
		}
	}
	
	public override void UpdateLevelSpec(LevelSpec spec)
	{
		spec.m_numCivilians = m_civilians.Count;
		spec.m_specificCivilians.Clear();
		spec.m_specificCivilians.AddRange(m_civilians);
	}
}
