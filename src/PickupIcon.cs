using UnityEngine;
using System.Collections;

/// <summary>
/// A marker drawn on screen over an object while the object is in view: an icon held up on a
/// short line above its position. The carrier's renderer reports its visibility through
/// OnBecameVisible and OnBecameInvisible. Offsets are in pixels of a 480 pixel wide screen and
/// scale with the real width; the size is a fraction of the screen width.
/// </summary>
public class PickupIcon : MonoBehaviour
{
	public Material m_material;
	public Vector2 m_bottomLeftUV = Vector2.zero;
	public Vector2 m_topRightUV = Vector2.one;
	public Vector2 m_lineBottomLeftUV = Vector2.zero;
	public Vector2 m_lineTopRightUV = Vector2.one;
	public float m_size = 0.035f;
	/// <summary>
	/// Where the icon sits from the object's point on screen.
	/// </summary>
	public Vector2 m_iconOffset = Vector2.zero;
	/// <summary>
	/// Where the line from the object's point on screen ends.
	/// </summary>
	public Vector2 m_lineTopOffset = Vector2.zero;
	public float m_lineWidth = 1.0f;

	const float REFERENCE_SCREEN_WIDTH = 480.0f;

	bool m_isVisible = false;
	bool m_registered = false;

	public void OnBecameVisible()
	{
		m_isVisible = true;
	}

	public void OnBecameInvisible()
	{
		m_isVisible = false;
	}

	void OnEnable()
	{
		StartCoroutine(AddToGUIManager());
	}

	/// <summary>
	/// The GUI manager may be made after this icon.
	/// </summary>
	IEnumerator AddToGUIManager()
	{
		while (GUIManager.Instance() == null)
		{
			yield return 0;
		}

		GUIManager.Instance().RegisterGUIRenderer(Render);
		m_registered = true;
	}

	void OnDisable()
	{
		if (m_registered && GUIManager.Instance() != null)
		{
			GUIManager.Instance().UnRegisterGUIRenderer(Render);
		}
		m_registered = false;
	}

	void Render()
	{
		if (!m_isVisible || Camera.current == null)
		{
			return;
		}

		Vector3 screenPosition = Camera.current.WorldToScreenPoint(transform.position);
		// Behind the camera nothing is drawn.
		if (screenPosition.z < 0.0f)
		{
			return;
		}

		float scale = Screen.width / REFERENCE_SCREEN_WIDTH;
		Vector2 basePoint = new Vector2(screenPosition.x, screenPosition.y);
		Vector2 lineTop = basePoint + m_lineTopOffset * scale;
		Vector2 iconCentre = basePoint + m_iconOffset * scale;
		float halfSize = m_size * Screen.width;
		float halfLineWidth = m_lineWidth * scale * 0.5f;

		if (m_material != null)
		{
			m_material.SetPass(0);
		}

		GL.Begin(GL.QUADS);
		Quad(basePoint.x - halfLineWidth, lineTop.x + halfLineWidth, basePoint.y, lineTop.y, m_lineBottomLeftUV, m_lineTopRightUV);
		Quad(iconCentre.x - halfSize, iconCentre.x + halfSize, iconCentre.y - halfSize, iconCentre.y + halfSize, m_bottomLeftUV, m_topRightUV);
		GL.End();
	}

	static void Quad(float left, float right, float bottom, float top, Vector2 bottomLeftUV, Vector2 topRightUV)
	{
		GL.TexCoord2(bottomLeftUV.x, bottomLeftUV.y);
		GL.Vertex3(left, bottom, 0.0f);
		GL.TexCoord2(bottomLeftUV.x, topRightUV.y);
		GL.Vertex3(left, top, 0.0f);
		GL.TexCoord2(topRightUV.x, topRightUV.y);
		GL.Vertex3(right, top, 0.0f);
		GL.TexCoord2(topRightUV.x, bottomLeftUV.y);
		GL.Vertex3(right, bottom, 0.0f);
	}
}
