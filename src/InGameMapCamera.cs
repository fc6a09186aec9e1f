using UnityEngine;

/// <summary>
/// The camera of the in-game map, looking straight down. It shows the area round the leader until
/// the whole map is made viewable; from then on it frames the whole level.
/// </summary>
public class InGameMapCamera : MonoBehaviour
{
	private static InGameMapCamera g_instance = null;

	public static InGameMapCamera Instance()
	{
		return g_instance;
	}

	public float m_height = 100.0f;
	/// <summary>
	/// Half the height of the view while only the leader's surroundings show.
	/// </summary>
	public float m_localViewSize = 25.0f;

	bool m_allViewable = false;
	Bounds m_levelBounds;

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

	/// <summary>
	/// The level's extent is measured from what is drawn in it when the map is opened up.
	/// </summary>
	public void SetMapAllViewable(bool allViewable)
	{
		m_allViewable = allViewable;
		if (allViewable)
		{
			m_levelBounds = new Bounds(GetLeaderPosition(), Vector3.zero);
			if (WorldGrid.Instance() != null)
			{
				foreach (Renderer levelRenderer in WorldGrid.Instance().GetComponentsInChildren<Renderer>())
				{
					m_levelBounds.Encapsulate(levelRenderer.bounds);
				}
			}
		}
	}

	Vector3 GetLeaderPosition()
	{
		return LocalPlayer.Instance() != null ? LocalPlayer.Instance().transform.position : transform.position;
	}

	void LateUpdate()
	{
		Vector3 centre;
		float viewSize;
		if (m_allViewable)
		{
			centre = m_levelBounds.center;
			float aspect = (camera != null) ? camera.aspect : 1.0f;
			viewSize = Mathf.Max(Mathf.Max(m_levelBounds.extents.z, m_levelBounds.extents.x / aspect), m_localViewSize);
		}
		else
		{
			centre = GetLeaderPosition();
			viewSize = m_localViewSize;
		}

		if (camera != null)
		{
			camera.orthographic = true;
			camera.orthographicSize = viewSize;
		}

		centre.y = m_height;
		transform.position = centre;
		transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
	}
}
