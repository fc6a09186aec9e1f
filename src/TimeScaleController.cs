using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pauses the game on behalf of any number of requesters (dialogs, menus, tutorials). While any
/// request remains, Time.timeScale is the lowest scale requested; when the last one goes, it
/// returns to what it was before the first. A requester holds at most one request: asking again
/// replaces it.
/// </summary>
public class TimeScaleController : MonoBehaviour
{
	private class PauseRequest
	{
		public GameObject m_requester;
		public float m_timeScale;
	}

	private static TimeScaleController g_instance = null;

	private List<PauseRequest> m_requests = new List<PauseRequest>();
	private float m_unpausedTimeScale = 1.0f;

	public static TimeScaleController Instance()
	{
		return g_instance;
	}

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

	public void AddPauseRequest(GameObject requester, float timeScale)
	{
		if (m_requests.Count == 0)
		{
			m_unpausedTimeScale = Time.timeScale;
		}

		PauseRequest request = FindRequest(requester);
		if (request == null)
		{
			request = new PauseRequest();
			request.m_requester = requester;
			m_requests.Add(request);
		}
		request.m_timeScale = timeScale;

		ApplyTimeScale();
	}

	public void RemovePauseRequest(GameObject requester)
	{
		PauseRequest request = FindRequest(requester);
		if (request != null)
		{
			m_requests.Remove(request);
			ApplyTimeScale();
		}
	}

	public void RemoveAllPauseRequests()
	{
		if (m_requests.Count > 0)
		{
			m_requests.Clear();
			ApplyTimeScale();
		}
	}

	/// <summary>
	/// Compared by reference, so a requester that has since been destroyed can still be removed.
	/// </summary>
	private PauseRequest FindRequest(GameObject requester)
	{
		foreach (PauseRequest request in m_requests)
		{
			if ((object)request.m_requester == (object)requester)
			{
				return request;
			}
		}
		return null;
	}

	private void ApplyTimeScale()
	{
		if (m_requests.Count == 0)
		{
			Time.timeScale = m_unpausedTimeScale;
			return;
		}

		float timeScale = float.MaxValue;
		foreach (PauseRequest request in m_requests)
		{
			timeScale = Mathf.Min(timeScale, request.m_timeScale);
		}
		Time.timeScale = timeScale;
	}
}
