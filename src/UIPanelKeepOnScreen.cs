using UnityEngine;

/// <summary>
/// Keeps the widgets under its object on screen: each frame, if their bounds reach past a screen
/// edge (less m_margin pixels), the object is moved back in. Reset returns it to where it started,
/// for new contents to be fitted from there.
/// </summary>
public class UIPanelKeepOnScreen : MonoBehaviour
{
	public float m_margin = 10.0f;

	private Vector3 m_startLocalPosition;
	private bool m_hasStartPosition = false;

	void Awake()
	{
		RecordStartPosition();
	}

	/// <summary>
	/// May come before Awake (callers find this on inactive objects); the position then is the
	/// starting one.
	/// </summary>
	public void Reset()
	{
		RecordStartPosition();
		transform.localPosition = m_startLocalPosition;
		KeepOnScreen();
	}

	private void RecordStartPosition()
	{
		if (!m_hasStartPosition)
		{
			m_startLocalPosition = transform.localPosition;
			m_hasStartPosition = true;
		}
	}

	void LateUpdate()
	{
		KeepOnScreen();
	}

	private void KeepOnScreen()
	{
		UICamera uiCamera = UICamera.FindCameraForLayer(gameObject.layer);
		if (uiCamera == null)
		{
			return;
		}
		Camera cam = uiCamera.cachedCamera;
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform, false);
		if (bounds.size == Vector3.zero)
		{
			return;
		}

		Vector3 min = cam.WorldToScreenPoint(bounds.min);
		Vector3 max = cam.WorldToScreenPoint(bounds.max);
		Vector3 shift = Vector3.zero;
		shift.x = GetShift(min.x, max.x, Screen.width);
		shift.y = GetShift(min.y, max.y, Screen.height);
		if (shift != Vector3.zero)
		{
			Vector3 screenPosition = cam.WorldToScreenPoint(transform.position) + shift;
			transform.position = cam.ScreenToWorldPoint(screenPosition);
		}
	}

	/// <summary>
	/// Pixels to move a span min..max by to fit within the margins of 0..size; a span too large
	/// to fit is lined up with the low edge.
	/// </summary>
	private float GetShift(float min, float max, float size)
	{
		if (min < m_margin)
		{
			return m_margin - min;
		}
		if (max > size - m_margin)
		{
			return Mathf.Max(size - m_margin - max, m_margin - min);
		}
		return 0.0f;
	}
}
