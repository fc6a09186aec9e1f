/*
 * Counts the scene's ZomPods. Awake gathers every ZomPod, reparents each under this object and
 * records the starting total. Each killed pod removes itself from the list, so remaining against
 * total tracks progress.
 */
using UnityEngine;
using System.Collections.Generic;

class ZomPodController : MonoBehaviour
{	
	internal List<ZomPod> m_zomPods;
	int m_total;


	static ZomPodController g_instance = null;
	public static ZomPodController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		ZomPod[] zompods = FindObjectsOfType(typeof(ZomPod)) as ZomPod[];
		m_zomPods = new List<ZomPod>(zompods);

		foreach(ZomPod pod in m_zomPods)
		{
			pod.transform.parent = transform;	
		}

		m_total = m_zomPods.Count;
	}


	public void ZomPodKilled(ZomPod pod)
	{
		// A pod that is not in the list leaves the count unchanged.
		m_zomPods.Remove(pod);
	}

	public int GetTotalNumZomPods()
	{
		return m_total;
	}

	public int GetNumZomPodsRemaining()
	{
		return m_zomPods.Count;
	}
}
