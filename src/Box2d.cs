/*
 * An axis-aligned 2D rectangle given by min and max corners, with a containment test.
 */
using UnityEngine;

public class Box2d
{
	public Vector2 m_min;
	public Vector2 m_max;

	public Box2d(float xMin, float yMin, float xMax, float yMax)
	{
		m_min.x = xMin;
		m_min.y = yMin;
		m_max.x = xMax;
		m_max.y = yMax;
	}

	/// <summary>
	/// Points on an edge count as inside. If m_min is above m_max on either axis, no point is
	/// inside.
	/// </summary>
	public bool IsInside( Vector2 position )
	{
		if (position.x < m_min.x)
			return false;
		
		if (position.y < m_min.y)
			return false;
		
		if (position.x > m_max.x)
			return false;
		
		if (position.y > m_max.y)
			return false;
		
		return true;
	}
}
