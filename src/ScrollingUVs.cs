using UnityEngine;

/// <summary>
/// Scrolls the texture of its renderer by m_scrollSpeed (texture widths per second). The offset
/// wraps within 0 to 1, so GetU tells how far through a cycle the scroll is.
/// </summary>
public class ScrollingUVs : MonoBehaviour
{
	public Vector2 m_scrollSpeed = new Vector2(1.0f, 0.0f);

	private Vector2 m_offset = Vector2.zero;

	void Update()
	{
		m_offset.x = Mathf.Repeat(m_offset.x + m_scrollSpeed.x * Time.deltaTime, 1.0f);
		m_offset.y = Mathf.Repeat(m_offset.y + m_scrollSpeed.y * Time.deltaTime, 1.0f);
		ApplyOffset();
	}

	/// <summary>
	/// Back to the start of a cycle.
	/// </summary>
	public void Reset()
	{
		m_offset = Vector2.zero;
		ApplyOffset();
	}

	public float GetU()
	{
		return m_offset.x;
	}

	private void ApplyOffset()
	{
		if (renderer != null)
		{
			renderer.material.mainTextureOffset = m_offset;
		}
	}
}
