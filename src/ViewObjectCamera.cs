using UnityEngine;

/// <summary>
/// Shows the player an object for a moment: the in-game camera glides to a view of it from the
/// player camera's angle, holds there, then glides back to the player camera.
/// </summary>
public class ViewObjectCamera : MonoBehaviour
{
	private static ViewObjectCamera g_instance = null;

	public static ViewObjectCamera Instance()
	{
		return g_instance;
	}

	public float m_viewTime = 3.0f;
	public float m_glideTime = 1.0f;

	GameObject m_object;
	float m_viewTimer = 0.0f;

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

	public void ViewObject(GameObject objectToView)
	{
		m_object = objectToView;
		m_viewTimer = m_glideTime + m_viewTime;
		PlaceView();

		InGameCamera.Instance().InterpToNewTarget(gameObject, m_glideTime);
	}

	void PlaceView()
	{
		Vector3 offset = Vector3.up * 10.0f;
		Vector3 lookAtOffset = Vector3.zero;
		if (PlayerCamera.Instance() != null)
		{
			offset = PlayerCamera.Instance().m_positionOffset;
			lookAtOffset = PlayerCamera.Instance().m_lookAtOffset;
		}

		Vector3 focus = m_object.transform.position;
		transform.position = focus + offset;
		transform.LookAt(focus + lookAtOffset);
	}

	void Update()
	{
		if (m_object == null || m_viewTimer <= 0.0f)
		{
			return;
		}

		PlaceView();

		m_viewTimer -= Time.deltaTime;
		if (m_viewTimer <= 0.0f && PlayerCamera.Instance() != null)
		{
			InGameCamera.Instance().InterpToNewTarget(PlayerCamera.Instance().gameObject, m_glideTime);
		}
	}
}
