using UnityEngine;

/// <summary>
/// Keeps the view of the camera on this object inside a box.
/// </summary>
public class LimitCamera : MonoBehaviour
{
	public Vector3 m_minExtents = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
	public Vector3 m_maxExtents = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

	/// <summary>
	/// The point moved to the nearest place inside the box.
	/// </summary>
	public Vector3 Limit(Vector3 position)
	{
		position.x = Mathf.Clamp(position.x, m_minExtents.x, m_maxExtents.x);
		position.y = Mathf.Clamp(position.y, m_minExtents.y, m_maxExtents.y);
		position.z = Mathf.Clamp(position.z, m_minExtents.z, m_maxExtents.z);
		return position;
	}
}
