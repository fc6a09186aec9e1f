using UnityEngine;

/// <summary>
/// The view of the squad: a point that follows the leader at an offset, looking at the leader.
/// The in-game camera follows this object. The player can zoom between a close view and the full
/// offset, drifting the view toward the spot zoomed in on. A LimitCamera on this object keeps the
/// view inside a box.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
	private static PlayerCamera g_instance = null;

	public static PlayerCamera Instance()
	{
		return g_instance;
	}

	public Vector3 m_positionOffset = new Vector3(0.0f, 18.0f, -10.0f);
	public Vector3 m_lookAtOffset = Vector3.zero;
	/// <summary>
	/// The offset is scaled by this when zoomed fully in.
	/// </summary>
	public float m_closestOffsetScale = 0.5f;

	/// <summary>
	/// 1 is zoomed fully out, 0 fully in.
	/// </summary>
	float m_zoomScale = 1.0f;
	/// <summary>
	/// How far the view has drifted from the leader toward where the player zoomed in.
	/// </summary>
	Vector3 m_focusOffset = Vector3.zero;
	Vector3 m_playerPosition = Vector3.zero;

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
	/// Takes the in-game camera if nothing else has it yet (it follows itself until given a target).
	/// </summary>
	void Start()
	{
		InGameCamera inGameCamera = InGameCamera.Instance();
		if (inGameCamera != null && (inGameCamera.GetTarget() == null || inGameCamera.GetTarget() == inGameCamera.gameObject))
		{
			inGameCamera.SetTarget(gameObject);
		}
		UpdateView();
	}

	/// <summary>
	/// Where the leader was last seen.
	/// </summary>
	public Vector3 GetPlayerPosition()
	{
		if (LocalPlayer.Instance() != null)
		{
			m_playerPosition = LocalPlayer.Instance().transform.position;
		}
		return m_playerPosition;
	}

	public float GetZoomScale()
	{
		return m_zoomScale;
	}

	/// <summary>
	/// A positive amount zooms in, toward the given spot on the ground; a negative one zooms out
	/// and back toward the leader.
	/// </summary>
	public void Zoom(float amount, Vector3 focus)
	{
		float oldScale = m_zoomScale;
		m_zoomScale = Mathf.Clamp01(m_zoomScale - amount);
		float change = oldScale - m_zoomScale;

		if (change > 0.0f)
		{
			Vector3 toFocus = focus - GetPlayerPosition();
			toFocus.y = 0.0f;
			m_focusOffset = Vector3.Lerp(m_focusOffset, toFocus, change);
		}
		else if (change < 0.0f && oldScale < 1.0f)
		{
			// Zooming out takes back the drift in step, so it is gone when fully out.
			m_focusOffset *= m_zoomScale >= 1.0f ? 0.0f : (1.0f - m_zoomScale) / (1.0f - oldScale);
		}
	}

	void LateUpdate()
	{
		UpdateView();
	}

	void UpdateView()
	{
		Vector3 focus = GetPlayerPosition() + m_focusOffset;

		LimitCamera limit = gameObject.GetComponent<LimitCamera>();
		if (limit != null)
		{
			focus = limit.Limit(focus);
		}

		transform.position = focus + m_positionOffset * Mathf.Lerp(m_closestOffsetScale, 1.0f, m_zoomScale);
		transform.LookAt(focus + m_lookAtOffset);
	}
}
